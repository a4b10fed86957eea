using System.Runtime.Serialization;
namespace Alvatec.InfiniteRunway.Cloud {
    [DataContract]
    public class CheckSubscriptionExRequest {
        /// <summary>
        /// Purchases are sent together so the service can check subscriptions in a single call.
        /// </summary>
        [DataMember]
        public PurchaseInfo[] Purchases { get; set; }

        /// <summary>
        /// If this is true we want to create an account in order to process the check request
        /// </summary>
        [DataMember]
        public bool CreateAccountIfNotFound { get; set; }
    }
}
