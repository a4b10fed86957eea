/*
 * Subscription record with a transaction id, expiry time, purchase status, purchase platform and
 * product id, each serialized under an explicit camelCase name. Status and platform are enums from
 * the shared data transfer models.
 */
using System;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway;
using RenleLix.Cloud.Models.DataTransfer;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class Subscription
    {
        [DataMember(Name = "transactionId")]
        public string TransactionId { get; set; }

        [DataMember(Name = "expirationTime")]
        public DateTime ExpirationTime { get; set; }

        [DataMember(Name = "status")]
        public PurchaseStatus Status { get; set; }

        [DataMember(Name = "platform")]
        public SubscriptionPurchasePlatform Platform { get; set; }

        [DataMember(Name = "productId")]
        public string ProductId { get; set; }
    }
}
