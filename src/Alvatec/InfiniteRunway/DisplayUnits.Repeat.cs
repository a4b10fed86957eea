using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>The type of units to display on the Piper instruments</summary>
    [DataContract]
    public enum DisplayUnits
    {
        /// <summary>No conversion is performed; the internal value is passed directly to the instrument for display</summary>
        Direct = 0,
        /// <summary>Meters (alt, distance, etc.)</summary>
        [EnumMember] Meters,
        /// <summary>Feet (alt, distance, etc.)</summary>
        [EnumMember] Feet,
        /// <summary>Miles (distance)</summary>
        [EnumMember] Miles,
        /// <summary>Nautical miles (distance)</summary>
        [EnumMember] NauticalMiles,
        /// <summary>Pounds (weight)</summary>
        [EnumMember] Pounds,
    }
}
