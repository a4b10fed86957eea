using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// A piece of a PathFigure, from the previous segment's end point.
    /// </summary>
    public abstract class PathSegment
    {
        public bool IsStroked { get; set; } = true;
    }

    public class LineSegment : PathSegment
    {
        public Vector2 EndPoint { get; set; }
    }

    public class PolyLineSegment : PathSegment
    {
        public List<Vector2> Points { get; } = new List<Vector2>();
    }

    public class QuadraticBezierSegment : PathSegment
    {
        public Vector2 ControlPoint { get; set; }
        public Vector2 EndPoint { get; set; }
    }

    public class CubicBezierSegment : PathSegment
    {
        public Vector2 ControlPoint1 { get; set; }
        public Vector2 ControlPoint2 { get; set; }
        public Vector2 EndPoint { get; set; }
    }
}
