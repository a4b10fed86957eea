/*
 * Four speed instructions, serialized by protobuf-net as explicit values 0 through 3.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    public enum SpeedRequest
    {
        [ProtoEnum]
        MaintainPresentSpeed = 0,
        [ProtoEnum]
        MaintainSlowestPracticalSpeed = 1,
        [ProtoEnum]
        MaintainSpeed = 2,
        [ProtoEnum]
        MaintainBestForwardSpeed = 3
    }
}
