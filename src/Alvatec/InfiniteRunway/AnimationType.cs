/*
 * Lists the animated control surfaces and parts, serializable both by DataContract, which writes
 * the member name, and by protobuf-net, which writes the numeric value. Values run from 0 to 14 in
 * declaration order.
 */
namespace Alvatec.InfiniteRunway {
    using ProtoBuf;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoContract]
    public enum AnimationType {
        [EnumMember]
        [ProtoEnum]
        LeftAileron,
        [EnumMember]
        [ProtoEnum]
        RightAileron,
        [EnumMember]
        [ProtoEnum]
        Elevator,
        [EnumMember]
        [ProtoEnum]
        Rudder,
        [EnumMember]
        [ProtoEnum]
        Spoilers,
        [EnumMember]
        [ProtoEnum]
        LandingGear,
        [EnumMember]
        [ProtoEnum]
        Reverse,
        [EnumMember]
        [ProtoEnum]
        LeftFlap,
        [EnumMember]
        [ProtoEnum]
        RightFlap,
        /// <summary>
        /// Throttle1 through Throttle4 take the consecutive values 9 to 12, so engine n maps to
        /// Throttle1 + (n - 1). Inserting a member above them would shift the values protobuf-net
        /// has already stored.
        /// </summary>
        [EnumMember]
        [ProtoEnum]
        Throttle1,
        [EnumMember]
        [ProtoEnum]
        Throttle2,
        [EnumMember]
        [ProtoEnum]
        Throttle3,
        [EnumMember]
        [ProtoEnum]
        Throttle4,
        [EnumMember]
        [ProtoEnum]
        WingFlexRight,
        [EnumMember]
        [ProtoEnum]
        WingFlexLeft
    }
}
