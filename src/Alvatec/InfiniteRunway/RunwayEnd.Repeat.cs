/*
 * Runway end choice; High is declared first, so it is 0 and Low is 1.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public enum RunwayEnd {
        [EnumMember]
        [ProtoEnum]
        High,
        [EnumMember]
        [ProtoEnum]
        Low
    }
}
