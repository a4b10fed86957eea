using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// The types of precipitation.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public enum Precipitation
    {
        /// <summary>
        /// Precipitation may be present, but type is unknown.
        /// </summary>
        [ProtoMember(1)]
        [EnumMember]
        Unknown,

        /// <summary>
        /// Having lightning and thunder.
        /// </summary>
        [ProtoMember(1)]
        [EnumMember]
        Thunderstorms,

        /// <summary>
        /// Water falling in drops or solidly over a wide area.
        /// </summary>
        [ProtoMember(1)]
        [EnumMember]
        Rain,

        /// <summary>
        /// Frozen vapor of small, thin, six-sided crystals.
        /// </summary>
        [ProtoMember(1)]
        [EnumMember]
        Snow,

        /// <summary>
        /// Small masses of ice.
        /// </summary>
        [ProtoMember(1)]
        [EnumMember]
        Hail,

        /// <summary>
        /// Tiny water droplets covering the ground.
        /// </summary>
        [ProtoMember(1)]
        [EnumMember]
        Fog
    }
}
