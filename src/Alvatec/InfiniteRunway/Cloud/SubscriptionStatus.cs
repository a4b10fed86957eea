/*
 * Subscription state for one product, serializable both as a data contract and as protobuf. The
 * ProtoMember numbers are the protobuf field tags, so changing them breaks reading of previously
 * encoded data.
 */
using System;
using System.Runtime.Serialization;

using ProtoBuf;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    [ProtoContract]
    public class SubscriptionStatus
    {
        [DataMember]
        [ProtoMember(1)]
        public string ProductID { get; set; }
        [DataMember]
        [ProtoMember(2)]
        public bool IsValid { get; set; }
        [DataMember]
        [ProtoMember(3)]
        public DateTime ExpirationDate { get; set; }
        [DataMember]
        [ProtoMember(4)]
        public string State { get; set; }

    }
}
