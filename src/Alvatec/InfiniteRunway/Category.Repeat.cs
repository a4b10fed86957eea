/*
 * Letter categories with explicit values, so each letter's place in the alphabet is its value (C =
 * 3), and None is 0.
 */
namespace Alvatec.InfiniteRunway {
    using System.Runtime.Serialization;

    [DataContract]
    public enum Category {
        [EnumMember]
        None = 0,
        [EnumMember]
        A = 1,
        [EnumMember]
        B = 2,
        [EnumMember]
        C = 3,
        [EnumMember]
        D = 4,
        [EnumMember]
        E = 5,
        [EnumMember]
        F = 6
    }
}
