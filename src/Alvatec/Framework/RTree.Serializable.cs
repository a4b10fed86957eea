using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Alvatec.Framework
{
    public partial class RTree<T>
    {
        /// <summary>
        /// A box in float precision: x is the longitude (or the key), y the latitude.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BoundingBox
        {
            public float MinX;
            public float MinY;
            public float MaxX;
            public float MaxY;

            public BoundingBox(float minX, float minY, float maxX, float maxY)
            {
                MinX = minX;
                MinY = minY;
                MaxX = maxX;
                MaxY = maxY;
            }

            public bool Intersects(ref BoundingBox other)
            {
                return !(other.MaxX < MinX || other.MinX > MaxX || other.MaxY < MinY || other.MinY > MaxY);
            }
        }

        /// <summary>
        /// A node as stored: its box and its children, either nodes or (in a leaf) entries of the
        /// data array, FirstChild..FirstChild + ChildCount - 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Node
        {
            public BoundingBox Box;
            public int FirstChild;
            public int ChildCount;
            public int IsLeaf;
        }

        /// <summary>
        /// A tree read from a database: its nodes stay in the file (or in Nodes once loaded), Data
        /// holds the ids its leaves point to.
        /// </summary>
        public class SerializableRTree
        {
            public long RootNode;
            public long NodeCount;
            public long DataCount;
            public uint[] Data;
            public Node[] Nodes;

            public SerializableRTree()
            {
            }

            public SerializableRTree(long dataCount, long nodeCount, long rootNode)
            {
                DataCount = dataCount;
                NodeCount = nodeCount;
                RootNode = rootNode;
            }

            /// <summary>
            /// The ids in the box from the nodes held in memory, in place of what results held; states
            /// counts the nodes visited.
            /// </summary>
            public void Search(BoundingBox box, ref int states, List<int> results)
            {
                results.Clear();
                if (Nodes != null)
                    Search(box, ref states, results, index => Nodes[index]);
            }

            /// <summary>
            /// Adds the ids in the box, reading the nodes from the named array of the database.
            /// </summary>
            public void Search(BoundingBox box, ref int states, List<int> results, DatabaseFilesystem dataSource, string nodeArray)
            {
                Search(box, ref states, results, index => dataSource.ReadArrayElement<Node>(nodeArray, index));
            }

            /// <summary>
            /// Adds the ids stored under a key: keys[0] is x, keys[1] (if given) y.
            /// </summary>
            public void Query(int[] keys, List<uint> results)
            {
                var box = new BoundingBox(keys[0], keys.Length > 1 ? keys[1] : 0, keys[0], keys.Length > 1 ? keys[1] : 0);
                var found = new List<int>();
                int states = 0;
                Search(box, ref states, found);
                foreach (int id in found)
                    results.Add((uint)id);
            }

            private void Search(BoundingBox box, ref int states, List<int> results, System.Func<int, Node> readNode)
            {
                if (NodeCount <= 0 || RootNode < 0)
                    return;
                var pending = new Stack<int>();
                pending.Push((int)RootNode);
                while (pending.Count > 0)
                {
                    Node node = readNode(pending.Pop());
                    states++;
                    if (!node.Box.Intersects(ref box))
                        continue;
                    for (int i = node.FirstChild; i < node.FirstChild + node.ChildCount; i++)
                    {
                        if (node.IsLeaf != 0)
                            results.Add((int)Data[i]);
                        else
                            pending.Push(i);
                    }
                }
            }
        }
    }
}
