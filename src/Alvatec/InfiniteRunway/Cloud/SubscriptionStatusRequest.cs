/*
 * Request body that asks for the subscription status of one user, identified by Guid.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class SubscriptionStatusRequest
    {
        [DataMember]
        public Guid UserID { get; set; }
    }
}
