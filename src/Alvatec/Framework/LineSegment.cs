using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// A straight line to EndPoint.
    /// </summary>
    public class LineSegment : PathSegment
    {
        public Vector2 EndPoint { get; set; }
    }
}
