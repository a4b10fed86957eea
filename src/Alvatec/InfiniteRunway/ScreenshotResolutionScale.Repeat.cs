/*
 * Protobuf-net enum whose values are ordinals 0 to 5, not multipliers; 1 << value equals the
 * labeled factor, e.g. Scale8x is 3 and 1 << 3 is 8.
 */
using ProtoBuf;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum ScreenshotResolutionScale
    {
        [PropertyName("1x", "", 0)]
        [ProtoEnum] Scale1x,

        [PropertyName("2x", "", 1)]
        [ProtoEnum] Scale2x,

        [PropertyName("4x", "", 2)] 
        [ProtoEnum] Scale4x,

        [PropertyName("8x", "", 3)]
        [ProtoEnum] Scale8x,

        [PropertyName("16x", "", 4)]
        [ProtoEnum] Scale16x,

        [PropertyName("32x", "", 5)]
        [ProtoEnum] Scale32x,
    }
}
