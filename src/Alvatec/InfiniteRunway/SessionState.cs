using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>Status of the current user accessed from the ALVATEC</summary>
    public enum SessionState
    {
        /// <summary>User is not logged into a valid ALVATEC account</summary>
        NotLoggedIn,
        /// <summary>Session authentication is in progress</summary>
        Authenticating,
        /// <summary>User is logged into a valid ALVATEC account but subscription status has not been validated</summary>
        LoggedInNotAuthenticated,
        /// <summary>User is logged in and validated</summary>
        LoggedInAuthenticated
    }
}
