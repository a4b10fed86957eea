using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// A cubic Bezier curve to EndPoint.
    /// </summary>
    public class CubicBezierSegment : PathSegment
    {
        public Vector2 ControlPoint1 { get; set; }
        public Vector2 ControlPoint2 { get; set; }
        public Vector2 EndPoint { get; set; }
    }
}
