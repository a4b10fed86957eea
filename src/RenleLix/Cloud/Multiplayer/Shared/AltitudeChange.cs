/*
 * Altitude changes, serialized as Climb = 0, Descend = 1, Maintain = 2, so Maintain is not the
 * default zero value.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    public enum AltitudeChange
    {
        [ProtoEnum]
        Climb,
        [ProtoEnum]
        Descend,
        [ProtoEnum]
        Maintain,
    }
}
