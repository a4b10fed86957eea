/*
 * Protobuf-net enum; the PropertyName labels Low, Medium and High carry 0, 1 and 2, matching the
 * implicit member values.
 */
using ProtoBuf;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the rendering resolution</summary>
    [ProtoContract]
    public enum RenderingResolution
    {
        [PropertyName("Low", "", 0)]
        [ProtoEnum] Low,

        [PropertyName("Medium", "", 1)]
        [ProtoEnum] Medium,

        [PropertyName("High", "", 2)]
        [ProtoEnum] High
    }
}
