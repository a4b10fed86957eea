using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway.Cloud;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway.Utils
{
    /// <summary>
    /// The desktop has no store: its products are listed, but nothing is bought or restored, so the
    /// player stays unpaid. Only code that fills purchasedSubscriptions itself (a test) has purchases.
    /// </summary>
    public class PlayStoreManager : InAppPurchaseManager
    {
        public List<Purchase> purchasedSubscriptions = new List<Purchase>();

        /// <summary>
        /// The products the store holds, at their prices: the pro subscriptions.
        /// </summary>
        public GameItem[] Products { get; } =
        {
            new GameItem { ProductID = Subscriptions.OneMonthProSubID, Name = "RenleLix Pro (1 month)", Price = "$9.99", IsSubscription = true },
            new GameItem { ProductID = new Guid(Subscriptions.SixMonthsProSub.Substring(4)), Name = "RenleLix Pro (6 months)", Price = "$49.99", IsSubscription = true },
            new GameItem { ProductID = new Guid(Subscriptions.YearProSub.Substring(4)), Name = "RenleLix Pro (1 year)", Price = "$89.99", IsSubscription = true },
        };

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
            OnTransactionFailed(new TransactionFailedEventArgs(ID, "Not paid: this computer has no store to pay in."));
        }
    }
}
