/*
 * Voice pitch options, serialized both through DataContract and through protobuf-net. Each member
 * is tagged with a PropertyName key and a number. protobuf-net stores the numeric enum value, so
 * reordering members changes what saved data means.
 */
using System.Runtime.Serialization;
using Alvatec.Framework.Utils;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    [ProtoContract]
    public enum VoicePitchSteps
    {
        /// <summary>
        /// The PropertyName numbers run Low 0, Normal 1, High 2, VeryHigh 3. The enum values follow
        /// declaration order instead: Normal 0, Low 1, High 2, VeryHigh 3.
        /// </summary>
        [PropertyName("Settings.Option.Normal", "", 1)]
        [EnumMember]
        [ProtoEnum]
        Normal,
        [PropertyName("Settings.Option.Low", "", 0)]
        [EnumMember]
        [ProtoEnum]
        Low,
        [PropertyName("Settings.Option.High", "", 2)]
        [EnumMember]
        [ProtoEnum]
        High,
        [PropertyName("Settings.Option.VeryHigh", "", 3)]
        [EnumMember]
        [ProtoEnum]
        VeryHigh,
    }
}
