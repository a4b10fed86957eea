/*
 * Classifies radio frequencies by service, with explicit values from 0 to 10 and attributes for
 * both the protobuf-net and DataContract serializers. Protobuf writes these numbers, so changing
 * one would misread data already encoded.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [ProtoContract]
    [DataContract]
    public enum FrequencyType
    {
        [EnumMember][ProtoEnum]Recorded = 0,
        [EnumMember][ProtoEnum]Unicom = 1,
        [EnumMember][ProtoEnum]ClearanceDelivery = 2,
        [EnumMember][ProtoEnum]Ground = 3,
        [EnumMember][ProtoEnum]Tower = 4,
        [EnumMember][ProtoEnum]Approach = 5,
        [EnumMember][ProtoEnum]Departure = 6,
        [EnumMember][ProtoEnum]Nav = 7,
        [EnumMember][ProtoEnum]Ndb = 8,
        [EnumMember][ProtoEnum]Unknown = 9,
        [EnumMember][ProtoEnum]Unused = 10,
    }
}
