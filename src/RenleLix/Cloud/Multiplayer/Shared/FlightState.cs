/*
 * Flight states, serialized as Unknown = 0, Taxiway = 1, Flying = 2.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    public enum FlightState
    {
        [ProtoEnum]
        Unknown,
        [ProtoEnum]
        Taxiway,
        [ProtoEnum]
        Flying,
    }
}
