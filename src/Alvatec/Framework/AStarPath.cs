/*
 * Holds a path of a given type as a list of edges, with running totals of their traversal duration
 * and distance that grow as edges come in through the constructor or AddEdges.
 */
using System;
using System.Collections.Generic;

namespace Alvatec.Framework
{
    public sealed class AStarPath
    {
        public AStarPath()
        {

        }

        public AStarPath(PathType type, IReadOnlyList<AStarEdge> edges)
        {
            this.Type = type;
            // Copies the edges into a new list, so later changes to the caller's list leave Edges
            // unchanged.
            this.Edges = new List<AStarEdge>(edges);

            for (int i = 0; i < Edges.Count; i++)
            {
                this.Duration += Edges[i].TraversalDuration;
                this.Distance += Edges[i].Distance;
            }
        }

        public void AddEdges(IReadOnlyList<AStarEdge> edges)
        {
            // Edges is null after the parameterless constructor, so the first call creates the
            // list; the totals then start from zero.
            if (this.Edges == null)
                this.Edges = new List<AStarEdge>();

            this.Edges.AddRange(edges);
            for (int i = 0; i < edges.Count; i++)
            {
                this.Duration += edges[i].TraversalDuration;
                this.Distance += edges[i].Distance;
            }
        }

        public PathType Type { get; set; }
        public double Duration { get; private set; }
        public List<AStarEdge> Edges { get; private set; }
        public double Distance { get; private set; }
    }
}
