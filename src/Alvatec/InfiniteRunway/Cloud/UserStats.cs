/*
 * Extends UserInfo with a user's online flights, violations, XP, landings, flight time, optional
 * grade and a hash from the server, plus a local fetch timestamp that decides when this cached
 * copy is stale.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// This class is used to track a user's current stats.
    /// </summary>
    [DataContract]
    public class UserStats : UserInfo
    {
        [DataMember(Name = "onlineFlights")]
        public int OnlineFlights { get; set; }

        [DataMember(Name = "violations")]
        public int Violations { get; set; }

        [DataMember(Name = "xp")]
        public double XP { get; set; }

        [DataMember(Name = "landingCount")]
        public int LandingCount { get; set; }

        [DataMember(Name = "flightTime")]
        public double FlightTime { get; set; }

        [DataMember(Name = "grade")]
        public int? Grade { get; set; }

        [DataMember(Name = "hash")]
        public string Hash { get; set; }

        [IgnoreDataMember]
        public DateTime LastFetched { get; set; }

        [IgnoreDataMember]
        public bool CacheExpired
        {
            get
            {
                // Expired once LastFetched is more than 30 minutes before the current UTC time; an
                // unset LastFetched counts as expired.
                return LastFetched < DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(30));
            }
        }
    }
}
