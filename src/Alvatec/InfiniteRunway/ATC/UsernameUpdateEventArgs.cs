using System;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Event that is fired off when we receive new user names from the server
    /// </summary>
    public class UsernameUpdateEventArgs : EventArgs
    {
        public UsernameUpdate UsernameUpdate { get; set; }
    }
}
