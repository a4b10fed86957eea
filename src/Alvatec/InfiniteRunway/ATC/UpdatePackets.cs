using System;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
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
        public ATCFlightStrip[] FlightStrips { get { return flightStrips; } set { flightStrips = value; } }
    }

    [DataContract]
    [ProtoContract]
    public partial class FrequencyInfo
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
        public Guid FrequencyID { get { return frequencyID; } set { frequencyID = value; } }
        /// <summary>
        /// Facility code
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string FacilityCode { get { return facilityCode; } set { facilityCode = value; } }
        /// <summary>
        /// Facility type
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public ATCEntityType Type { get { return type; } set { type = value; } }
        /// <summary>
        /// Facility location
        /// </summary>
        [DataMember]
        [ProtoMember(4)]
        public Coordinate Location { get { return location; } set { location = value; } }
        /// <summary>
        /// Frequency (may be inactive to prevent metadata leaks)
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public int IntegerFrequency { get { return integerFrequency; } set { integerFrequency = value; } }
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
        public FrequencyInfo[] Frequencies { get { return frequencies; } set { frequencies = value; } }

        [DataMember]
        [ProtoMember(3)]
        public string DebugStr { get { return debugStr; } set { debugStr = value; } }
    }

    [DataContract]
    [ProtoContract]
    public class EntityInfoUpdateList : PacketBase
    {
        WorldEntity[] entities;

        [DataMember]
        [ProtoMember(1)]
        public WorldEntity[] Entities { get { return entities; } set { entities = value; } }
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
        public Guid[] Entities { get { return ids; } set { ids = value; } }

        [DataMember]
        [ProtoMember(2)]
        public string[] CallSigns { get { return callSigns; } set { callSigns = value; } }

        [DataMember]
        [ProtoMember(3)]
        public string[] SynthesizableNames { get { return synthesizableNames; } set { synthesizableNames = value; } }
    }

    //
    // Client requests
    // Note that these can be used when you want to update without everything else
    //

    [DataContract]
    [ProtoContract]
    public class AircraftStateUpdateList : PacketBase
    {
        AircraftStateInfo[] stateUpdates;

        [DataMember]
        [ProtoMember(1)]
        public AircraftStateInfo[] StateUpdates { get { return stateUpdates; } set { stateUpdates = value; } }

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
        /// Name of the state constant with the given ID, or the ID itself when no constant has it.
        /// </summary>
        public static string GetName(int id)
        {
            var field = typeof(AircraftStateInfo).GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetRawConstantValue() == id);
            return field != null ? field.Name : id.ToString();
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
        public int ID { get { return id; } set { id = value; } }
        /// <summary>
        /// Value to report
        /// </summary>
        [DataMember]
        [ProtoMember(2)]
        public string Value { get { return this.value; } set { this.value = value; } }
        /// <summary>
        /// The ID to report back to, such as the PlayerHubID or an AIObjectID.
        /// </summary>
        [DataMember]
        [ProtoMember(5)]
        public Guid EmitterID { get { return this.emitterID; } set { this.emitterID = value; } }
        /// <summary>
        /// Bypasses the "don't report unless changed" to report the state
        /// </summary>
        [DataMember]
        [ProtoMember(6)]
        public bool Force { get { return this.force; } set { this.force = value; } }
    }
}
