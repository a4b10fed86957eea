/*
 * Display units; Direct (0) has no EnumMember, so it sits outside the data contract. Pounds here
 * has the value 5.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;

    [DataContract]
    public enum DisplayUnits {
        Direct,
        [EnumMember]
        Meters,
        [EnumMember]
        Feet,
        [EnumMember]
        Miles,
        [EnumMember]
        NauticalMiles,
        [EnumMember]
        Pounds
    }
}
