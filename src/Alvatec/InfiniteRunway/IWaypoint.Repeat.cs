/*
 * Shared shape of a waypoint; ProtoMember numbers 1 to 3 fix each property's protobuf field tag.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public interface IWaypoint
    {
        [ProtoMember(3)] Coordinate Location { get; set; }
        [ProtoMember(1)] string ICAO { get; set; }
        [ProtoMember(2)] string Name { get; set; }
    }
}
