using System;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [ProtoContract]
    public partial class FlightPlanInfo
    {
        /// <summary>
        /// Each ProtoMember number is the wire identity of its field. Renumbering or reusing a tag
        /// breaks decoding against peers built with the old numbers, while renaming a property does
        /// not.
        /// </summary>
        Guid entityID;
        string[] waypoints;
        FlightPlanType flightPlanType;
        int altitude;
        int speed;
        string departureAirportCode;
        string destinationAirportCode;
        string remarks;
        string[] alternateDestinations;
        Guid flightID;
        int[] altitudes;
        ATCAirportDefinition destinationAirport;
        FlightPlanItem[] flightPlanItems;
        
        /// <summary>
        /// ID of the aircraft
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid EntityID { set { entityID = value; } }
        
        /// <summary>
        /// Ordered list of waypoints from departure to arrival
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string[] Waypoints { set { waypoints = value; } }
        /// <summary>
        /// The type of flight plan this is
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public FlightPlanType FlightPlanType { set { flightPlanType = value; } }
        /// <summary>
        /// Cruising altitude
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public int Altitude { set { altitude = value; } }
        /// <summary>
        /// Cruising speed
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public int Speed { set { speed = value; } }
        /// <summary>
        /// Depature airport (ICAO)
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public string DepartureAirportCode { set { departureAirportCode = value; } }
        /// <summary>
        /// Destination airport (ICAO)
        /// </summary>
        [DataMember]
        [ProtoMember(7)]
        public string DestinationAirportCode { set { destinationAirportCode = value; } }
        /// <summary>
        /// Estimated time enroute
        /// </summary>
        [DataMember]
        [ProtoMember(8)]
        public TimeSpan EstimatedTimeEnroute { set { estimatedTimeEnroute = value; } }
        /// <summary>
        /// Remarks from the pilot
        /// </summary>
        [DataMember]
        [ProtoMember(9)]
        public string Remarks { set { remarks = value; } }
        /// <summary>
        /// Planned departure time
        /// </summary>
        [DataMember]
        [ProtoMember(10)]
        public DateTime DepartureTime { set { departureTime = value; } }
        /// <summary>
        /// Alternate destinations (ICAO) if the destination is unreachable
        /// </summary>
        [DataMember]
        [ProtoMember(11)]
        public string[] AlternateDestinations { set { alternateDestinations = value; } }
        /// <summary>
        /// Holding fuel onboard
        /// </summary>
        [DataMember]
        [ProtoMember(12)]
        public TimeSpan FuelOnBoard { set { fuelOnBoard = value; } }
        /// <summary>
        /// Flight ID
        /// </summary>
        [DataMember]
        [ProtoMember(13)]
        public Guid FlightID { set { flightID = value; } }
        /// <summary>
        /// Time of the last update
        /// </summary>
        [DataMember]
        [ProtoMember(14)]
        public DateTime LastUpdate { set { lastUpdate = value; } }

        /// <summary>
        /// Altitudes in waypoints, [para1,time1,alt1,para2,time2,alt2, ...]
        /// </summary>
        [DataMember]
        [ProtoMember(15)]
        public int[] Altitudes { set { altitudes = value; } }

        /// <summary>
        /// This has neither ProtoMember nor DataMember, so both serializers skip it and it exists
        /// only on the local object. Tag 16 is not reused by FlightPlanItems.
        /// </summary>
        [ProtoIgnore]
        public ATCAirportDefinition DestinationAirport { set { destinationAirport = value; } }

        /// <summary>
        /// Array of FlightPlanItems
        /// </summary>
        [DataMember]
        [ProtoMember(17)]
        public FlightPlanItem[] FlightPlanItems { set { flightPlanItems = value; } }

    }

    /// <summary>
    /// Flight plan update
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FlightPlanUpdateList : PacketBase
    {
        FlightPlanInfo[] flightPlans;

        /// <summary>
        /// Array of FlightPlanInfo
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public FlightPlanInfo[] FlightPlans { set { flightPlans = value; } }
    }

    [DataContract]
    [ProtoContract]
    public class FlightStripsUpdate : PacketBase
    {
        ATCFlightStrip[] flightStrips;

        /// <summary>
        /// Array of flight strip information changes
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public ATCFlightStrip[] FlightStrips { set { flightStrips = value; } }
    }
    
    /// <summary>
    /// This type is still a contract, so its tags keep their meaning for any peer that sends it.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [Obsolete]
    public class AircraftFrequencySelection : PacketBase
    {
        Guid emitterID;
        Guid[] entityIDs;

        /// <summary>
        /// ID of the tuning emit
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid EmitterID { set { emitterID = value; } }
        /// <summary>
        /// ID of the entity being tuned
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public Guid[] EntityIDs { set { entityIDs = value; } }
    }

    [DataContract]
    [ProtoContract]
    public class AircraftFrequencyTuning : PacketBase
    {
        Guid emitterID;
        FrequencyInfo[] tuneTo;

        /// <summary>
        /// ID of the tuning emit
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid EmitterID { set { emitterID = value; } }
        /// <summary>
        /// An array of entries to tune
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public FrequencyInfo[] Frequencies { set { tuneTo = value; } }
    }

    [DataContract]
    [ProtoContract]
    public class ATCFrequencyTuning : PacketBase
    {
        Guid emitterID;
        FrequencyInfo[] tuneTo;
        bool observer;

        /// <summary>
        /// ID of the tuning emit
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid EmitterID { set { emitterID = value; } }
        /// <summary>
        /// An array of entries to tune
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public FrequencyInfo[] Frequencies { set { tuneTo = value; } }
        /// <summary>
        /// Tag 3 is added after the original two. A peer that omits it deserializes Observer as
        /// false.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public bool Observer { set { observer = value; } }

    }

    [DataContract]
    [ProtoContract]
    public class FrequencyInfo
    {
        Guid frequencyID;
        string facilityCode;
        ATCEntityType type;
        Coordinate location;
        /// <summary>
        /// The frequency is carried as an int rather than a floating value, so both sides must
        /// agree on its scaling. Per the summary, it may be left inactive while the other fields
        /// still identify the facility.
        /// </summary>
        int integerFrequency;

        /// <summary>
        /// Frequency ID
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid FrequencyID { set { frequencyID = value; } }
        /// <summary>
        /// Facility code
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string FacilityCode { set { facilityCode = value; } }
        /// <summary>
        /// Facility type
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public ATCEntityType Type { set { type = value; } }
        /// <summary>
        /// Facility location
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public Coordinate Location { set { location = value; } }
        /// <summary>
        /// Frequency (may be inactive to prevent metadata leaks)
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public int IntegerFrequency { set { integerFrequency = value; } }
    }

    /// <summary>
    /// Tag 1 is not used here. Frequencies starts at 2 and DebugStr is 3, and those numbers must
    /// stay as they are for compatibility.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ATCFrequencyTuningConfirmation : PacketBase
    {
        string debugStr;
        FrequencyInfo[] frequencies;

        [DataMember]
        [ProtoMember(2)]
        public FrequencyInfo[] Frequencies { set { frequencies = value; } }

        [DataMember]
        [ProtoMember(3)]
        public string DebugStr { set { debugStr = value; } }
    }

    [DataContract]
    [ProtoContract]
    public class AircraftSquawkCodeUpdate : PacketBase
    {
        Guid emitterID;
        /// <summary>
        /// The squawk code is held as a 16-bit signed value, and it is the receiver that decides
        /// how the number maps to a transponder code.
        /// </summary>
        short code;

        /// <summary>
        /// ID of the tuning emit
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public Guid EmitterID { set { emitterID = value; } }
        /// <summary>
        /// The squawk code
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public short Code { set { code = value; } }
    }

    [DataContract]
    [ProtoContract]
    public class EntityInfoUpdateList : PacketBase
    {
        WorldEntity[] entities;

        [DataMember]
        [ProtoMember(1)]
        public WorldEntity[] Entities { set { entities = value; } }
    }

    /// <summary>
    /// Entities, CallSigns and SynthesizableNames travel as separate repeated fields and are paired
    /// by index on receipt.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class CallSignUpdate : PacketBase
    {
        Guid[] ids;
        string[] callSigns;
        string[] synthesizableNames;

        /// <summary>
        /// A parameterless constructor is kept for the serializers, which create the instance
        /// before setting members.
        /// </summary>
        public CallSignUpdate()
        {
        }

        /// <summary>
        /// This wraps a single entity into the three parallel arrays. Index i of Entities,
        /// CallSigns and SynthesizableNames describe the same entity, so all three must keep equal
        /// lengths.
        /// </summary>
        public CallSignUpdate(Guid id, string callSign, string synthesizableNames)
        {
            Entities = new[] {id};
            CallSigns = new[] {callSign};
            SynthesizableNames = new[] {synthesizableNames};
        }
        
        [DataMember]
        [ProtoMember(1)]
        public Guid[] Entities { set { ids = value; } }

        [DataMember]
        [ProtoMember(2)]
        public string[] CallSigns { set { callSigns = value; } }

        [DataMember]
        [ProtoMember(3)]
        public string[] SynthesizableNames { set { synthesizableNames = value; } }
    }

    //
    // Client requests
    // Note that these can be used when you want to update without everything else
    //
    
    [DataContract]
    [ProtoContract]
    public class EntityInfoRequest : PacketBase
    {
        Guid[] ids;

        [DataMember]
        [ProtoMember(1)]
        public Guid[] IDs { set { ids = value; } }
    }

    /// <summary>
    /// Only IDs are sent, so the request asks for strips of those entities without carrying any
    /// other state, as the note above the client requests says.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class FlightStripsInfoRequest : PacketBase
    {
        Guid[] ids;

        [DataMember]
        [ProtoMember(1)]
        public Guid[] IDs { set { ids = value; } }
    }

    [DataContract]
    [ProtoContract]
    public class AircraftStateUpdateList : PacketBase
    {
        AircraftStateInfo[] stateUpdates;

        [DataMember]
        [ProtoMember(1)]
        public AircraftStateInfo[] StateUpdates { set { stateUpdates = value; } }

        /// <summary>
        /// This is excluded from protobuf and has no DataMember, so it is computed locally and
        /// never sent. A null or empty array both read as no updates.
        /// </summary>
        [ProtoIgnore]
        public bool HasUpdates { get { return stateUpdates != null && stateUpdates.Length > 0; } }
    }

    [DataContract]
    [ProtoContract]
    public class AircraftStateInfo
    {
        // Those are the indices of the states that are mirrored back. They will feature several event types (boolean, RPM, etc.)
        public const int LandingGearState = 00;     // Boolean - false for UP, true for DOWN
        public const int FlapsState = 01;           // Integer - 0 ~ 5, 5 being fully extended
        public const int ReverseState = 02;         // Integer - the amount of reverse thrust [0-100]
        public const int SpoilersState = 03;        // Integer - spoilers position, if available [0 (retracted) - 100 (extended)]
        public const int NavLights = 04;            // Boolean
        public const int TaxiLights = 05;           // Boolean
        public const int LandingLights = 06;        // Boolean
        public const int StrobesLights = 07;        // Boolean
        public const int BeaconLights = 08;         // Boolean
        public const int CallSign = 09;             // String
        public const int SpecialActions = 10;       // Action - change the associated internal state
        public const int PilotState = 11;           // enum
        /// <summary>
        /// The sequence skips 12. Reusing a number here would make two meanings share one wire ID.
        /// </summary>
        public const int EstimatedFuelTime = 13;    // TimeSpan - estimated fuel time on hand given current configuration
        public const int StateList = 14;            // Bit field of available simulation functions that can be subscribed to

        /// <summary>
        /// IDs at or above this base reach the client's AircraftStateChange event instead of
        /// AircraftUpdate, per the ID property's rule. For example, StateManagerIDBase + 3 =
        /// 1048579 goes to the subscription manager, while ActionIDBase + 3 = 65539 stays below the
        /// threshold.
        /// </summary>
        public const int StateManagerIDBase = 1048576;
        /// <summary>
        /// The action and engine bases sit below StateManagerIDBase, so IDs built from them still
        /// demux to AircraftUpdate. Keep offsets added to them under 1048576 or they cross into the
        /// state manager's range.
        /// </summary>
        public const int ActionIDBase = 65536;
        public const int EngineStateIDBase = 4096;

        int id;
        string value;
        Guid emitterID;
        bool force;

        public AircraftStateInfo()
        {
        }

        /// <summary>
        /// This copies every field, including Force, so a copied entry keeps bypassing the
        /// unchanged-value check. The reference to Value is shared, which is harmless because
        /// strings are immutable.
        /// </summary>
        public AircraftStateInfo(AircraftStateInfo info)
        {
            id = info.id;
            value = info.value;
            emitterID = info.emitterID;
            force = info.force;
        }

        /// <summary>
        /// Change identifier. Feel free to use your own IDs for forced updates as well. If the ID is smaller than 1 million, it will demux to the client's AircraftUpdate event
        /// for any listeners. If it's 1 million or bigger, it will demux to the client's AircraftStateChange event for the client's AircraftStateSubscriptionManager
        /// to update any subscribers.
        /// 
        /// Use well-defined constants for these to avoid risking conflicts.
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public int ID { set { id = value; } }
        /// <summary>
        /// Value to report
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string Value { set { this.value = value; } }
        /// <summary>
        /// The ID to report back to, such as the PlayerHubID or an AIObjectID.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public Guid EmitterID { set { this.emitterID = value; } }
        /// <summary>
        /// Bypasses the "don't report unless changed" to report the state
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public bool Force { set { this.force = value; } }
    }
}
