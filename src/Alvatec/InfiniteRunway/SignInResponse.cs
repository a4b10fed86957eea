namespace Alvatec.InfiniteRunway
{
    /// <summary>Response to token request</summary>
    public enum SignInResponse
    {
        /// <summary>
        /// OK is 0, so a response that was never assigned reads as success.
        /// </summary>
        OK,
        UserNotFound,
        Error
    }
}
