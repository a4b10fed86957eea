// Stand-in for the customised MonoGame's GraphicsResourceHandle: a slot index and a version; version 0 names no resource.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public readonly struct GraphicsResourceHandle : IEquatable<GraphicsResourceHandle>
    {
        public readonly ushort Index;
        public readonly int Version;

        public GraphicsResourceHandle(ushort index, int version)
        {
            Index = index;
            Version = version;
        }

        public bool IsValidResourceHandle() => Version != 0;

        public bool Equals(GraphicsResourceHandle other) => Index == other.Index && Version == other.Version;

        public override bool Equals(object obj) => obj is GraphicsResourceHandle other && Equals(other);

        public override int GetHashCode() => (Version << 16) ^ Index;
    }
}
