/*
 * Declares the protobuf-net message types for check-in, ILS clearance, flight following, frequency
 * change, hold, missed approach, radar vectors, speed and vectoring. Each class derives from
 * ATCMessage and has a MessageMetadata attribute listing the controller entity types it is tagged
 * with. The classes with properties carry numbered protobuf fields whose getters are private, so
 * outside code can set the values but not read them back. The classes with no properties carry no
 * data of their own beyond what ATCMessage holds.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftCheckinRequest : ATCMessage
    {
        /// <summary>
        /// Protobuf field numbers identify each value on the wire. Renumbering or reusing 1–3 would
        /// make previously serialized check-ins decode into the wrong properties, so new fields
        /// need new numbers.
        /// </summary>
        [ProtoMember(1)]
        public string ProcedureName { private get; set; }
        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { private get; set; }
        /// <summary>
        /// Altitude is a plain int here, while the vectoring response carries its altitude as text
        /// in MaintainAltString.
        /// </summary>
        [ProtoMember(3)]
        public int Altitude { private get; set; }
    }

    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftClearedILSResponse : ATCMessage
    {
    }

    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftFlightFollowingRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string AirplanePosition { private get; set; }
    }

    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftFlightFollowingResponse : ATCMessage
    {
    }

    /// <summary>
    /// This is the only type in this file whose metadata also lists Ground, alongside Tower and the
    /// en-route facilities.
    /// </summary>
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftFrequencyChangeRequest : ATCMessage
    {
    }

    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftHoldResponse : ATCMessage
    {
        /// <summary>
        /// The hold is described by a waypoint (name, ICAO code, coordinate and a free-text type)
        /// together with a heading and a turn direction, encoded as protobuf fields 1 to 6.
        /// </summary>
        [ProtoMember(1)]
        public string WaypointName { private get; set; }
        [ProtoMember(2)]
        public string WaypointICAO { private get; set; }
        [ProtoMember(3)]
        public Coordinate WaypointLocation { private get; set; }
        [ProtoMember(4)]
        public string WaypointType { private get; set; }
        [ProtoMember(5)]
        public int Heading { private get; set; }
        [ProtoMember(6)]
        public TurnDirection Direction { private get; set; }
    }

    /// <summary>
    /// Tower is listed here in addition to the approach, departure and center entities used by the
    /// matching response below.
    /// </summary>
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Tower, ATCEntityType.Center)]
    public class AircraftMissedApproachRequest : ATCMessage
    {
    }

    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftMissedApproachResponse : ATCMessage
    {
        [ProtoMember(1)]
        public TurnDirection Direction { private get; set; }
        [ProtoMember(2)]
        public AltitudeChange Climb { private get; set; }
    }

    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftRadarVectorsRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string AirplanePosition { private get; set; }
    }

    /// <summary>
    /// The speed response also lists Tower. Its only field is the airspeed difference.
    /// </summary>
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Tower, ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftSpeedResponse : ATCMessage
    {
        [ProtoMember(1)]
        public AirspeedDifference AirspeedDifference { private get; set; }
    }

    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftVectoringResponse : ATCMessage
    {
        [ProtoMember(1)]
        public TurnDirection Direction { private get; set; }
        [ProtoMember(2)]
        public AltitudeChange Climb { private get; set; }
        [ProtoMember(3)]
        public string MaintainAltString { private get; set; }
        /// <summary>
        /// The three clearance flags are independent booleans, and nothing in this class stops more
        /// than one of them from being true at the same time.
        /// </summary>
        [ProtoMember(4)]
        public bool IncludesILSClearance { private get; set; }
        [ProtoMember(5)]
        public bool IncludesGPSClearance { private get; set; }
        [ProtoMember(6)]
        public bool IncludeVisualClearance { private get; set; }
    }
}
