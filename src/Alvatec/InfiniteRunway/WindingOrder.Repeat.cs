/*
 * Polygon vertex winding direction; Clockwise is 0, the default.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum WindingOrder
    {
        [ProtoEnum]
        Clockwise = 0,
        [ProtoEnum]
        CounterClockwise = 1
    }
}
