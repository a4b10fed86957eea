/*
 * Ranking categories, serialized by member name. Skills is 0 and the default.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public enum RankingType
    {
        [EnumMember]
        Skills,
        [EnumMember]
        FlightTime,
        [EnumMember]
        Landing,
    }
}
