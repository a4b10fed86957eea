using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Base for drawn shapes; holds stroke colour, stroke thickness and fill, which subclasses
    /// draw with.
    /// </summary>
    public abstract class Shape : UIControl
    {
        Color _Stroke;
        int _StrokeThickness;
        Color _Fill;

        public Color Stroke { get { return _Stroke; } set { _Stroke = value; } }
        public int StrokeThickness { get { return _StrokeThickness; } set { _StrokeThickness = value; } }
        public Color Fill { get { return _Fill; } set { _Fill = value; } }

        public Shape()
        {
        }
    }
}
