using System.Runtime.Serialization;
using ProtoBuf;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Defines the sensitivity of control-surface movement</summary>
    [DataContract, ProtoContract]
    public enum ControlSensitivity
    {
        /// <summary>Default level of sensitivity</summary>
        [PropertyName("Normal", "", 1)]
        [EnumMember, ProtoEnum]
        Normal,

        /// <summary>Low sensitivity -- large movements on the device result in very small control-surface movement</summary>
        [EnumMember, ProtoEnum]
        [PropertyName("Low", "", 0)]
        Low,

        /// <summary>High sensitivity -- small movements on the device result in huge control-surface movement</summary>
        [EnumMember, ProtoEnum]
        [PropertyName("High", "", 2)]
        High,
    }
}
