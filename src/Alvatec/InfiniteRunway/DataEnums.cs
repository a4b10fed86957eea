/*
 * Declares enums for radio frequency types, airport classification, airway levels and airspace
 * classes, most of them marked for DataContract or protobuf-net serialization so their numeric
 * values are what gets stored.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    [ProtoContract]
    public enum FrequencyType { 
        [EnumMember][ProtoEnum] Recorded = 0, 
        [EnumMember][ProtoEnum] Unicom = 1, 
        [EnumMember][ProtoEnum] ClearanceDelivery = 2, 
        [EnumMember][ProtoEnum] Ground = 3, 
        [EnumMember][ProtoEnum] Tower = 4, 
        [EnumMember][ProtoEnum] Approach = 5, 
        [EnumMember][ProtoEnum] Departure = 6, 
        [EnumMember][ProtoEnum] Nav = 7, 
        [EnumMember][ProtoEnum] Ndb = 8,
        /// <summary>
        /// Values are explicit, so new members can be appended without shifting existing numbers.
        /// </summary>
        [EnumMember][ProtoEnum] Unknown = 9,
        [EnumMember][ProtoEnum] Unused = 10,
        [EnumMember][ProtoEnum] CTR = 11
    }
    //////////////////////
    /// NOT DATACONTRACT \\
    //////////////////////
    public enum AirportClassification { Echo, Alpha, Bravo, Charlie, Delta }
    [ProtoContract]
    public enum AirwayType { [ProtoEnum]Low = 1, [ProtoEnum]High}
    [ProtoContract]
    public enum AirspaceClass {
        [ProtoEnum]Restricted,
        [ProtoEnum]Danger,
        [ProtoEnum]Prohibited,
        [ProtoEnum]ClassA,
        [ProtoEnum]ClassB,
        [ProtoEnum]ClassC,
        [ProtoEnum]ClassD,
        [ProtoEnum]GliderProhibited,
        [ProtoEnum]CTR,
        [ProtoEnum]WaveWindow,
        [ProtoEnum]Unknown,
        [ProtoEnum]AerialRefuelingArea,
        [ProtoEnum]ClassE,
        [ProtoEnum]ClassE2,
        [ProtoEnum]ClassE3,
        [ProtoEnum]ClassE4,
        [ProtoEnum]ClassE5,
        [ProtoEnum]ClassE6,
        [ProtoEnum]FIR,
        [ProtoEnum]UIR
    }
}
