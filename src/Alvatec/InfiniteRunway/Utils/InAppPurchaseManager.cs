using System;
using System.Collections.Generic;
using Alvatec.InfiniteRunway.Cloud;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Alvatec.InfiniteRunway.Utils
{
    /// <summary>
    /// Performs processing for IAP's 
    /// </summary>
    public class InAppPurchaseManager
    {
        protected List<Product> availableItems;

        /// <summary>
        /// Sets the available items.
        /// </summary>
        /// <value>
        /// The available items.
        /// </value>
        protected List<Product> AvailableItems
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {}
        }

        bool isSystemReady;
        bool canMakePayments;

        /// <summary>
        /// Sets a value indicating whether [is system ready].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is system ready]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSystemReady
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {}
        }

        /// <summary>
        /// Sets a value indicating whether this instance can make payments.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can make payments; otherwise, <c>false</c>.
        /// </value>
        public bool CanMakePayments
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {}
        }
        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check even
        /// when nothing is subscribed.
        /// </summary>
        public event EventHandler ProductsSychronizationComplete = delegate { };
        public event EventHandler ProductsSychronizationFailed = delegate { };
        public event EventHandler<TransactionCompleteEventArgs> ProductsPurchaseComplete = delegate { };
        public event EventHandler<RestoreTransactionEventArgs> ProductRestoreComplete = delegate { };
        public event EventHandler<TransactionFailedEventArgs> TransactionFailed = delegate { };
        public event EventHandler RestoreTransactionsCompleted = delegate { };
        public event EventHandler RestoreTransactionsFailed = delegate { };

        /// <summary>
        /// Initializes a new instance of the <see cref="InAppPurchaseManager"/> class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public InAppPurchaseManager()
        {}

        /// <summary>
        /// Protected so subclasses can raise the matching event from the platform's callbacks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnRestoreTransactionsCompleted(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnRestoreTransactionsFailed(object sender, EventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnTransactionFailed(TransactionFailedEventArgs e)
        {
            TransactionFailed(this, e);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnProductRestoreComplete(RestoreTransactionEventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnProductsPurchaseComplete(TransactionCompleteEventArgs e)
        {
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnProductsSychronizationComplete()
        {
        }
        /// <summary>
        /// Checks for network connectivity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void CheckForNetworkConnection()
        { }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void OnProductsSychronizationFailed()
        { }
        /// <summary>
        /// Purchases the product.
        /// </summary>
        /// <param name="ID">The ID.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void PurchaseProduct(Guid ID)
        {
        }
        /// <summary>
        /// Restores the transactions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual async void RestoreTransactions()
        {
        }
    }
}
