/*
 * Wraps StoreKit in-app purchasing and reports each outcome through .NET events. Products are
 * identified by Guids sent to the App Store as upper-case strings. RequestProductsData starts a
 * product request, and ReceivedResponse stores the returned products before registering a
 * MySKPaymentObserver on the default payment queue. That observer routes each updated transaction
 * by state to FailedTransaction, CompleteTransaction or RestoreTransaction, then to
 * FinishTransaction. Purchased and restored receipts go to
 * PurchaseManager.VerifyAppStoreTransaction, and its callback raises TransactionComplete or
 * TransactionFailed.
 */
using System;
using System.Linq;
using Foundation;
using StoreKit;
using Alvatec.InfiniteRunway.Utils;
using Alvatec.InfiniteRunway.Models;

namespace Alvatec.InfiniteRunway {
    public class InAppPurchaseManagerWrapper : SKProductsRequestDelegate {
        public static string InAppPurchaseManagerTransactionFailedNotification = "kInAppPurchaseManagerTransactionFailedNotification";
        public static string InAppPurchaseManagerTransactionSucceededNotification = "kInAppPurchaseManagerTransactionSucceededNotification";
        public static string InAppPurchaseManagerProductsFetchedNotification = "kInAppPurchaseManagerProductsFetchedNotification";

        private SKProductsRequest productsRequest;
        /// <summary>
        /// Holding the observer in a field keeps a managed reference to it while it is registered
        /// with the payment queue.
        /// </summary>
        private MySKPaymentObserver theObserver;
        /// <summary>
        /// Starts empty, so PurchaseProduct finds nothing until a product response has arrived.
        /// ReceivedResponse replaces the whole array rather than merging into it.
        /// </summary>
        private SKProduct[] products = { };
        /// <summary>
        /// Set only while a refresh handler is in use. It is cleared when a restore completes or
        /// fails, so the next RefreshReceipt builds and subscribes a new one.
        /// </summary>
        private RefreshReceiptHandler receiptRefresh;
        /// <summary>
        /// Upper-case Guid strings of the most recently requested products; DoRequest turns them
        /// into the request's identifier set.
        /// </summary>
        private NSString[] currentProductsString;

        public event EventHandler<ProductsDataReceivedEventArgs> ProductsDataReceived = delegate { }; // Non-null initial value needed to prevent invalid memory access within the event-handler callback.
        public event EventHandler<TransactionCompleteEventArgs> TransactionComplete = delegate { };
        public event EventHandler<RestoreTransactionEventArgs> TransactionRestored = delegate { };
        public event EventHandler<TransactionFailedEventArgs> TransactionFailed = delegate { };
        public event EventHandler ReceiptRefreshCompleted = delegate { };
        public event EventHandler ReceiptRefreshFailed = delegate { };
        public event EventHandler RestoreTransactionsCompleted = delegate { };
        public event EventHandler RestoreTransactionsFailed = delegate { };

        public InAppPurchaseManagerWrapper() { }

        /// <summary>
        /// The PurchasesPossible check runs once per Guid and returns with TransactionFailed on the
        /// first failure. With an empty array the check never runs, and a request for no
        /// identifiers still starts.
        /// </summary>
        public void RequestProductsData(Guid[] guids) {
            for (var i = 0; i < guids.Length; i++) {
                if (!PurchaseManager.PurchasesPossible) {
                    TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs(new string[] { "Purchases are disabled", "No payment queue access", "A PurchaseManager Error Occurred" })));
                    return;
                }
            }

            this.currentProductsString = new NSString[guids.Length];
            for (var i = 0; i < guids.Length; i++) {
                // Guid.ToString gives lower-case hex digits, so for example a Guid printed as
                // 3f2a… is sent as 3F2A…, the same form PurchaseProduct compares against
                // ProductIdentifier.
                var idString = guids[i].ToString().ToUpper();
                this.currentProductsString[i] = new NSString(idString);
            }

