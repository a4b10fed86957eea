namespace Alvatec.InfiniteRunway
{
    public enum SystemStatus
    {
        /// <summary>
        /// Unknown is 0, so a status that was never set reads as Unknown.
        /// </summary>
        Unknown,
        OK, 
        /// <summary>A connection is active but pending to a service that is needed to move forward.</summary>
        Connecting,
        Warning,
        Error
    }
}
