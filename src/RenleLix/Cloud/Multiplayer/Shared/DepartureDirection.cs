/*
 * Departure directions from North = 0 to StraightOut = 4, with no protobuf attributes applied.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    public enum DepartureDirection
    {
        North,
        East,
        South,
        West,
        StraightOut,
    }
}
