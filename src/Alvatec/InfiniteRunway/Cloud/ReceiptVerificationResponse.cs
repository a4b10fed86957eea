using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud {
    /// <summary>
    /// Request validation information
    /// </summary>
    [DataContract]
    public class ReceiptVerificationResponse {
        /// <summary>
        /// Did verification go well?
        /// </summary>
        [DataMember]
        public PurchaseRegistrationResponseCode ResponseCode { get; set; }

        /// <summary>
        /// The original receipt as returned by google play
        /// </summary>
        [DataMember]
        public string TransactionInfo { get; set; }

        /// <summary>
        /// The validation result
        /// </summary>
        [DataMember]
        public VerifiedPurchase[] Purchases { get; set; }
    }
}
