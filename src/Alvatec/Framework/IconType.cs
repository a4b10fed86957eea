/*
 * Lists map icon kinds, numbered from zero in order, so an unset value reads as FixTriangle.
 */
using ProtoBuf;

namespace Alvatec.Framework
{
    public enum IconType
    {
        [ProtoEnum]
        FixTriangle,            // and GPS Waypoints
        [ProtoEnum]
        NonToweredAirport,
        [ProtoEnum]
        ToweredAirport,
        [ProtoEnum]
        NDB,
        [ProtoEnum]
        VOR,
    }
}
