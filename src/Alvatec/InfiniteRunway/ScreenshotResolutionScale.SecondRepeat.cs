/*
 * The multiplier is 1 << value: Scale4x is 2, and 1 << 2 = 4. Values 0 to 5 also match each third
 * PropertyName argument.
 */
namespace Alvatec.InfiniteRunway {
    using ProtoBuf;
    using Alvatec.InfiniteRunway.UI;

    [ProtoContract]
    public enum ScreenshotResolutionScale {
        [PropertyName("1x", "", 0)]
        [ProtoEnum]
        Scale1x,
        [PropertyName("2x", "", 1)]
        [ProtoEnum]
        Scale2x,
        [PropertyName("4x", "", 2)]
        [ProtoEnum]
        Scale4x,
        [PropertyName("8x", "", 3)]
        [ProtoEnum]
        Scale8x,
        [PropertyName("16x", "", 4)]
        [ProtoEnum]
        Scale16x,
        [PropertyName("32x", "", 5)]
        [ProtoEnum]
        Scale32x
    }
}
