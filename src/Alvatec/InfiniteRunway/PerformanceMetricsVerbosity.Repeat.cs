using System.Runtime.Serialization;
using ProtoBuf;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the verbosity of temporary on-screen display of the state of performance-like counters</summary>
    [DataContract, ProtoContract]
    public enum PerformanceMetricsVerbosity
    {
        /// <summary>No metrics displayed</summary>
        [PropertyName("Off", "", 0)]
        [EnumMember, ProtoEnum] Off,
        /// <summary>Minimal metrics displayed</summary>
        [PropertyName("Minimal", "", 1)]
        [EnumMember, ProtoEnum] Minimal,
        /// <summary>Usual details displayed</summary>
        [PropertyName("Normal", "", 2)]
        [EnumMember, ProtoEnum] Normal,
        /// <summary>Detailed metrics displayed</summary>
        [PropertyName("Detailed", "", 3)]
        [EnumMember, ProtoEnum] Detailed
    }
}
