using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Base for drawn shapes; holds stroke colour, stroke thickness and fill, which are write-only
    /// here and left to subclasses to use.
    /// </summary>
    public abstract class Shape : UIControl
    {
        Color _Stroke;
        int _StrokeThickness;
        Color _Fill;

        public Color Stroke { set { _Stroke = value; } }
        public int StrokeThickness { set { _StrokeThickness = value; } }
        public Color Fill { set { _Fill = value; } }

        public Shape()
        {
        }
    }
}
