/*
 * Kinds of light objects, numbered from 1; with no member at 0, a default value matches no name.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public enum LightingObjectType
    {
        [ProtoEnum]VASI = 1,
        [ProtoEnum]PAPI4L = 2,
        [ProtoEnum]PAPI4R = 3,
        [ProtoEnum]SpaceShuttlePapi = 4,
        [ProtoEnum]TriColorVasi = 5,
        [ProtoEnum]RunwayGuard = 6,
    }
}
