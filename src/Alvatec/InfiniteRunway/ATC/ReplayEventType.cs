/*
 * Replay event kinds (a bookmark, application deactivation and application activation),
 * serializable with protobuf-net and data contracts, with explicit values from 0.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [DataContract]
    public enum ReplayEventType
    {
        [ProtoEnum]
        [EnumMember]
        Bookmark = 0,

        [ProtoEnum]
        [EnumMember]
        ApplicationDeactivated = 1,

        [ProtoEnum]
        [EnumMember]
        ApplicationActivated = 2,
    }
}
