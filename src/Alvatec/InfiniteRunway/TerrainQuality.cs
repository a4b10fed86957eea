/*
 * Persisted terrain quality levels, valued 0 to 2 by declaration order.
 */
namespace Alvatec.InfiniteRunway
{
    [ProtoBuf.ProtoContract]
    public enum TerrainQuality
    {
        [ProtoBuf.ProtoEnum] Low,
        [ProtoBuf.ProtoEnum] Medium,
        [ProtoBuf.ProtoEnum] High,
    }
}
