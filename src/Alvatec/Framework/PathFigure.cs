using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// One figure of a PathGeometry: a start point and the segments that follow it.
    /// </summary>
    public class PathFigure
    {
        public Vector2 StartPoint { get; set; }
        public bool IsClosed { get; set; }
        public List<PathSegment> Segments { get; } = new List<PathSegment>();
    }
}
