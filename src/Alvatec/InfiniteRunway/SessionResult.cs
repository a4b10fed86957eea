using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Determines which 3rd party provider the user account is linked to
    /// </summary>
    [DataContract, ProtoContract]
    public enum LegacyAuthProvider
    {
        /// <summary>
        /// No explicit values are given, so protobuf-net writes each member's declared position (0
        /// to 6). Reordering or inserting members changes what stored or sent data means, so new
        /// members belong at the end.
        /// </summary>
        [EnumMember, ProtoEnum]
        MicrosoftAccount,

        [EnumMember, ProtoEnum]
        Google,

        [EnumMember, ProtoEnum]
        Twitter,

        [EnumMember, ProtoEnum]
        Facebook,

        [EnumMember, ProtoEnum]
        WindowsAzureActiveDirectory,

        [EnumMember, ProtoEnum]
        RenleLix,

        /// <summary>
        /// None is 6, not 0, so an unset or default value reads as MicrosoftAccount rather than
        /// None.
        /// </summary>
        [EnumMember, ProtoEnum]
        None
    }

    /// <summary>
    /// The current state of the session for the client
    /// </summary>
    public enum SessionState
    {
        /// <summary>
        /// The user is either not logged in or has never logged in
        /// </summary>
        NotLoggedIn,

        /// <summary>
        /// The session is currently trying to authenticate with the cloud
        /// </summary>
        Authenticating,

        /// <summary>
        /// The user is logged in, but not authenticated with the session
        /// </summary>
        LoggedInNotAuthenticated,

        /// <summary>
        /// The user has successfully logged in and is fully authenticated
        /// </summary>
        LoggedInAuthenticated
    }

    /// <summary>
    /// The response of attempting to log the user in
    /// </summary>
    public enum SignInResponse
    {
        /// <summary>
        /// Everything checked out
        /// </summary>
        OK,

        /// <summary>
        /// The user account could not be validated
        /// </summary>
        UserNotFound,

        /// <summary>
        /// Something went wrong
        /// </summary>
        Error
    }
    
}
