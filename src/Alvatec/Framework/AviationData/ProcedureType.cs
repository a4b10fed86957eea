/*
 * Lists procedure kinds for both protobuf-net, which stores the number, and DataContract
 * serializers, which store the member name. Unknown is last, so an unset field reads as SID, not
 * Unknown.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.Framework.AviationData
{
    [ProtoContract]
    [DataContract]
    public enum ProcedureType
    {
        [ProtoEnum]
        [EnumMember]
        SID,
        [ProtoEnum]
        [EnumMember]
        STAR,
        [ProtoEnum]
        [EnumMember]
        Approach,
        [ProtoEnum]
        [EnumMember]
        Track,
        [ProtoEnum]
        [EnumMember]
        Unknown
    }
}
