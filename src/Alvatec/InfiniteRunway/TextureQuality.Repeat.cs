/*
 * Serialized with protobuf-net; the third PropertyName argument, 0 to 2, matches each member's
 * implicit value.
 */
using ProtoBuf;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Texture rendering resolution</summary>
    [ProtoContract]
    public enum TextureQuality
    {
        [PropertyName("Low", "", 0)]
        [ProtoEnum] Low,

        [PropertyName("Medium", "", 1)]
        [ProtoEnum] Medium,

        [PropertyName("High", "", 2)]
        [ProtoEnum] High
    }
}
