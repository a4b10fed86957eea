/*
 * Groups a product id string with its signature string in one parameter object.
 */
namespace Alvatec.InfiniteRunway.Cloud
{
    public class GoogleVerifyIABPurchaseReceiptParams
    {
        public string productId { get; set; }

        public string signature { get; set; }
    }
}
