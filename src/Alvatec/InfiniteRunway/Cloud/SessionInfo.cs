/*
 * Describes one session as listed to clients: its identity, server location and endpoint, protocol
 * details and SessionConfiguration, all mapped from camel-case JSON. Three computed properties
 * turn these values into display text. Load converts the user count to a percentage, LoadString
 * grades that percentage, and MinStandingString labels the configuration's minimum standing. None
 * of the computed properties carries a DataMember, so they never reach the wire.
 */
using System;
using System.Runtime.Serialization;

using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class SessionInfo
    {
        [DataMember(Name = "id")]
        public string Id { get; set;  }
        [DataMember(Name = "serverRegion")]
        public string ServerRegion { get; set; }
        [DataMember(Name = "server")]
        public string Server { get; set; }
        [DataMember(Name = "userCount")]
        public int UserCount { get; set; }
        [DataMember(Name = "maxUsers")]
        public int MaxUsers { get; set; }
        /// <summary>
        /// The float cast avoids integer division and Math.Ceiling rounds up, so 31 of 40 users
        /// gives 77.5 and then 78. More users than MaxUsers yields a value above 100.
        /// </summary>
        public int Load { get { return (int)Math.Ceiling(((float)UserCount / MaxUsers) * 100); } }
        /// <summary>
        /// Bands are tested from the top down, so 78 returns "C", anything above 100 returns "F",
        /// and anything below 60 returns "A".
        /// </summary>
        public string LoadString
        {
            get
            {
                var load = Load;
                if (load > 100) return "F";
                if (load >= 90 && load <= 100) return "E";
                if (load >= 80 && load < 90) return "D";
                if (load >= 70 && load < 80) return "C";
                if (load >= 60 && load < 70) return "B";
                return "A";
            }
        }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "type")]
        public SessionType Type { get; set; }
        [DataMember(Name = "protocol")]
        public SessionProtocol Protocol { get; set; }
        [DataMember(Name = "compression")]
        public bool Compression { get; set; }
        [DataMember(Name = "version")]
        public string Version { get; set; }
        [DataMember(Name = "configuration")]
        public SessionConfiguration SessionConfiguration { get; set; }
        [DataMember(Name = "serverHost")]
        public string ServerHost { get; set; }
        [DataMember(Name = "serverPort")]
        public int ServerPort { get; set; }

        /// <summary>
        /// Requires SessionConfiguration to be set, since it is dereferenced at once. Bands share
        /// their endpoints and the first match wins, so exactly 30 reads "Open to all." rather than
        /// "Novice or greater.". The value -1 has its own label, and any value that fits no band,
        /// such as one above 105, returns "A".
        /// </summary>
        public string MinStandingString { get
            {
                var standing = SessionConfiguration.MinStanding;
                if (standing == -1) return "No minimum.";
                if (standing >= 0 && standing <= 30) return "Open to all.";
                if (standing >= 30 && standing <= 50) return "Novice or greater.";
                if (standing >= 50 && standing <= 70) return "Average or greater.";
                if (standing >= 70 && standing <= 85) return "Pilot or greater.";
                if (standing >= 85 && standing <= 90) return "Proficient or greater.";
                if (standing >= 90 && standing <= 95) return "Skilled or greater.";
                if (standing >= 95 && standing <= 100) return "Expert or greater.";
                if (standing >= 101 && standing <= 105) return "Master or greater.";
                return "A";
            } }
    }
}
