using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// Straight lines through each of Points in turn.
    /// </summary>
    public class PolyLineSegment : PathSegment
    {
        public List<Vector2> Points { get; } = new List<Vector2>();
    }
}
