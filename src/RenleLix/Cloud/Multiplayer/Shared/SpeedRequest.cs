/*
 * Speed requests serialized by protobuf-net by implicit value, from MaintainPresentSpeed = 0 to
 * MaintainBestForwardSpeed = 3, so inserting a member shifts every later value.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    public enum SpeedRequest
    {
        [ProtoEnum]
        MaintainPresentSpeed,
        [ProtoEnum]
        MaintainSlowestPracticalSpeed,
        [ProtoEnum]
        MaintainSpeed,
        [ProtoEnum]
        MaintainBestForwardSpeed
    }
}
