/*
 * Airspeed change directions, serialized by protobuf-net as Maintain = 0, Increase = 1, Reduce =
 * 2.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    public enum AirspeedDifference
    {
        [ProtoEnum]
        Maintain,
        [ProtoEnum]
        Increase,
        [ProtoEnum]
        Reduce,
    }
}
