/*
 * Kinds of replay event, a bookmark or the application being deactivated or activated, marked for
 * both data contract and protobuf-net serialization.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC {
    [DataContract]
    [ProtoContract]
    public enum ReplayEventType {
        [EnumMember]
        [ProtoEnum]
        Bookmark,

        [EnumMember]
        [ProtoEnum]
        ApplicationDeactivated,

        [EnumMember]
        [ProtoEnum]
        ApplicationActivated
    }
}
