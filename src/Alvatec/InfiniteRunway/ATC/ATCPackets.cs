/*
 * Defines the wire messages for flight plans and radio frequency tuning, each marked for both
 * DataContract and protobuf-net serialization. A FlightPlanUpdateList carries an array of
 * FlightPlanInfo, and each plan may hold a tree of FlightPlanItem nodes through their Children
 * arrays. FlightPlanInfo fills in its airport codes from the first and last waypoint when they
 * were not set, so the order in which its properties are assigned decides which value is kept. The
 * frequency messages pair an emitter ID with an array of FrequencyInfo entries.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    #region Replies

    /// <summary>
    /// The ProtoMember numbers are the protobuf field tags, so changing or reusing one breaks
    /// decoding of data written with the old tag.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FlightPlanItem
    {
        [DataMember]
        [ProtoMember(1)]
        public int StartIndex { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public int Length { get; set; }

        [DataMember]
        [ProtoMember(3)]
        public string Name { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public ATCProcedureType Type { get; set; }

        /// <summary>
        /// Items of the same type, so plan items can nest to any depth.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public FlightPlanItem[] Children { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public string Identifier { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public int Altitude { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public Coordinate Location { get; set; }
    }

    [DataContract]
    [ProtoContract]
    public class FlightPlanInfo
    {
        private string[] waypoints;

        [DataMember]
        [ProtoMember(1)]
        public Guid EntityID { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string[] Waypoints
        {
            get
            {
                return waypoints;
            }
            set
            {
                waypoints = value;
                // Fills each airport code only while it is null or empty. For example, {"KSFO",
                // "SFO", "KLAX"} with no codes set gives departure KSFO and destination KLAX, and
                // a one-item array gives both codes the same value. A null or empty array leaves
                // the codes unchanged, and a code assigned after this setter replaces the derived
                // one.
                if (waypoints != null && waypoints.Length > 0)
                {
                    //Use origin as departure airport
                    if (string.IsNullOrEmpty(DepartureAirportCode))
                        DepartureAirportCode = Waypoints.FirstOrDefault();

                    //Use destination as arrival airport
                    if (string.IsNullOrEmpty(DestinationAirportCode))
                        DestinationAirportCode = Waypoints.LastOrDefault();
                }
            }
        }

        [DataMember]
        [ProtoMember(3)]
        public FlightPlanType FlightPlanType { get; set; }

        [DataMember]
        [ProtoMember(4)]
        public int Altitude { get; set; }
        /// <summary>
        /// Tag 15 sits between tags 4 and 5 in source order, which has no effect because fields are
        /// matched by tag number, not by position.
        /// </summary>
        [DataMember]
        [ProtoMember(15)]
        public int[] Altitudes { get; set; }

        [DataMember]
        [ProtoMember(5)]
        public int Speed { get; set; }

        [DataMember]
        [ProtoMember(6)]
        public string DepartureAirportCode { get; set; }

        [DataMember]
        [ProtoMember(7)]
        public string DestinationAirportCode { get; set; }

        [DataMember]
        [ProtoMember(8)]
        public TimeSpan EstimatedTimeEnroute { get; set; }

        [DataMember]
        [ProtoMember(9)]
        public string Remarks { get; set; }

        [DataMember]
        [ProtoMember(10)]
        public DateTime DepartureTime { get; set; }

        [DataMember]
        [ProtoMember(11)]
        public string[] AlternateDestinations { get; set; }

        [DataMember]
        [ProtoMember(12)]
        public TimeSpan FuelOnBoard { get; set; }

        [DataMember]
        [ProtoMember(13)]
        public Guid FlightID { get; set; }

        [DataMember]
        [ProtoMember(14)]
        public DateTime LastUpdate { get; set; }

        /// <summary>
        /// Has neither a ProtoMember nor a DataMember attribute, so neither serializer carries it
        /// and it does not travel with the packet.
        /// </summary>
        [ProtoIgnore]
        public ATCAirportDefinition DestinationAirport { get; set; }

        [DataMember]
        [ProtoMember(17)]
        public FlightPlanItem[] FlightPlanItems { get; set; }

        /// <summary>
        /// Each waypoint is followed by " - ", so the route text ends with a separator: waypoints A
        /// and B give "Origin: A - Destination: B - Route: A - B - ". An empty array yields the
        /// header with an empty route, and only a null array gives "Unknown".
        /// </summary>
        public override string ToString()
        {
            if (Waypoints != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Origin: {0} - Destination: {1} - Route: ", DepartureAirportCode, DestinationAirportCode);
                foreach (string item in Waypoints)
                {
                    sb.AppendFormat("{0} - ", item);
                }

                return sb.ToString();
            }
            else
            {
                return "Unknown";
            }
        }
    }

    [DataContract]
    [ProtoContract]
    public class FlightPlanUpdateList : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public FlightPlanInfo[] FlightPlans { get; set; }
    }

    #endregion

    #region Messages

    /// <summary>
    /// Marked Obsolete, so any code that uses it gets a compiler warning.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [Obsolete]
    public class AircraftFrequencySelection : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public Guid EmitterID { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public Guid[] EntityIDs { get; set; }
    }

    [DataContract]
    [ProtoContract]
    public class AircraftFrequencyTuning : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public Guid EmitterID { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public FrequencyInfo[] Frequencies { get; set; }
    }

    [DataContract]
    [ProtoContract]
    public class ATCFrequencyTuning : PacketBase
    {
        [DataMember]
        [ProtoMember(1)]
        public Guid EmitterID { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public FrequencyInfo[] Frequencies { get; set; }

        /// <summary>
        /// Adds tag 3 to the same layout as AircraftFrequencyTuning; the two classes are separate
        /// types, not related by inheritance.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public bool Observer { get; set; }
    }

    #endregion
}
