/*
 * Holds a user waypoint's location, name and ICAO code for protobuf-net serialization under fixed
 * field numbers 1 to 3.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    public class UserWaypoint : IWaypoint
    {
        [ProtoMember(1)]
        public Coordinate Location { get; set; }

        [ProtoMember(2)]
        public string Name { get; set; }

        [ProtoMember(3)]
        public string ICAO { get; set; }

        /// <summary>
        /// Id is left out of the serialized data, so a deserialized waypoint has Id 0 until it is
        /// set.
        /// </summary>
        [ProtoIgnore]
        public uint Id { get; set; }
    }
}
