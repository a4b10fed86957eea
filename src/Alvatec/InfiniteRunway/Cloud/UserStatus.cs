/*
 * Account status backed by short, marked for data-contract and protobuf-net serialization; Unknown
 * is 0, the default value.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>The status of a user account</summary>
    [DataContract]
    public enum UserStatus : short
    {
        [EnumMember, ProtoEnum]
        Unknown = 0,
        [EnumMember, ProtoEnum]
        OK = 1,
        [EnumMember, ProtoEnum]
        Suspended = 2,
        [EnumMember, ProtoEnum]
        Closed = 3,
    }
}
