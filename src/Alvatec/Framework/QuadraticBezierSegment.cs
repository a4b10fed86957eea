using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// A quadratic Bezier curve to EndPoint.
    /// </summary>
    public class QuadraticBezierSegment : PathSegment
    {
        public Vector2 ControlPoint { get; set; }
        public Vector2 EndPoint { get; set; }
    }
}
