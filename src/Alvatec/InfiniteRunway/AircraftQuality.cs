/*
 * Persisted aircraft quality levels; implicit values 0 to 3 follow declaration order.
 */
namespace Alvatec.InfiniteRunway
{
    [ProtoBuf.ProtoContract]
    public enum AircraftQuality
    {
        [ProtoBuf.ProtoEnum] Low,
        [ProtoBuf.ProtoEnum] Medium,
        [ProtoBuf.ProtoEnum] High,
        [ProtoBuf.ProtoEnum] VeryHigh
    }
}
