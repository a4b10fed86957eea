/*
 * Outcome codes for account, purchase, session and connection results, serialized by member name
 * through DataContract and EnumMember, so renaming a member changes its serialized text.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public enum ResponseMessage
    {
        /// <summary>
        /// OK is 0, so an uninitialized ResponseMessage reads as OK. Unassigned, with value 25,
        /// appears only where it is set explicitly.
        /// </summary>
        [EnumMember]
        OK,
        [EnumMember]
        UnknownError,
        [EnumMember]
        UsernameTaken,
        [EnumMember]
        ErrorRegisteringEmail,
        [EnumMember]
        EmailSent,
        [EnumMember]
        NoAction,
        [EnumMember]
        ErrorInvalidName,
        [EnumMember]
        InactiveAccount,
        [EnumMember]
        UnsufficientFunds,
        [EnumMember]
        ItemNotFound,
        [EnumMember]
        AlreadyPurchased,
        [EnumMember]
        AppStoreError,
        [EnumMember]
        ServerUnavailable,
        [EnumMember]
        EmailAlreadyInUse,
        [EnumMember]
        IncorrectPassword,
        [EnumMember]
        UnknownUser,
        [EnumMember]
        IncompatibleVersion,
        [EnumMember]
        NoValidSubscriptions,
        [EnumMember]
        AuthenticationTokenExpired,
        [EnumMember]
        AuthenticationError,
        [EnumMember]
        ConnectionError,
        [EnumMember]
        ServerInMaintenance,
        [EnumMember]
        UserAccountClosedOrSuspended,
        [EnumMember]
        NoUserLoggedIn,
        [EnumMember]
        UserNotFound,
        /// <summary>
        /// Unassigned is 25 and Error is 26. Adding members after Error leaves every existing
        /// numeric value unchanged, while inserting one earlier shifts all later values.
        /// </summary>
        [EnumMember]
        Unassigned,
        [EnumMember]
        Error,
    }
}
