/*
 * Request body listing the user IDs to fetch, serialized under "userIds".
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class UserStatsRequest
    {
        [DataMember(Name = "userIds")]
        public Guid[] UserIDs { get; set; }
    }
}
