using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>Type of ranking to compute, or display types for migration</summary>
    [DataContract]
    public enum RankingType
    {
        /// <summary>Skills</summary>
        [EnumMember]
        Skills = 0,
        /// <summary>Flight time</summary>
        [EnumMember]
        FlightTime = 1,
        /// <summary>Landings</summary>
        [EnumMember]
        Landing = 2,
        /// <summary>Flight score</summary>
        [EnumMember]
        FlightScore = 3,
    }
}
