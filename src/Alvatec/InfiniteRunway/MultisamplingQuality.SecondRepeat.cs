/*
 * Multisampling switch stored by protobuf-net; Off is 0, which matches its third PropertyName
 * argument.
 */
namespace Alvatec.InfiniteRunway {
    using ProtoBuf;
    using Alvatec.InfiniteRunway.UI;

    [ProtoContract]
    public enum MultisamplingQuality {
        [PropertyName("Off", "", 0)]
        [ProtoEnum]
        Off,

        [PropertyName("On", "", 1)]
        [ProtoEnum]
        On
    }
}
