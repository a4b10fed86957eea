using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Time of day preset</summary>
    [DataContract, ProtoContract]
    public enum TimePreset
    {
        /// <summary>Sunrise</summary>
        [EnumMember, ProtoEnum] Sunrise,

        /// <summary>Noon</summary>
        [EnumMember, ProtoEnum] Noon,

        /// <summary>Sunset</summary>
        [EnumMember, ProtoEnum] Sunset,

        /// <summary>Night</summary>
        [EnumMember, ProtoEnum] Night,

        /// <summary>Custom</summary>
        [EnumMember, ProtoEnum] Custom,

        /// <summary>UTC</summary>
        [EnumMember, ProtoEnum] UTC,
    }
}
