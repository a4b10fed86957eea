using System.Runtime.Serialization;
using ProtoBuf;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the amount of time to wait before hiding the on-screen control interface during motion control</summary>
    [DataContract]
    public enum ControlsTimeout
    {
        /// <summary>2 seconds</summary>
        [PropertyName("2 Seconds", "", 0)]
        [EnumMember, ProtoEnum] TwoSecond = 2,
        
        /// <summary>5 seconds</summary>
        [PropertyName("5 Seconds", "", 1)]
        [EnumMember, ProtoEnum] FiveSeconds = 5,

        /// <summary>10 seconds</summary>
        [PropertyName("10 Seconds", "", 2)]
        [EnumMember, ProtoEnum] TenSeconds = 10,

        /// <summary>Indefinite</summary>
        [PropertyName("Never", "", 3)]
        [EnumMember, ProtoEnum] Never = 5 * 1000,
    }
}
