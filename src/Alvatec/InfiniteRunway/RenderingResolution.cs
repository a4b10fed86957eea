/*
 * Resolution levels Low, Medium and High at 0 to 2. protobuf-net stores these values, which equal
 * each third PropertyName argument.
 */
namespace Alvatec.InfiniteRunway {
    using ProtoBuf;
    using Alvatec.InfiniteRunway.UI;

    [ProtoContract]
    public enum RenderingResolution {
        [PropertyName("Low", "", 0)]
        [ProtoEnum]
        Low,

        [PropertyName("Medium", "", 1)]
        [ProtoEnum]
        Medium,

        [PropertyName("High", "", 2)]
        [ProtoEnum]
        High
    }
}
