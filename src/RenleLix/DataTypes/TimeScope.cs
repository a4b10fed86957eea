using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    /// <summary>
    /// Represents a time period to filter queries against
    /// </summary>
    [DataContract]
    public enum TimeScope
    {
        /// <summary>
        /// No time scope applied to the query
        /// </summary>
        [EnumMember]
        None,

        /// <summary>
        /// Records are returned for the entire period of record
        /// </summary>
        [EnumMember]
        Global,

        /// <summary>
        /// Records are limited to the last 7 days
        /// </summary>
        [EnumMember]
        Days7,

        /// <summary>
        /// Records are limited to the last 30 days
        /// </summary>
        [EnumMember]
        Days30,

        /// <summary>
        /// Records are limited to the last 24 hours
        /// </summary>
        [EnumMember]
        Hours24,
    }
}
