using ProtoBuf;
using System.Runtime.Serialization;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// Level3 is 0 and Level0 is 3, so the numbers run opposite to the level names.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public enum DisciplinaryActionType
    {
        [DataMember]
        [ProtoEnum]
        Level3,
        [DataMember]
        [ProtoEnum]
        Level2,
        [DataMember]
        [ProtoEnum]
        Level1,
        [DataMember]
        [ProtoEnum]
        Level0
    }
}
