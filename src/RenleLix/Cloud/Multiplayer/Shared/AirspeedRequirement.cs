/*
 * Airspeed limits, serialized by protobuf-net as Below = 0, Maintain = 1, Above = 2.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    public enum AirspeedRequirement
    {
        [ProtoEnum]
        Below,
        [ProtoEnum]
        Maintain,
        [ProtoEnum]
        Above,
    }
}
