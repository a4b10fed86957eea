using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    /// <summary>
    /// Represents the current user's status in the system
    /// </summary>
    [DataContract]
    public enum UserStatus
    {
        /// <summary>
        /// No errors have occurred, the user is available and all verification requirements have been satisfied
        /// </summary>
        [EnumMember]
        OK,

        /// <summary>
        /// The account is currently in the merge process, the email has been verified
        /// </summary>
        [EnumMember]
        PendingMerge,

        /// <summary>
        /// The account is currently requiring email verification before access should be granted to services
        /// </summary>
        [EnumMember]
        PendingEmailVerification,

        /// <summary>
        /// The account has been deactivated
        /// </summary>
        [EnumMember]
        Deactivated,

        /// <summary>
        /// The account's status could not be determined
        /// </summary>
        [EnumMember]
        Unknown
    }
}
