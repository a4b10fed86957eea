/*
 * Data contract for one subscription record, with camelCase wire names for its transaction id,
 * expiry, status, platform and product id; every property has a private getter, so code outside
 * the class can only assign them.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class Subscription
    {
        [DataMember(Name = "transactionId")]
        public string TransactionId { private get; set; }
        [DataMember(Name = "expirationTime")]
        public DateTime ExpirationTime { private get; set; }
        [DataMember(Name = "status")]
        public PurchaseStatus Status { private get; set; }
        [DataMember(Name = "platform")]
        public SubscriptionPurchasePlatform Platform { private get; set; }
        [DataMember(Name = "productId")]
        public string ProductId { private get; set; }
        public Subscription()
        {
        }
    }
}
