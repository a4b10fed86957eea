using System.Runtime.Serialization;

namespace RenleLix.DataTypes
{
    /// <summary>
    /// Represents a generic response from the RenleLix server.
    /// </summary>
    [DataContract]
    public enum ResponseMessage
    {
        /// <summary>
        /// No errors were encountered
        /// </summary>
        [EnumMember]
        OK,

        /// <summary>
        /// An unknown error occurred
        /// </summary>
        [EnumMember]
        UnknownError,

        /// <summary>
        /// The requested username is taken
        /// </summary>
        [EnumMember]
        UsernameTaken,

        /// <summary>
        /// An error encountered while registering the email
        /// </summary>
        [EnumMember]
        ErrorRegisteringEmail,

        /// <summary>
        /// An email has been sent
        /// </summary>
        [EnumMember]
        EmailSent,

        /// <summary>
        /// Members carry no explicit values, so each code's number is its position in the list,
        /// starting with OK as 0. The DataContract serializer writes enum members by name. Anything
        /// that stores or sends the numeric value, or casts an integer to this type, depends on the
        /// order instead. Inserting, removing or reordering members shifts every later code, so add
        /// new members only at the end. The default value of this type is OK, so an unset or
        /// zero-initialised response reads as success.
        /// </summary>
        [EnumMember]
        NoAction,

        /// <summary>
        /// The name is not valid
        /// </summary>
        [EnumMember]
        ErrorInvalidName,

        /// <summary>
        /// The account that is trying to authenticate is inactive 
        /// </summary>
        [EnumMember]
        InactiveAccount,

        /// <summary>
        /// The operation required funds which are not available in the account
        /// </summary>
        [EnumMember]
        UnsufficientFunds,

        /// <summary>
        /// The requested item could not be found
        /// </summary>
        [EnumMember]
        ItemNotFound,

        /// <summary>
        /// The requested item has already been purchased
        /// </summary>
        [EnumMember]
        AlreadyPurchased,

        /// <summary>
        /// An error occurred communicating with the App Store. Pleas exit and try again.
        /// </summary>
        [EnumMember]
        AppStoreError,

        /// <summary>
        /// The server is currently unavailable, please try again later
        /// </summary>
        [EnumMember]
        ServerUnavailable,

        /// <summary>
        /// The requested email is already in use
        /// </summary>
        [EnumMember]
        EmailAlreadyInUse,

        /// <summary>
        /// The account authentication failed with the provided credentials
        /// </summary>
        [EnumMember]
        IncorrectPassword,

        /// <summary>
        /// The server does not recognize the user account.
        /// This is used to hide whether the reason the request has failed is that the account does not exist, or the password is incorrect
        /// </summary>
        [EnumMember]
        UnknownUser,

        /// <summary>
        /// The game version from the client matches is incompatible with the server version. An update is required.
        /// </summary>
        [EnumMember]
        IncompatibleVersion,

        /// <summary>
        /// The account does not have any valid credit card subscriptions.
        /// If this is encountered, the client has made a request for a resource which requires a subscription, but was not able to obtain a valid subscription.
        /// </summary>
        [EnumMember]
        NoValidSubscriptions,

        /// <summary>
        /// The token cached by the client has expired and the user must reauthenticate.
        /// </summary>
        [EnumMember]
        AuthenticationTokenExpired,

        /// <summary>
        /// A generic authentication error. This client should prompt the user to log in.
        /// </summary>
        [EnumMember]
        AuthenticationError,

        /// <summary>
        /// Isn't used by client, used in master server
        /// </summary>
        [EnumMember]
        ConnectionError,

        /// <summary>
        /// Isn't used by client, used in master server
        /// </summary>
        [EnumMember]
        ServerInMaintenance,

        /// <summary>
        /// Isn't used by client, used in master server
        /// </summary>
        [EnumMember]
        UserAccountClosedOrSuspended,

        /// <summary>
        /// Thrown when a user logs in on mobile, but when the server resolves the ID to connect to it can't find it
        /// </summary>
        [EnumMember]
        NoUserLoggedIn,

        /// <summary>
        /// A user id that has been requested does not exist
        /// </summary>
        [EnumMember]
        UserNotFound,
    }
}
