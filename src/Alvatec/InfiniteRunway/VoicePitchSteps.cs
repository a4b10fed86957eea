/*
 * Values follow declaration order (Normal 0, Low 1, High 2, VeryHigh 3), while the third
 * PropertyName argument runs 0 to 3 from Low to VeryHigh.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;
    using ProtoBuf;
    using Alvatec.InfiniteRunway.UI;

    [DataContract]
    [ProtoContract]
    public enum VoicePitchSteps {
        [PropertyName("Normal", "", 1)]
        [EnumMember]
        [ProtoEnum]
        Normal,
        [PropertyName("Low", "", 0)]
        [EnumMember]
        [ProtoEnum]
        Low,
        [PropertyName("High", "", 2)]
        [EnumMember]
        [ProtoEnum]
        High,
        [PropertyName("Very High", "", 3)]
        [EnumMember]
        [ProtoEnum]
        VeryHigh
    }
}
