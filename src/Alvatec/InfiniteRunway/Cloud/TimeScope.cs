/*
 * Time windows, serialized by name. None is 0 and the default.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public enum TimeScope
    {
        [EnumMember]
        None,
        [EnumMember]
        Global,
        [EnumMember]
        Days7,
        [EnumMember]
        Days30,
        /// <summary>
        /// Hours24 is declared last with value 4, so numeric order does not follow window length.
        /// </summary>
        [EnumMember]
        Hours24
    }
}
