/*
 * One purchased item, identified by its transaction id and product id.
 */
using System;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway
{
    [DataContract]
    public class Purchase
    {
        [DataMember(Name = "transactionId")]
        public string TransactionId { get; set; }

        [DataMember(Name = "productId")]
        public string ProductId { get; set; }

        /// <summary>
        /// This property is excluded from serialization, so it keeps its default value after
        /// deserializing.
        /// </summary>
        [IgnoreDataMember]
        public DateTime PurchaseTime { get; set; }
    }
}
