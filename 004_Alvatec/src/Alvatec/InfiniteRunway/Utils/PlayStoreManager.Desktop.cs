using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway.Cloud;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway.Utils
{
    /// <summary>
    /// The desktop has no store: nothing is bought or restored, so the player stays unpaid. Only
    /// code that fills purchasedSubscriptions itself (a test) has purchases.
    /// </summary>
    public class PlayStoreManager : InAppPurchaseManager
    {
        public List<Purchase> purchasedSubscriptions = new List<Purchase>();

        public Task<bool> RestorePurchasedProducts()
        {
            return Task.FromResult(false);
        }

        public PurchaseInfo[] GetAllPurchases(string userID)
        {
            return purchasedSubscriptions.Select(p => new PurchaseInfo { UserID = userID, Receipt = p.TransactionId }).ToArray();
        }

        public override void PurchaseProduct(Guid ID)
        {
            OnTransactionFailed(new TransactionFailedEventArgs());
        }
    }
}
