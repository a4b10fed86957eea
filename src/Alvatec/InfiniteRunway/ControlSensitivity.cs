/*
 * Values follow declaration order (Normal 0, Low 1, High 2), while the third PropertyName argument
 * runs 0, 1, 2 from Low to High. protobuf-net stores the value.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;
    using ProtoBuf;
    using Alvatec.InfiniteRunway.UI;

    [DataContract]
    [ProtoContract]
    public enum ControlSensitivity {
        [PropertyName("Normal", "", 1)]
        [EnumMember]
        [ProtoEnum]
        Normal,

        [EnumMember]
        [ProtoEnum]
        [PropertyName("Low", "", 0)]
        Low,

        [EnumMember]
        [ProtoEnum]
        [PropertyName("High", "", 2)]
        High
    }
}
