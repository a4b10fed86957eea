/*
 * Replay event kinds for data-contract and protobuf serialization, with implicit values Bookmark =
 * 0, ApplicationDeactivated = 1, ApplicationActivated = 2.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract, ProtoContract]
	public enum ReplayEventType
	{
        [EnumMember, ProtoEnum]
        Bookmark,

        [EnumMember, ProtoEnum]
        ApplicationDeactivated,

        [EnumMember, ProtoEnum]
        ApplicationActivated,
	}
}
