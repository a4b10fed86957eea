/*
 * Builds a two-dimensional R-tree in one pass from a collection of items and answers
 * rectangle-overlap queries against it. The constructor turns each item into an Entry carrying its
 * bounds, then Load partitions the entries recursively. The top call sorts by MinX and picks the
 * root fan-out, and each level then cuts slices, sorts them on an alternating axis and chops them
 * into groups that become child nodes, until a group fits in one leaf. Every Node keeps the union
 * box of its children, and Search descends only into boxes that overlap the query, appending
 * matching items to a caller-supplied list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Alvatec.Utils;

namespace Alvatec.Framework
{
    /// <summary>
    /// A simple 2d R-Tree implementation, bulk loaded from a set of items.
    /// A selector gives the bounds of each item as a (left, bottom, right, top) tuple,
    /// and the constructor sets the maximum number of items per node.
    /// </summary>
    public partial class RTree<T>
    {
        /// <summary>
        /// Pairs an item with the bounds its selector returned; the private setters are only used
        /// by this constructor, so an entry never changes afterwards.
        /// </summary>
        private class Entry<TItem>
        {
            public TItem Item { get; private set; }
            public double MinX { get; private set; }
            public double MinY { get; private set; }
            public double MaxX { get; private set; }
            public double MaxY { get; private set; }

            public Entry(TItem item, double minX, double minY, double maxX, double maxY)
            {
                Item = item;
                MinX = minX;
                MinY = minY;
                MaxX = maxX;
                MaxY = maxY;
            }
        }

        /// <summary>
        /// A node built from child nodes has Nodes set and Entries null, and a node built from
        /// entries is the reverse; Search relies on this to tell leaves from inner nodes.
        /// </summary>
        private class Node<TNode>
        {
            private List<Node<TNode>> nodes;
            private List<Entry<TNode>> entries;
            public double MinX { get; private set; }
            public double MinY { get; private set; }
            public double MaxX { get; private set; }
            public double MaxY { get; private set; }

            public ReadOnlyCollection<Node<TNode>> Nodes { get; private set; }
            public ReadOnlyCollection<Entry<TNode>> Entries { get; private set; }

            public Node(IEnumerable<Node<TNode>> nodes)
            {
                // Starts from an inverted box, since Double.MinValue is the most negative double,
                // so the first child sets every side; with no children the box stays inverted.
                MinX = Double.MaxValue;
                MinY = Double.MaxValue;
                MaxX = Double.MinValue;
                MaxY = Double.MinValue;

                // The sequence is copied, so later changes to the caller's list, such as the
                // GetRange results in Load, cannot alter this node.
                this.nodes = new List<Node<TNode>>(nodes);
                Nodes = this.nodes.AsReadOnly();

                foreach (var n in Nodes)
                {
                    MinX = Math.Min(MinX, n.MinX);
                    MinY = Math.Min(MinY, n.MinY);
                    MaxX = Math.Max(MaxX, n.MaxX);
                    MaxY = Math.Max(MaxY, n.MaxY);
                }
            }

            public Node(IEnumerable<Entry<TNode>> entries)
            {
                MinX = Double.MaxValue;
                MinY = Double.MaxValue;
                MaxX = Double.MinValue;
                MaxY = Double.MinValue;

                this.entries = new List<Entry<TNode>>(entries);
                Entries = this.entries.AsReadOnly();

                foreach (var e in this.entries)
                {
                    MinX = Math.Min(MinX, e.MinX);
                    MinY = Math.Min(MinY, e.MinY);
                    MaxX = Math.Max(MaxX, e.MaxX);
                    MaxY = Math.Max(MaxY, e.MaxY);
                }
            }
        }

        /// <summary>
        /// Leaf capacity, and below the top level also the fan-out used to size child groups.
        /// </summary>
        private int maxItemsPerNode;
        private Node<T> root;

        public RTree(IEnumerable<T> items, Func<T, Tuple<double, double, double, double>> getBounds, int maxItemsPerNode)
        {
            this.maxItemsPerNode = maxItemsPerNode;
            // Count() may enumerate items once before the loop enumerates them again, so items
            // must yield the same sequence twice.
            var entries = new List<Entry<T>>(items.Count());

            // Create bounds entries for each item
            foreach (var item in items)
            {
                var boundResults = getBounds(item);
                // The tuple is read as (minX, minY, maxX, maxY), that is left, bottom, right, top.
                entries.Add(new Entry<T>(item, boundResults.Item1, boundResults.Item2, boundResults.Item3, boundResults.Item4));
            }

            // Load the node tree
            root = Load(entries, 0);
        }

        /// <summary>
        /// A group no larger than maxItemsPerNode becomes a leaf. Otherwise it is cut into slices
        /// of numSplits entries, each slice is sorted on one axis and chopped into runs of
        /// nodeSize, and each run is loaded one level deeper. At level 0 the list passed in is
        /// sorted in place.
        /// </summary>
        private Node<T> Load(List<Entry<T>> entries, int level)
        {
            var N = entries.Count;
            var M = (double)maxItemsPerNode;

            // If this is a leaf, return a node with those entries
            if (N <= M)
            {
                return new Node<T>(entries);
            }

            // Sort the entries on the first level
            if (level == 0)
            {
                // The root fan-out comes from an estimated height: for 100 entries and 4 per node,
                // H = ceil(log4 100) = 4 and M = ceil(100 / 4^3) = 2, so the root gets two
                // children of 50 entries each.
                var H = Math.Ceiling(Math.Log(N, M));     // estimate tree height
                M = Math.Ceiling(N / Math.Pow(M, H - 1)); // number of children of the top node

                entries.Sort((x, y) => x.MinX.CompareTo(y.MinX));
            }

            // Split all entries into vertical slices
            var numSplits = (int)(Math.Ceiling(N / M) * Math.Ceiling(Math.Sqrt(M)));
            // Each child gets ceil(N / M) entries, and a slice, numSplits above, holds
            // ceil(sqrt(M)) such runs. Below the top, with 50 entries and 4 per node, runs are 13
            // and slices are 26, which gives slices of 26 and 24 and children of 13, 13, 13 and
            // 11.
            var nodeSize = (int)Math.Ceiling(N / M);
            var nodes = new List<Node<T>>();

            for (int i = 0; i < N; i += numSplits)
            {
                // Split all entries on the level
                var res = entries.GetRange(i, Math.Min(entries.Count - i, numSplits));
                // Odd levels sort by MinX and even levels by MinY, so neighbouring levels cut
                // along different axes; at level 0 this MinY sort reorders each slice after the
                // global MinX sort.
                if (level % 2 == 1)
                    res.Sort((x, y) => x.MinX.CompareTo(y.MinX));
                else
                    res.Sort((x, y) => x.MinY.CompareTo(y.MinY));

                for (int j = 0; j < res.Count; j += nodeSize)
                {
                    var segment = res.GetRange(j, Math.Min(res.Count - j, nodeSize));
                    nodes.Add(Load(segment, level + 1));
                }
            }

            // The new node's box becomes the union of all the child boxes just built.
            return new Node<T>(nodes);
        }

        /// <summary>
        /// Search for all the objects within the given bounds.
        /// </summary>
        public void Search(double minX, double minY, double maxX, double maxY, IList<T> results)
        {
            // Matches are appended without clearing results, so repeated calls accumulate into the
            // same list.
            Search(root, minX, minY, maxX, maxY, results);
        }

        /// <summary>
        /// Only child boxes are tested against the query, not the node's own box, so the root is
        /// always entered even when it holds no entries.
        /// </summary>
        private void Search(Node<T> node, double minX, double minY, double maxX, double maxY, IList<T> results)
        {
            if (node.Entries != null)
            {
                // Search through the leaf entries
                for (int i = 0; i < node.Entries.Count; i++)
                {
                    var entry = node.Entries[i];
                    // Two boxes overlap unless one lies wholly to one side of the other, and
                    // touching edges count: a query with maxX 5 still finds an entry whose MinX is
                    // 5.
                    if (!(maxX < entry.MinX || minX > entry.MaxX || maxY < entry.MinY || minY > entry.MaxY))
                        results.Add(entry.Item);
                }
            }
            else
            {
                // Search into child nodes recursively
                for (int i = 0; i < node.Nodes.Count; i++)
                {
                    var n = node.Nodes[i];
                    // Children whose union box misses the query are skipped along with their
                    // entire subtree.
                    if (!(maxX < n.MinX || minX > n.MaxX || maxY < n.MinY || minY > n.MaxY))
                        Search(n, minX, minY, maxX, maxY, results);
                }
            }
        }
    }
}
