using System.Runtime.Serialization;
namespace Alvatec.InfiniteRunway.Cloud {
    [DataContract]
    public class VerifiedPurchase {
        /// <summary>
        /// The product ID keys the result, so each purchase is matched to its product.
        /// </summary>
        [DataMember]
        public string ProductID {get; set;}

        /// <summary>
        /// Did Google Play agree that the product was valid and properly purchased
        /// </summary>
        [DataMember]
        public bool Purchased { get; set; }
    }
}
