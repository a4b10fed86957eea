/*
 * Ground surface kinds; values jump from 5 to 12 and none is 0, so a default-initialized value
 * matches no member.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum SurfaceType
    {
        [ProtoEnum]
        Asphalt = 1,
        [ProtoEnum]
        Concrete = 2,
        [ProtoEnum]
        Grass = 3,
        [ProtoEnum]
        Dirt = 4,
        [ProtoEnum]
        Gravel = 5,
        [ProtoEnum]
        DryLakebed = 12,
        [ProtoEnum]
        Water = 13,
        [ProtoEnum]
        Snow = 14,
        [ProtoEnum]
        Transparent = 15,
    }
}
