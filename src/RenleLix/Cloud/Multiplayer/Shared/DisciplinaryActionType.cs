/*
 * Disciplinary levels for both data-contract and protobuf serialization. The values run opposite
 * to the names, from Level3 = 0 down to Level0 = 3, so a cast int does not equal the level number.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    public enum DisciplinaryActionType
    {
        [EnumMember]
        [ProtoEnum]
        Level3,
        [EnumMember]
        [ProtoEnum]
        Level2,
        [EnumMember]
        [ProtoEnum]
        Level1,
        [EnumMember]
        [ProtoEnum]
        Level0
    }
}
