/*
 * Kinds of vector data, numbered from zero in order. VOR comes first, so it is also the value of
 * an unset field.
 */
using ProtoBuf;

namespace Alvatec.Framework
{
    public enum VectorType
    {
        [ProtoEnum]
        VOR,
        [ProtoEnum]
        Airspace,
        [ProtoEnum]
        ILSApproach,
        [ProtoEnum]
        GPSApproach,
        [ProtoEnum]
        Runway,
        [ProtoEnum]
        Coastlines,
        [ProtoEnum]
        Countries,
        [ProtoEnum]
        States,
        [ProtoEnum]
        Highways,
        [ProtoEnum]
        TerminalBuildings
    }
}
