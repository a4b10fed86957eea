/*
 * Data contract enum of client platforms whose implicit values run from iOS = 0 to Unknown = 4, so
 * member order sets each number.
 */
using System;
using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    [DataContract]
    public enum PlatformID
    {
        [EnumMember]
        iOS,

        [EnumMember]
        WindowsPhone,

        [EnumMember]
        Android,

        [EnumMember]
        Windows,

        [EnumMember]
        Unknown
    }
}
