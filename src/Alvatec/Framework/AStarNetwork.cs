/*
 * Models a directed graph for A* search in which each node keeps the edges entering and leaving
 * it, and Connect and Disconnect keep both ends' lists in step. PathReconstructor records, for
 * each reached node, the edge that reached it. It then walks those edges back from a chosen node
 * to build an ordered path, which counts as complete only if that node is the goal.
 */
using System;
using System.Collections.Generic;
using Alvatec.InfiniteRunway;

namespace Alvatec.Framework
{
    public class AStarNode
    {
        public AStarNode(Coordinate position, string name, object tag)
        {
            this.Incoming = new List<AStarEdge>(0);
            this.Outgoing = new List<AStarEdge>(0);
            this.Position = position;
            this.Name = name;
            this.Tag = tag;
        }

        public List<AStarEdge> Incoming { get; }

        public List<AStarEdge> Outgoing { get; }

        public Coordinate Position { get; }

        public string Name { get; }

        public object Tag { get; }

        /// <summary>
        /// Adds one directed edge from this node to the given node and registers it on both ends;
        /// calling it twice adds two parallel edges.
        /// </summary>
        public void Connect(AStarNode node, double traversalVelocity, float size, string name, bool isRunway)
        {
            AStarEdge edge = new AStarEdge(this, node, traversalVelocity)
            {
                Name = name,
                Size = size,
                IsRunway = isRunway,
            };

            this.Outgoing.Add(edge);
            node.Incoming.Add(edge);
        }

        public void Disconnect(AStarNode node)
        {
            // Walks backwards so that removing an edge does not shift indices still to be visited,
            // and drops every edge from this node to the target from both lists.
            for (int i = this.Outgoing.Count - 1; i >= 0; i--)
            {
                AStarEdge edge = this.Outgoing[i];

                if (edge.End == node)
                {
                    this.Outgoing.Remove(edge);
                    node.Incoming.Remove(edge);
                }
            }
        }

        public override string ToString()
        {
            return $"{this.Position} - {this.Name} - {this.Tag}";
        }
    }

    internal sealed class PathReconstructor
    {
        /// <summary>
        /// Keyed by node reference, since AStarNode does not override equality, so two nodes at the
        /// same position are separate entries.
        /// </summary>
        private readonly Dictionary<AStarNode, AStarEdge> CameFrom;

        public PathReconstructor()
        {
            this.CameFrom = new Dictionary<AStarNode, AStarEdge>();
        }

        public void SetCameFrom(AStarNode node, AStarEdge via)
        {
            this.CameFrom[node] = via;
        }

        public AStarPath ConstructPathTo(AStarNode node, AStarNode goal)
        {
            AStarNode currentNode = node;
            List<AStarEdge> edges = new List<AStarEdge>();

            while (true)
            {
                // Follows each recorded edge back to its Start until a node has no entry, which is
                // where the search began; a node with no entry yields an empty edge list.
                if (!this.CameFrom.TryGetValue(currentNode, out AStarEdge edge))
                {
                    break;
                }

                edges.Add(edge);
                currentNode = edge.Start;
            }

            edges.Reverse();

            // The path is Complete only when it ends at the goal. Otherwise it is a ClosestApproach.
            PathType pathType = node == goal ? PathType.Complete : PathType.ClosestApproach;
            return new AStarPath(pathType, edges);
        }

        public void Clear()
        {
            this.CameFrom.Clear();
        }
    }
}
