using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Values are stored and sent as their numbers, so renumbering breaks saved data; Level3 is
    /// zero, the default.
    /// </summary>
    [ProtoContract]
    [DataContract]
    public enum DisciplinaryActionType
    {
        [ProtoEnum]
        [DataMember]
        Level3 = 0,

        [ProtoEnum]
        [DataMember]
        Level2 = 1,

        [ProtoEnum]
        [DataMember]
        Level1 = 2,

        [ProtoEnum]
        [DataMember]
        Level0 = 3
    }
}
