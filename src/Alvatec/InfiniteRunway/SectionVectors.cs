/*
 * Marked for data-contract and protobuf-net serialization; implicit values are Lift 0, Drag 1,
 * Speed 2.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Types of vectors</summary>
    [DataContract, ProtoContract]
    public enum SectionVectors
    {
        [EnumMember, ProtoEnum]
        Lift,

        [EnumMember, ProtoEnum]
        Drag,

        [EnumMember, ProtoEnum]
        Speed
    }
}
