/*
 * Taxi path item kinds serialized by protobuf-net by implicit value, from None = 0 through
 * HoldApproved = 6. Adding a member anywhere except the end shifts stored values.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    public enum TaxiwayPathItemType
    {
        [ProtoEnum]
        None,
        [ProtoEnum]
        DestinationRunway,
        [ProtoEnum]
        Hold,
        [ProtoEnum]
        Start,
        [ProtoEnum]
        Parking,
        [ProtoEnum]
        RunwayEdge,
        [ProtoEnum]
        HoldApproved
    }
}