            // Request Products information in app (name, price...)
            this.DoRequest();
        }

        /// <summary>
        /// Replaces any earlier request object. ReceivedResponse rejects a response whose request
        /// is not the one stored here, so only the latest request counts.
        /// </summary>
        private void DoRequest() {
            // Request the product information from the App Store
            this.productsRequest = new SKProductsRequest(NSSet.MakeNSObjectSet<NSString>(this.currentProductsString));

            // Receive responses
            this.productsRequest.Delegate = this;
            // Failures are reported through this handler as well as through the RequestFailed
            // override below. Both raise TransactionFailed with the same three messages and no
            // product ID.
            this.productsRequest.RequestFailed += this.HandleProductsRequestRequestFailed;
            this.productsRequest.Start();                                                               // Start the request to the App Store
        }

        #region Requests Management
        private void HandleProductsRequestRequestFailed(object sender, SKRequestErrorEventArgs e) {
            TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs(e, new string[] { "No products were retrieved", "Error requesting Product data from the App Store", "A PurchaseManager Error Occurred" })));
        }
        public override void RequestFailed(SKRequest request, NSError error) {
            TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs(error, new string[] { "No products were retrieved", "Error requesting Product data from the App Store", "A PurchaseManager Error Occurred" })));
        }

        /// <summary>
        /// The payment observer is registered only here, after a product response arrives. Until
        /// then no transaction updates are routed to this wrapper's handlers.
        /// </summary>
        private void ProcessProducts() {
            this.theObserver = new MySKPaymentObserver(this);
            SKPaymentQueue.DefaultQueue.AddTransactionObserver(this.theObserver);

            ProductsDataReceived(this, new ProductsDataReceivedEventArgs(this.products));
        }
        #endregion

        #region Parse retrieved product
        /// <summary>
        /// Checks run in order. A null response, or a response to a request other than the stored
        /// one, raises TransactionFailed and returns before the observer is registered or
        /// ProductsDataReceived is raised.
        /// </summary>
        public override void ReceivedResponse(SKProductsRequest request, SKProductsResponse response) {
            if (response == null) {
                TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs("Response to product request is NULL")));
                return;
            }

            if (request != productsRequest) {
                this.TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs("Invalid request object passed to in-app purchase callback"))); // Is request the correct object we are expecting?
                return;
            }

            // If Products is null or the conversion throws, the previous product array is kept and
            // processing continues with it.
            if (response.Products != null) {
                try {
                    products = response.Products.ToArray();
                } catch (Exception ex) {
                    GN.Logger.AppError("Error converting product list to array", ex);
                }
            }

            this.ProcessProducts();
        }

        #endregion
        #region Payments
        public bool CanMakePayments => SKPaymentQueue.CanMakePayments;

        /// <summary>
        /// Looks up the product by the same upper-case Guid string used in the request. An unknown
        /// ID only writes to the console and raises no event. A found product is queued, and the
        /// result arrives later through the observer's UpdatedTransactions.
        /// </summary>
        public void PurchaseProduct(Guid id) {
            var idString = id.ToString().ToUpper();

            var product = this.products.FirstOrDefault(p => p.ProductIdentifier == idString);

            if (product == null) {
                Console.WriteLine(@"Couldn't find product to purchase");
                return;
            }

            var payment = SKPayment.PaymentWithProduct(product);
            SKPaymentQueue.DefaultQueue.AddPayment(payment);
        }

        #endregion
        #region Restore
        /// <summary>
        /// Walks the transactions already on the default queue instead of starting a new restore.
        /// It raises TransactionRestored for each one in Restored state, then reports completion. A
        /// null transaction list reports failure instead.
        /// </summary>
        public void RestoreTransactions() {
            if (!PurchaseManager.PurchasesPossible) {
                TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs(new string[] { "Purchases are disabled", "No payment queue access", "A PurchaseManager Error Occurred" })));
                return;
            }

            if (SKPaymentQueue.DefaultQueue.Transactions == null) {
                OnRestoreTransactionsFailed();
                return;
            }

            foreach (var transaction in SKPaymentQueue.DefaultQueue.Transactions) {
                if (transaction.TransactionState == SKPaymentTransactionState.Restored) {
                    // Prefers the original transaction's product identifier when there is one.
                    // Guid.Parse throws FormatException if the identifier is not a Guid string,
                    // and that exception stops the whole loop.
                    var productId = transaction.OriginalTransaction == null ? transaction.Payment.ProductIdentifier : transaction.OriginalTransaction.Payment.ProductIdentifier;

                    if (!string.IsNullOrEmpty(productId))
                        this.TransactionRestored(this, new RestoreTransactionEventArgs(Guid.Parse(productId)));
                    else
                        GN.Logger.AppMessage(@"Restored transaction missing original product identifier for transaction.  Request transaction amnesty.");
                }
            }

            OnRestoreTransactionsCompleted();
        }
        #endregion

        #region Finish, Complete, and Fail Transaction
        /// <summary>
        /// Only Failed, Purchased and Restored transactions are finished; Purchasing and Deferred
        /// ones stay on the queue. A null transaction returns at once, which is what the observer
        /// passes after a failed restore.
        /// </summary>
        public void FinishTransaction(SKPaymentTransaction transaction) {
            if (transaction == null)
                return;

            if (transaction.TransactionState == SKPaymentTransactionState.Failed || transaction.TransactionState == SKPaymentTransactionState.Purchased || transaction.TransactionState == SKPaymentTransactionState.Restored) {
                try {
                    // If finishing throws, the error is turned into TransactionFailed with no
                    // product ID, and the caller's loop carries on.
                    SKPaymentQueue.DefaultQueue.FinishTransaction(transaction);
                } catch (Exception ex) {
                    TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs(ex, new string[] { "Error occurred finishing transaction.  Please make sure product has been provisioned for the user manually", "Error occurred finishing transaction", "A PurchaseManager Error Occurred" })));
                }
            }
        }
        /// <summary>
        /// A missing payment leaves the ID as GuidUtility.Empty. A missing receipt returns with no
        /// event, but the observer still finishes the transaction afterwards.
        /// </summary>
        public void CompleteTransaction(SKPaymentTransaction transaction) {
            var purchasedUuid = GuidUtility.Empty;
            if (transaction.Payment != null)
                purchasedUuid = Guid.Parse(transaction.Payment.ProductIdentifier);

            if (transaction.TransactionReceipt == null)
                return;

            var receiptData = transaction.TransactionReceipt;
            this.VerifyTransaction(purchasedUuid, receiptData);
        }

        /// <summary>
        /// The verifier's callback raises TransactionComplete with the verifier's own args on
        /// success, or TransactionFailed tagged with the product ID on error. Any other event type
        /// raises nothing.
        /// </summary>
        private void VerifyTransaction(Guid id, NSData transactionReceipt) {
            PurchaseManager.VerifyAppStoreTransaction(id, transactionReceipt, args => {
                switch (args.EventType) {
                    case TransactionCompleteEventArgs.EventTypeEnum.Complete:
                        this.TransactionComplete(this, args);
                        break;

                    case TransactionCompleteEventArgs.EventTypeEnum.Error:
                        this.TransactionFailed(this, new TransactionFailedEventArgs(id, new NativeMessageOrEventArgs(args.NativeErrorMessage, args.AppMessages)));
                        break;
                }
            });
        }

        /// <summary>
        /// Creates and subscribes the handler only when none exists. Later calls made while one is
        /// held do nothing, so handlers are never subscribed twice.
        /// </summary>
        internal void RefreshReceipt() {
            if (this.receiptRefresh == null) {
                this.receiptRefresh = new RefreshReceiptHandler();
                this.receiptRefresh.Completed += this.receiptRefresh_Completed;
                this.receiptRefresh.Error += this.receiptRefresh_Error;
            }
        }

        /// <summary>
        /// A successful refresh is announced first, and then RestoreTransactions rescans the queue.
        /// That rescan clears receiptRefresh when it reaches OnRestoreTransactionsCompleted or
        /// OnRestoreTransactionsFailed. An early return because purchases are disabled leaves
        /// receiptRefresh set.
        /// </summary>
        private void receiptRefresh_Completed(object sender, EventArgs e) {
            // Call RestoreTransactions after a successful refresh
            this.ReceiptRefreshCompleted(this, EventArgs.Empty);
            this.RestoreTransactions();
        }

        private void receiptRefresh_Error(object sender, EventArgs e) {
            this.ReceiptRefreshFailed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handles one restored queue update and verifies its receipt. It uses the transaction's
        /// own payment ID and falls back to the original transaction's ID. If neither has a
        /// payment, it raises TransactionFailed and verification is skipped.
        /// </summary>
        public void RestoreTransaction(SKPaymentTransaction transaction) {
            if (!PurchaseManager.PurchasesPossible) {
                TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs(new string[] { "Purchases are disabled", "No payment queue access", "A PurchaseManager Error Occurred" })));
                return;
            }


            // Without a receipt there is nothing to verify, so the failure event carries no
            // product ID.
            if (transaction.TransactionReceipt == null) {
                TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs(new string[] { "We failed to find a transaction receipt for the restored transaction", "The user must request a refund or contact ALVATEC Support to be granted access to the product", "A PurchaseManager Error Occurred" })));
                return;
            }
            var purchasedUuid = GuidUtility.Empty;
            if (transaction.Payment != null)
                purchasedUuid = Guid.Parse(transaction.Payment.ProductIdentifier);
            else if (transaction.OriginalTransaction != null && transaction.OriginalTransaction.Payment != null)
                purchasedUuid = Guid.Parse(transaction.OriginalTransaction.Payment.ProductIdentifier);
            else {
                TransactionFailed(this, new TransactionFailedEventArgs(null, new NativeMessageOrEventArgs(new string[] { "Failed to get original product identifier when restoring transaction", "Request transaction amnesty.", "A PurchaseManager Error Occurred" })));
                return;
            }

            var receiptData = transaction.TransactionReceipt;
            // Same outcome mapping as VerifyTransaction, with failures tagged by the product ID
            // resolved above.
            PurchaseManager.VerifyAppStoreTransaction(purchasedUuid, receiptData, args => {
                switch (args.EventType) {
                    case TransactionCompleteEventArgs.EventTypeEnum.Complete:
                        this.TransactionComplete(this, args);
                        break;

                    case TransactionCompleteEventArgs.EventTypeEnum.Error:
                        this.TransactionFailed(this, new TransactionFailedEventArgs(purchasedUuid, new NativeMessageOrEventArgs(args.NativeErrorMessage, args.AppMessages)));
                        break;
                }
            });
        }

        /// <summary>
        /// receiptRefresh is cleared before the event is raised, so a handler that calls
        /// RefreshReceipt gets a new handler instead of the old one.
        /// </summary>
        internal void OnRestoreTransactionsFailed() {
            this.receiptRefresh = null;
            this.RestoreTransactionsFailed(this, EventArgs.Empty);
        }
        internal void OnRestoreTransactionsCompleted() {
            this.receiptRefresh = null;
            this.RestoreTransactionsCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resolves the product ID like RestoreTransaction, but falls back to GuidUtility.Empty
        /// instead of aborting. The reason string is empty when the transaction carries no error.
        /// </summary>
        public void FailedTransaction(SKPaymentTransaction transaction) {
            var purchasedUuid = GuidUtility.Empty;
            if (transaction.Payment != null)
                purchasedUuid = Guid.Parse(transaction.Payment.ProductIdentifier);
            else if (transaction.OriginalTransaction != null && transaction.OriginalTransaction.Payment != null)
                purchasedUuid = Guid.Parse(transaction.OriginalTransaction.Payment.ProductIdentifier);

            var reason = string.Empty;
            if (transaction.Error != null)
                reason = transaction.Error.LocalizedDescription;

            this.TransactionFailed(this, new TransactionFailedEventArgs(purchasedUuid, new NativeMessageOrEventArgs(transaction.Error, new string[] { "Error occurred during transaction", reason, "A PurchaseManager Error Occurred" })));
        }
        #endregion
    }

    /// <summary>
    /// Passes payment queue callbacks to the wrapper. Each transaction goes to its state's handler
    /// first and is finished second, so a handler that throws leaves that transaction unfinished
    /// and skips the rest of the batch.
    /// </summary>
    public class MySKPaymentObserver : SKPaymentTransactionObserver {
        InAppPurchaseManagerWrapper manager;

        public MySKPaymentObserver(InAppPurchaseManagerWrapper manager) {
            this.manager = manager;
        }

        /// <summary>
        /// FinishTransaction(null) returns at once, so only the failure notification has any effect
        /// here.
        /// </summary>
        public override void RestoreCompletedTransactionsFailedWithError(SKPaymentQueue queue, NSError error) {
            this.manager.FinishTransaction(null);
            this.manager.OnRestoreTransactionsFailed();
        }

        /// <summary>
        /// Clears the wrapper's receipt refresh handler and raises RestoreTransactionsCompleted.
        /// </summary>
        public override void RestoreCompletedTransactionsFinished(SKPaymentQueue queue) {
            this.manager.OnRestoreTransactionsCompleted();
        }

        public override void UpdatedTransactions(SKPaymentQueue queue, SKPaymentTransaction[] transactions) {
            foreach (var transaction in transactions) {
                switch (transaction.TransactionState) {
                    case SKPaymentTransactionState.Failed:
                        this.manager.FailedTransaction(transaction);
                        this.manager.FinishTransaction(transaction);
                        break;
                    case SKPaymentTransactionState.Purchased:
                        this.manager.CompleteTransaction(transaction);
                        this.manager.FinishTransaction(transaction);
                        break;
                    case SKPaymentTransactionState.Restored:
                        this.manager.RestoreTransaction(transaction);
                        this.manager.FinishTransaction(transaction);
                        break;
                    // Transactions in any other state, such as Purchasing or Deferred, are left on
                    // the queue untouched.
                    default:
                        break;
                }
            }
        }
    }
}
