using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Alvatec.Framework
{
    /// <summary>
    /// A Hilbert-sorted packed R-Tree.
    /// </summary>
    public class HilbertRTree
    {
        /// <summary>
        /// The number of items in the tree.
        /// </summary>
        private int itemCount;

        /// <summary>
        /// An array that stores the index of each item in the tree. Items stored at level 0 are contiguous in memory.
        /// </summary>
        private int[] indices;

        /// <summary>
        /// An array that stores the bounds of each item in the tree.
        /// </summary>
        private double[] boxes;

        /// <summary>
        /// An array that stores the index in the internal node arrays where each level
        /// of the r-tree starts.
        /// </summary>
        private int[] levelBounds;

        /// <summary>
        /// The number of nodes in the tree so far.
        /// </summary>
        private int nodeCount;

        /// <summary>
        /// The maximum number of items in an R-Tree node.
        /// </summary>
        private int nodeSize;

        /// <summary>
        /// The minimum bounds value for X.
        /// </summary>
        private double minX = double.MaxValue;

        /// <summary>
        /// The minimum bounds value for Y.
        /// </summary>
        private double minY = double.MaxValue;

        /// <summary>
        /// The maximum bounds value for X.
        /// </summary>
        private double maxX = double.MinValue;

        /// <summary>
        /// The maximum bounds value for Y.
        /// </summary>
        private double maxY = double.MinValue;

        /// <summary>
        /// Every array is sized up front from itemCount, so exactly itemCount items can be added.
        /// levelBounds[k] is the exclusive end of level k in the flat arrays, and level 0 holds the
        /// items. Example: 100 items with nodeSize 16 give 100, then 7 parents (107), then 1 root
        /// (108), and boxes holds 4 doubles per node, 432 in all.
        /// </summary>
        public HilbertRTree(int itemCount, int nodeSize = 16)
        {
            this.nodeSize = nodeSize;
            this.itemCount = itemCount;

            // calculate the total number of nodes in the R-Tree to allocate space for
            // and the index of each tree level (used in search later)
            int n = itemCount;
            int totalNodes = itemCount;
            List<int> levelBounds = new List<int>
            {
                totalNodes
            };

            // The loop runs at least once, so even a single item gets its own root node above it.
            do
            {
                n = (int)Math.Ceiling((double)n / nodeSize);
                totalNodes += n;
                levelBounds.Add(totalNodes);
            } while (n > 1);
            this.levelBounds = levelBounds.ToArray();

            indices = new int[totalNodes];

            boxes = new double[totalNodes * 4];
        }

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="definition">Object with serialized data.</param>
        public HilbertRTree(HilbertRTreeDefinition definition)
        {
            // The arrays are taken by reference, not copied.
            this.boxes = definition.Boxes;
            this.indices = definition.Indices;
            this.itemCount = definition.ItemCount;
            this.levelBounds = definition.LevelBounds;
            this.maxX = definition.MaxX;
            this.maxY = definition.MaxY;
            this.minX = definition.MinX;
            this.minY = definition.MinY;
            this.nodeCount = definition.NodeCount;
            this.nodeSize = definition.NodeSize;
        }

        /// <summary>
        /// Gets a copy of the serializable data needed to recreate the R-Tree.
        /// </summary>
        /// <returns>An object of serializable R-Tree data.</returns>
        public HilbertRTreeDefinition GetSerializableDefinition()
        {
            HilbertRTreeDefinition definition = new HilbertRTreeDefinition();
            // The arrays are shared with this tree, not copied, so later Add or CompleteAdding
            // calls also change the returned definition.
            definition.Boxes = this.boxes;
            definition.Indices = this.indices;
            definition.ItemCount = this.itemCount;
            definition.LevelBounds = this.levelBounds;
            definition.MaxX = this.maxX;
            definition.MaxY = this.maxY;
            definition.MinX = this.minX;
            definition.MinY = this.minY;
            definition.NodeCount = this.nodeCount;
            definition.NodeSize = this.nodeSize;

            return definition;
        }

        /// <summary>
        /// Adds a bounded item to the R-Tree.
        /// Never use Add() after CompleteAdding() has been called.
        /// </summary>
        /// <param name="minX">The minimum X value of the bounds.</param>
        /// <param name="minY">The minimum Y value of the bounds.</param>
        /// <param name="maxX">The maximum X value of the bounds.</param>
        /// <param name="maxY">The maximum Y value of the bounds.</param>
        public void Add(double minX, double minY, double maxX, double maxY)
        {
            // Items fill slots in call order. indices records that order number, which survives
            // sorting and is what Search reports. CompleteAdding appends parents from nodeCount
            // onward, so it relies on exactly itemCount prior calls.
            int index = nodeCount;

            boxes[index * 4] = minX;
            boxes[index * 4 + 1] = minY;
            boxes[index * 4 + 2] = maxX;
            boxes[index * 4 + 3] = maxY;
            indices[index] = index;

            nodeCount++;
            // These overall bounds set the Hilbert scaling in CompleteAdding.
            if (minX < this.minX) this.minX = minX;
            if (minY < this.minY) this.minY = minY;
            if (maxX > this.maxX) this.maxX = maxX;
            if (maxY > this.maxY) this.maxY = maxY;
        }

        /// <summary>
        /// Completes the addition of Hilbert-ordered items to the R-Tree and prepares it
        /// for searching using the Search() method.
        /// </summary>
        public void CompleteAdding()
        {
            double width = maxX - minX;
            double height = maxY - minY;

            uint[] hilbertValues = new uint[itemCount];

            // Centers are scaled into 0..65535 so each coordinate fits the 16 bits Hilbert
            // expects.
            const ushort hilbertMax = (1 << 16) - 1;

            // map item centers into Hilbert coordinate space and calculate Hilbert values
            for (int i = 0; i < itemCount; i++)
            {
                double minX = boxes[i * 4];
                double minY = boxes[i * 4 + 1];
                double maxX = boxes[i * 4 + 2];
                double maxY = boxes[i * 4 + 3];

                // A center at the middle of the overall bounds maps to floor(65535 * 0.5) = 32767.
                uint x = (uint)Math.Floor(hilbertMax * ((minX + maxX) / 2 - this.minX) / width);
                uint y = (uint)Math.Floor(hilbertMax * ((minY + maxY) / 2 - this.minY) / height);

                hilbertValues[i] = Hilbert(x, y);
            }

            // sort items by their Hilbert value (for packing later)
            Sort(hilbertValues, boxes, indices, 0, itemCount - 1);

            // generate nodes at each tree level, bottom-up
            int pos = 0;
            // pos is not reset between levels. The parents written while processing level i land
            // exactly between levelBounds[i] and levelBounds[i+1], which is where the next pass
            // reads. The root level gets no parent, hence Length - 1.
            for (int i = 0; i < levelBounds.Length - 1; i++)
            {
                int end = levelBounds[i];

                // generate a parent node for each block of consecutive <nodeSize> nodes
                while (pos < end)
                {
                    double nodeMinX = double.MaxValue;
                    double nodeMinY = double.MaxValue;
                    double nodeMaxX = double.MinValue;
                    double nodeMaxY = double.MinValue;

                    // The parent stores the slot of its first child, and Search scans up to
                    // nodeSize slots from there. For example, the parent of slots 16..31 stores
                    // 16.
                    int nodeIndex = pos;

                    // calculate bbox for the new node
                    for (int j = 0; j < nodeSize && pos < end; pos++, j++)
                    {
                        double minX = boxes[pos * 4];
                        double minY = boxes[pos * 4 + 1];
                        double maxX = boxes[pos * 4 + 2];
                        double maxY = boxes[pos * 4 + 3];

                        if (minX < nodeMinX) nodeMinX = minX;
                        if (minY < nodeMinY) nodeMinY = minY;
                        if (maxX > nodeMaxX) nodeMaxX = maxX;
                        if (maxY > nodeMaxY) nodeMaxY = maxY;
                    }

                    // add the new node to the Hilbert-sorted index
                    indices[nodeCount] = nodeIndex;
                    boxes[nodeCount * 4] = nodeMinX;
                    boxes[nodeCount * 4 + 1] = nodeMinY;
                    boxes[nodeCount * 4 + 2] = nodeMaxX;
                    boxes[nodeCount * 4 + 3] = nodeMaxY;
                    nodeCount++;
                }
            }
        }

        /// <summary>
        /// Execute a search of the Hilbert R-Tree for items that intersect with the given point.
        /// </summary>
        /// <param name="x">X coordinate of the tested point.</param>
        /// <param name="y">Y coordinate of the tested point.</param>
        /// <param name="result">A reusable object to store results.</param>
        public void Search(double x, double y, SearchResult result)
        {
            // A point query is a zero-size box, so it returns items whose bounds contain or touch
            // the point.
            Search(x, y, x, y, result);
        }

        /// <summary>
        /// Execute a search of the Hilbert R-Tree for items that intersect with the given bounds.
        /// </summary>
        /// <param name="minX">The minimum X value of the bounds.</param>
        /// <param name="minY">The minimum Y value of the bounds.</param>
        /// <param name="maxX">The maximum X value of the bounds.</param>
        /// <param name="maxY">The maximum Y value of the bounds.</param>
        /// <param name="result">A reusable object to store results.</param>
        public unsafe void Search(double minX, double minY, double maxX, double maxY, SearchResult result)
        {
            Stack<int> stack = result.stack;
            // Only the stack is cleared. Hits are appended to whatever the result list already
            // holds.
            stack.Clear();
            // The root is the last slot and sits on the last level. Entries are pairs pushed node
            // first, then level, so the level pops first. Every push must keep that order.
            stack.Push(indices.Length - 1);
            stack.Push(levelBounds.Length - 1);

            // Pinning keeps the pointer valid while the loop runs, and it requires boxes to be
            // non-empty.
            fixed (double* boxesPtr = &boxes[0])
            {
                while (stack.Count > 0)
                {
                    int levelBoundary = stack.Pop();
                    int nodeIndex = stack.Pop();
                    // The level end clips a short final group. With 100 items and nodeSize 16, the
                    // group at 96 stops at 100 instead of 112.
                    int end = Math.Min(nodeIndex + nodeSize, levelBounds[levelBoundary]);

                    // search through child nodes
                    for (int pos = nodeIndex; pos < end; pos++)
                    {
                        int index = indices[pos];
                        // The tests below are strict, so boxes that only touch the query still
                        // match.
                        double* box = &boxesPtr[pos * 4];

                        // check if node bbox intersects with query bbox
                        if (maxX < box[0] ||
                            maxY < box[1] ||
                            minX > box[2] ||
                            minY > box[3]) continue;

                        // Children below itemCount are items, so indices[pos] is an add-order
                        // number. Otherwise it is the first child slot on the level below.
                        if (nodeIndex < itemCount)
                        {
                            // this is a leaf node. indicies[pos] is an item that is within the bounds.
                            result.Add(index);
                        }
                        else
                        {
                            // this is a branch node. indicies[pos] is the next level in the R-Tree to search.
                            stack.Push(index);
                            stack.Push(levelBoundary - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Custom quicksort of Hilbert values that keeps bounds and indices in step.
        /// </summary>
        /// <param name="values">Array of unsigned integers to sort.</param>
        /// <param name="boxes">Bounds array sized [values.Length * 4].</param>
        /// <param name="indices">Index array sized [values.Length]. This is used with R-Tree.</param>
        /// <param name="left">Inclusive left side of the values array.</param>
        /// <param name="right">Inclusive right side of the values array.</param>
        private static void Sort(uint[] values, double[] boxes, int[] indices, int left, int right)
        {
            // A range of zero or one value is already sorted.
            if (left >= right) return;

            // Hoare partition: the inner scans stop at values equal to the pivot, so they never
            // leave left..right. Equal Hilbert values can land on either side, so such items keep
            // no particular order.
            uint pivot = values[(left + right) >> 1];
            int low = left - 1;
            int high = right + 1;

            while (true)
            {
                while (values[++low] < pivot) ;
                while (values[--high] > pivot) ;

                if (low >= high) break;
                Swap(values, boxes, indices, low, high);
            }

            // The split point is high, not the pivot's final position.
            Sort(values, boxes, indices, left, high);
            Sort(values, boxes, indices, high + 1, right);
        }

        /// <summary>
        /// Swap two elements of the value, bounds and index arrays.
        /// </summary>
        /// <param name="values">Array of unsigned integers.</param>
        /// <param name="boxes">Bounds array sized [values.Length * 4].</param>
        /// <param name="indices">Index array sized [values.Length]. This is used with R-Tree.</param>
        /// <param name="i">Index of the first value to swap.</param>
        /// <param name="j">Index of the second value to swap.</param>
        private static void Swap(uint[] values, double[] boxes, int[] indices, int i, int j)
        {
            // The four box values and the index move with each value, so an item's bounds and
            // add-order number stay together.
            uint tmpV = values[i];
            values[i] = values[j];
            values[j] = tmpV;

            int i4 = 4 * i;
            int j4 = 4 * j;

            double tmpB0 = boxes[i4 + 0];
            double tmpB1 = boxes[i4 + 1];
            double tmpB2 = boxes[i4 + 2];
            double tmpB3 = boxes[i4 + 3];

            boxes[i4 + 0] = boxes[j4 + 0];
            boxes[i4 + 1] = boxes[j4 + 1];
            boxes[i4 + 2] = boxes[j4 + 2];
            boxes[i4 + 3] = boxes[j4 + 3];

            boxes[j4 + 0] = tmpB0;
            boxes[j4 + 1] = tmpB1;
            boxes[j4 + 2] = tmpB2;
            boxes[j4 + 3] = tmpB3;

            int tmpI = indices[i];
            indices[i] = indices[j];
            indices[j] = tmpI;
        }

        /// <summary>
        /// Fast Hilbert curve algorithm.
        /// </summary>
        /// <param name="x">Position of the point to convert.</param>
        /// <param name="y">Position of the point to convert.</param>
        /// <returns>An unsigned integer representing the Hilbert cooordinate.</returns>
        public static uint Hilbert(uint x, uint y)
        {
            // x and y must fit in 16 bits. The result is a 32-bit position along the curve, and
            // points close in the plane tend to get close values.
            uint a = x ^ y;
            uint b = 0xFFFF ^ a;
            uint c = 0xFFFF ^ (x | y);
            uint d = x & (y ^ 0xFFFF);

            uint A = a | (b >> 1);
            uint B = (a >> 1) ^ a;
            uint C = ((c >> 1) ^ (b & (d >> 1))) ^ c;
            uint D = ((a & (c >> 1)) ^ (d >> 1)) ^ d;

            a = A; b = B; c = C; d = D;
            A = ((a & (a >> 2)) ^ (b & (b >> 2)));
            B = ((a & (b >> 2)) ^ (b & ((a ^ b) >> 2)));
            C ^= ((a & (c >> 2)) ^ (b & (d >> 2)));
            D ^= ((b & (c >> 2)) ^ ((a ^ b) & (d >> 2)));

            a = A; b = B; c = C; d = D;
            A = ((a & (a >> 4)) ^ (b & (b >> 4)));
            B = ((a & (b >> 4)) ^ (b & ((a ^ b) >> 4)));
            C ^= ((a & (c >> 4)) ^ (b & (d >> 4)));
            D ^= ((b & (c >> 4)) ^ ((a ^ b) & (d >> 4)));

            // Final round and projection
            a = A; b = B; c = C; d = D;
            C ^= ((a & (c >> 8)) ^ (b & (d >> 8)));
            D ^= ((b & (c >> 8)) ^ ((a ^ b) & (d >> 8)));

            // Undo transformation prefix scan
            a = C ^ (C >> 1);
            b = D ^ (D >> 1);

            // Recover index bits
            uint i0 = x ^ y;
            uint i1 = b | (0xFFFF ^ (i0 | a));

            // The low 16 bits of i0 are spread to the even bit positions, and i1 is spread the
            // same way and shifted to the odd positions, interleaving the two.
            i0 = (i0 | (i0 << 8)) & 0x00FF00FF;
            i0 = (i0 | (i0 << 4)) & 0x0F0F0F0F;
            i0 = (i0 | (i0 << 2)) & 0x33333333;
            i0 = (i0 | (i0 << 1)) & 0x55555555;

            i1 = (i1 | (i1 << 8)) & 0x00FF00FF;
            i1 = (i1 | (i1 << 4)) & 0x0F0F0F0F;
            i1 = (i1 | (i1 << 2)) & 0x33333333;
            i1 = (i1 | (i1 << 1)) & 0x55555555;

            return ((i1 << 1) | i0);
        }

        /// <summary>
        /// Optimized results for Search().
        /// </summary>
        public class SearchResult : List<int>
        {
            /// <summary>
            /// The stack used for searching the R-Tree.
            /// </summary>
            internal Stack<int> stack = new Stack<int>();

            /// <summary>
            /// Default constructor.
            /// </summary>
            public SearchResult() : base()
            {
            }

            /// <summary>
            /// Constructor that reserves a capacity.
            /// </summary>
            /// <param name="capacity">The list capacity to reserve.</param>
            public SearchResult(int capacity) : base(capacity)
            {
            }
        }
    }
}
