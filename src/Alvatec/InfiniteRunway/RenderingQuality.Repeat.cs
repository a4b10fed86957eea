/*
 * Marked for protobuf-net; each PropertyName's third argument equals that member's implicit value,
 * 0 to 2.
 */
using ProtoBuf;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the rendering quality mode</summary>
    [ProtoContract]
    public enum RenderingQuality
    {
        [PropertyName("Low", "", 0)]
        [ProtoEnum] Low,

        [PropertyName("Medium", "", 1)]
        [ProtoEnum] Medium,

        [PropertyName("High", "", 2)]
        [ProtoEnum] High
    }
}
