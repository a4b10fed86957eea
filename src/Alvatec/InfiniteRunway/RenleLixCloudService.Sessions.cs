using System;
using System.Collections.Generic;
using System.Threading.Tasks;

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

        /// <summary>
        /// The boards' queries of the live service: its sessions, a session's facilities and the
        /// arrivals; the cloud API has none of them, so they answer nothing.
        /// </summary>
        public Task<UI.ActiveSessions> GetSessions(string region, string airport, string user, int page)
        {
            return Task.FromResult<UI.ActiveSessions>(null);
        }

        public Task<List<ActiveATCFacility>> GetSessionFacilities(string sessionId)
        {
            return Task.FromResult<List<ActiveATCFacility>>(null);
        }

        public Task<Cloud.WorldFlightArrival[]> GetWorldFlightArrivals()
        {
            return Task.FromResult<Cloud.WorldFlightArrival[]>(null);
        }
    }
}
