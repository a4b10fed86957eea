/*
 * Lists four disciplinary action levels, serializable with protobuf-net and data contracts.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [DataContract]
    public enum DisciplinaryActionType
    {
        /// <summary>
        /// Numbering runs opposite to the names: Level3 is 0 and Level0 is 3.
        /// </summary>
        [ProtoEnum]
        [EnumMember]
        Level3 = 0,

        [ProtoEnum]
        [EnumMember]
        Level2 = 1,

        [ProtoEnum]
        [EnumMember]
        Level1 = 2,

        [ProtoEnum]
        [EnumMember]
        Level0 = 3
    }
}
