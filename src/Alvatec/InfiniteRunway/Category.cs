/*
 * Letter categories A through F for data-contract serialization, with None first so an unset value
 * equals zero.
 */
using System.Runtime.Serialization;


namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public enum Category
    {
        [EnumMember]
        None,
        [EnumMember]
        A,
        [EnumMember]
        B,
        [EnumMember]
        C,
        [EnumMember]
        D,
        [EnumMember]
        E,
        [EnumMember]
        F
    }
}
