namespace Alvatec.InfiniteRunway
{
    using ProtoBuf;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines the altitude type for this constraint point, such as FlightLevel, MSL, Ground, etc
    /// </summary>
    [ProtoContract]
    [DataContract]
    public enum AltitudeType
    {
        /// <summary>
        /// MSL is zero, so an unset altitude type reads as MSL rather than Unspecified.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        MSL,
        [ProtoEnum]
        [EnumMember]
        FlightLevel,
        [ProtoEnum]
        [EnumMember]
        Ground,
        [EnumMember]
        [ProtoEnum]
        Unlimited,
        [EnumMember]
        [ProtoEnum]
        Unspecified,
        [EnumMember]
        [ProtoEnum]
        NOTAM
    };
}
