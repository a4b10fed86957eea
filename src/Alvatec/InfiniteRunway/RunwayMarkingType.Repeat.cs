/*
 * Runway marking schemes: None at 0, three standard schemes at 1 to 3, and UK variants of the two
 * approach schemes at 4 and 5.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum RunwayMarkingType
    {
        [ProtoEnum]
        None = 0,

        [ProtoEnum]
        Visual = 1,
        [ProtoEnum]
        NonPrecisionApproach = 2,
        [ProtoEnum]
        PrecisionApproach = 3,

        [ProtoEnum]
        NonPrecisionApproachUK = 4,
        [ProtoEnum]
        PrecisionApproachUK = 5,
    }
}
