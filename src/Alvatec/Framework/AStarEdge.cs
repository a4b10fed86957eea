using System;

namespace Alvatec.Framework
{
    /// <summary>
    /// One directed link between two nodes; its length is the great-circle distance between their
    /// positions in meters, and it takes Distance / traversalVelocity to travel.
    /// </summary>
    public sealed class AStarEdge
    {
        public AStarEdge(AStarNode start, AStarNode end, double traversalVelocity)
        {
            this.Start = start;
            this.End = end;
            this.Distance = Geodesy.Distance(Ellipsoid.Default, start.Position.LatitudeRad, start.Position.LongitudeRad, end.Position.LatitudeRad, end.Position.LongitudeRad);
            this.TraversalDuration = this.Distance / traversalVelocity;
        }

        public AStarNode Start { get; }

        public AStarNode End { get; }

        public double Distance { get; }

        public double TraversalDuration { get; }

        public string Name { get; set; }

        /// <summary>
        /// The largest aircraft category the edge takes.
        /// </summary>
        public float Size { get; set; }

        public bool IsRunway { get; set; }
    }
}
