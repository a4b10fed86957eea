/*
 * Section names for data-contract and protobuf-net serialization; implicit values make LeftAileron
 * 0 and the last member, None, 13, so an unset value reads LeftAileron.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Section names</summary>
    [DataContract, ProtoContract]
	public enum eSections
	{
        [EnumMember, ProtoEnum]
		LeftAileron,

        [EnumMember, ProtoEnum]
		RightAileron,

        [EnumMember, ProtoEnum]
		Elevator,

        [EnumMember, ProtoEnum]
		Rudder,

        /// <summary>
        /// RightFlap is 4 and LeftFlap 5, reversing the left-then-right order of the ailerons.
        /// </summary>
        [EnumMember, ProtoEnum]
		RightFlap,

        [EnumMember, ProtoEnum]
		LeftFlap,

        [EnumMember, ProtoEnum]
		Spoilers,

        [EnumMember, ProtoEnum]
		ElevatorTrim,

        [EnumMember, ProtoEnum]
		RudderTrim,

        [EnumMember, ProtoEnum]
		AileronTrim,

        [EnumMember, ProtoEnum]
		Fuselage,

        [EnumMember, ProtoEnum]
		LeftSpoilers,

        [EnumMember, ProtoEnum]
		RightSpoilers,

        /// <summary>
        /// A part without a control surface.
        /// </summary>
        [EnumMember, ProtoEnum]
		None
	}
}
