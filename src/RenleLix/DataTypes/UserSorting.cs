using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    /// <summary>
    /// Represents a potential attribute to sort users by
    /// </summary>
    [DataContract]
    public enum UserSorting
    {
        /// <summary>
        /// Represents sorting by user registration date
        /// </summary>
        [EnumMember]
        RegistrationDate,

        /// <summary>
        /// Represents sorting by user client activity
        /// </summary>
        [EnumMember]
        Activity,

        /// <summary>
        /// Represents sorting by user transaction count
        /// </summary>
        [EnumMember]
        Transactions
    }
}
