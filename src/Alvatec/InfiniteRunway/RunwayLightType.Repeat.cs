/*
 * Approach light system kinds, numbered 1 to 12, with None as 0 so that an unset value means no
 * approach lights. The numbers are the protobuf encoding and must not shift.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum RunwayLightType
    {
        [ProtoEnum]
        None = 0,
        [ProtoEnum]
        ALSF1 = 1,
        [ProtoEnum]
        ALSF2 = 2,
        [ProtoEnum]
        Calvert = 3,
        [ProtoEnum]
        CalvertIL = 4,
        [ProtoEnum]
        SSALR = 5,
        [ProtoEnum]
        SSALF = 6,
        [ProtoEnum]
        SALS = 7,
        [ProtoEnum]
        MALSR = 8,
        [ProtoEnum]
        MALSF = 9,
        [ProtoEnum]
        MALS = 10,
        [ProtoEnum]
        ODALS = 11,
        [ProtoEnum]
        RAIL = 12,
    }
}
