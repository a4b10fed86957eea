/*
 * Marker beacon kinds numbered 7 to 9; no member has value 0.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum MarkerType
    {
        [ProtoEnum]
        Outer = 7,
        [ProtoEnum]
        Middle = 8,
        [ProtoEnum]
        Inner = 9,
    }
}
