/*
 * Persisted water quality levels: Low is 0 and High is 1.
 */
namespace Alvatec.InfiniteRunway
{
    [ProtoBuf.ProtoContract]
    public enum WaterQuality
    {
        [ProtoBuf.ProtoEnum] Low,
        [ProtoBuf.ProtoEnum] High,
    }
}
