using System.Runtime.Serialization;
using ProtoBuf;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>On-board voice command pitch</summary>
    [DataContract, ProtoContract]
    public enum VoicePitchSteps
    {
        /// <summary>Normal pitch</summary>
        [PropertyName("Normal", "", 1)]
        [EnumMember, ProtoEnum] Normal,

        /// <summary>low pitch</summary>
        [PropertyName("Low", "", 0)]
        [EnumMember, ProtoEnum] Low,

        /// <summary>High pitch</summary>
        [PropertyName("High", "", 2)]
        [EnumMember, ProtoEnum] High,

        /// <summary>Very high pitch</summary>
        [PropertyName("Very High", "", 3)]
        [EnumMember, ProtoEnum] VeryHigh
    }
}
