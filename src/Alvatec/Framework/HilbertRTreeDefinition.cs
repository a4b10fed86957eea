/*
 * Protocol Buffers contract for the stored form of a Hilbert R-tree: counts, node size, overall
 * bounds and flat index, box and level-bound arrays. The member numbers are wire field tags, so
 * renumbering them stops existing data from reading back correctly.
 */
using ProtoBuf;

namespace Alvatec.Framework
{
    [ProtoContract()]
    public class HilbertRTreeDefinition
    {
        [ProtoMember(1)]
        public int ItemCount { get; set; }

        [ProtoMember(2)]
        public int[] Indices { get; set; }

        [ProtoMember(3)]
        public double[] Boxes { get; set; }

        [ProtoMember(4)]
        public int[] LevelBounds { get; set; }

        [ProtoMember(5)]
        public double MinX { get; set; }

        [ProtoMember(6)]
        public double MinY { get; set; }

        [ProtoMember(7)]
        public double MaxX { get; set; }

        [ProtoMember(8)]
        public double MaxY { get; set; }

        [ProtoMember(9)]
        public int NodeCount { get; set; }

        [ProtoMember(10)]
        public int NodeSize { get; set; }
    }
}
