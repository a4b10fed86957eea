using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    #region RowDefinition
    /// <summary>
    /// Row layout entry whose values can be set but not read back from outside this class.
    /// </summary>
    public class RowDefinition : GridDefinitionBase
    {
        public int Start { set; private get; }
        public int Height { set; private get; }
        public int ActualHeight { set; private get; }
    }
    #endregion
}
