using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    #region RowDefinition
    /// <summary>
    /// Row layout entry: where the row starts, the height asked for and the height laid out.
    /// </summary>
    public class RowDefinition : GridDefinitionBase
    {
        public RowDefinition()
        {
        }

        public RowDefinition(GridUnit unit, float size = 0)
        {
            HasStar = unit != GridUnit.Pixel;
            Percentage = unit == GridUnit.Relative ? size : 0;
            Height = unit == GridUnit.Pixel ? (int)size : 0;
        }

        public int Start { set; get; }
        public int Height { set; get; }
        public int ActualHeight { set; get; }
    }
    #endregion
}
