/*
 * Section vector kinds Lift, Drag and Speed at 0 to 2, written by name or by value depending on
 * the serializer.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;
    using ProtoBuf;

    [DataContract]
    [ProtoContract]
    public enum SectionVectors {
        [EnumMember]
        [ProtoEnum]
        Lift,
        [EnumMember]
        [ProtoEnum]
        Drag,
        [EnumMember]
        [ProtoEnum]
        Speed
    }
}
