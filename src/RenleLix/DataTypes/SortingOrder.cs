using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    /// <summary>
    /// Represents a specified sorting order
    /// </summary>
    [DataContract]
    public enum SortingOrder
    {
        /// <summary>
        /// Represents an ordering from first to last
        /// </summary>
        [EnumMember]
        Ascending = 0,

        /// <summary>
        /// Represents an ordering from last to first
        /// </summary>
        [EnumMember]
        Descending
    }
}
