using System.Runtime.Serialization;
using ProtoBuf;


namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Descriptors modifying the precipitation.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public enum PrecipitationDescriptor
    {
        /// <summary>
        /// The precipitation descriptor is unknown.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// Fog descriptor specifying that most water droplets are extremely small.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Shallow,

        /// <summary>
        /// Ice descriptor specifying that most ice crystals are small and thin.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Partial,

        /// <summary>
        /// Fog descriptor specifying that a heavier section of fog is much thicker than other parts.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Patches,

        /// <summary>
        /// Snow descriptor specifying that wind lightly blows snow around.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Drifting,

        /// <summary>
        /// Snow descriptor specifying that wind blows snow across the landscape.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Blowing,

        /// <summary>
        /// Rain descriptor specifying that precipitation occurs at irregular intervals.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Showers,

        /// <summary>
        /// Storm descriptor specifying that there is lightning and thunder.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Thunderstorm,

        /// <summary>
        /// Rain descriptor specifying that rain is falling.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Freezing
    }
}
