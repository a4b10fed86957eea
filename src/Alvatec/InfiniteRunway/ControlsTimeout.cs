/*
 * Explicit values equal the count in each name (FiveSeconds = 5), and Never sits far above at
 * 5000. The third PropertyName argument ranks them 0 to 3, from TwoSecond to Never.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;
    using ProtoBuf;
    using Alvatec.InfiniteRunway.UI;

    [DataContract]
    public enum ControlsTimeout {
        [PropertyName("5 Seconds", "", 1)]
        [EnumMember]
        [ProtoEnum]
        FiveSeconds = 5,
        [EnumMember]
        [ProtoEnum]
        [PropertyName("10 Seconds", "", 2)]
        TenSeconds = 10,
        [EnumMember]
        [ProtoEnum]
        [PropertyName("Never", "", 3)]
        Never = 5000,
        [EnumMember]
        [ProtoEnum]
        [PropertyName("2 Seconds", "", 0)]
        TwoSecond = 2
    }
}
