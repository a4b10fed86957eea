using System;
using System.Collections.Generic;

namespace Alvatec.Framework
{
    /// <summary>
    /// A* search over the nodes' outgoing edges, by least traversal duration. Edges smaller than the
    /// size asked for, and runway edges unless included, are not taken. When the goal cannot be
    /// reached the path ends at the reached node nearest to it.
    /// </summary>
    public sealed class PathFinder
    {
        private readonly PathReconstructor reconstructor = new PathReconstructor();

        public AStarPath FindPath(AStarNode start, AStarNode goal, double maxTraversalVelocity, float size, bool includeRunways)
        {
            var open = new PriorityQueue<AStarNode, double>();
            var durations = new Dictionary<AStarNode, double> { [start] = 0 };
            AStarNode nearest = start;
            double nearestDistance = Distance(start, goal);

            reconstructor.Clear();
            // The straight distance at the highest velocity never overestimates what is left.
            open.Enqueue(start, nearestDistance / maxTraversalVelocity);

            while (open.TryDequeue(out AStarNode node, out double _))
            {
                if (node == goal)
                    break;

                foreach (AStarEdge edge in node.Outgoing)
                {
                    if (edge.Size < size || (edge.IsRunway && !includeRunways))
                        continue;

                    double duration = durations[node] + edge.TraversalDuration;
                    if (durations.TryGetValue(edge.End, out double known) && known <= duration)
                        continue;

                    durations[edge.End] = duration;
                    reconstructor.SetCameFrom(edge.End, edge);

                    double remaining = Distance(edge.End, goal);
                    if (remaining < nearestDistance)
                    {
                        nearest = edge.End;
                        nearestDistance = remaining;
                    }
                    open.Enqueue(edge.End, duration + remaining / maxTraversalVelocity);
                }
            }

            return reconstructor.ConstructPathTo(durations.ContainsKey(goal) ? goal : nearest, goal);
        }

        private static double Distance(AStarNode a, AStarNode b)
        {
            return Geodesy.Distance(Ellipsoid.Default, a.Position.LatitudeRad, a.Position.LongitudeRad, b.Position.LatitudeRad, b.Position.LongitudeRad);
        }
    }
}
