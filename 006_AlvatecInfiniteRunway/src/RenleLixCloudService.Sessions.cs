using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The live servers and their sessions as the live status page lists them.
    /// </summary>
    public partial class RenleLixCloudService
    {
        public string Token { get; set; }

        public List<Cloud.SessionInfo> SessionList { get; } = new List<Cloud.SessionInfo>();

        public List<Cloud.Server> Servers { get; } = new List<Cloud.Server>();

        public event EventHandler SessionListUpdated;

        public void GetSessionsAsync(Cloud.TimeScope scope, Cloud.RankingType type)
        {
            SessionListUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void GetServersAsync()
        {
        }
    }
}
