/*
 * Base protobuf contract for navigation aids and fixes, holding location, elevation, frequency,
 * range and identity; ToString shows only the Name.
 */
using Alvatec.Framework;
using ProtoBuf;
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Subtypes are registered by include tags 100, 150, 160 and 200, which lie outside the member
    /// tags 1 to 7 and must stay distinct from them.
    /// </summary>
    [ProtoContract]
    [ProtoInclude(100, typeof(NDB))]
    [ProtoInclude(200, typeof(AirportNavaid))]
    [ProtoInclude(150, typeof(VOR))]
    [ProtoInclude(160, typeof(Fix))]
    public class NavaidBase : IWaypoint
    {
        [ProtoMember(1)]
        public Coordinate Location { get; set; }
        [ProtoMember(2)]
        public int Elevation { get; set; }
        [ProtoMember(3)]
        public int Frequency { get; set; }
        [ProtoMember(4)]
        public string Identifier { get; set; }
        [ProtoMember(5)]
        public string Name { get; set; }
        [ProtoMember(6)]
        public int ReceptionRange { get; set; }
        [ProtoMember(7)]
        public string ICAO { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
