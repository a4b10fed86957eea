/*
 * Links the game's in-app purchase layer to Google Play Billing. The constructor builds one
 * BillingClient, whose nested listener receives purchase updates, and each public entry point
 * connects first when the client is not ready. SynchronizeProductsAsync turns product Guids into
 * "item"-prefixed SKU strings, queries subscriptions before other items, fills availableItems and
 * then restores owned purchases. Purchases and restores map SKUs back to Guids through CleanGuid,
 * mark the matching Product as purchased and raise the base class events. The purchase lists are
 * shared with the listener and are created only by StartConnectionAsync, so a connection attempt
 * must come before anything adds to them.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.BillingClient.Api;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;
using Android.Runtime;
using Object = Java.Lang.Object;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Alvatec.InfiniteRunway.Orders;
using System.Diagnostics;
using System.Text.Json;

namespace Alvatec.InfiniteRunway.Utils
{
    public class PlayStoreManager : InAppPurchaseManager
    {
        /// <summary>
        /// The error codes sit below ERROR_BASE, which keeps them apart from the nonnegative
        /// response codes the billing service returns.
        /// </summary>
        public class PlayConsts
        {
            public const int ERROR_BASE = -1000;
            public const int REMOTE_EXCEPTION = -1001;
            public const int BAD_RESPONSE = -1002;
            public const int VERIFICATION_FAILED = -1003;
            public const int SEND_INTENT_FAILED = -1004;
            public const int USER_CANCELLED = -1005;
            public const int UNKNOWN_PURCHASE_RESPONSE = -1006;
            public const int MISSING_TOKEN = -1007;
            public const int UNKNOWN_ERROR = -1008;
            public const int SUBSCRIPTIONS_NOT_AVAILABLE = -1009;
            public const int INVALID_CONSUMPTION = -1010;

            public const string RESPONSE_CODE = "RESPONSE_CODE";
            public const string RESPONSE_GET_SKU_DETAILS_LIST = "DETAILS_LIST";
            public const string RESPONSE_BUY_INTENT = "BUY_INTENT";
            public const string RESPONSE_INAPP_PURCHASE_DATA = "INAPP_PURCHASE_DATA";
            public const string RESPONSE_INAPP_SIGNATURE = "INAPP_DATA_SIGNATURE";
            public const string RESPONSE_INAPP_ITEM_LIST = "INAPP_PURCHASE_ITEM_LIST";
            public const string RESPONSE_INAPP_PURCHASE_DATA_LIST = "INAPP_PURCHASE_DATA_LIST";
            public const string RESPONSE_INAPP_SIGNATURE_LIST = "INAPP_DATA_SIGNATURE_LIST";
            public const string INAPP_CONTINUATION_TOKEN = "INAPP_CONTINUATION_TOKEN";

            public const string ITEM_TYPE_INAPP = "inapp";
            public const string ITEM_TYPE_SUBS = "subs";

            /// <summary>
            /// Feature name passed to IsFeatureSupported; the answer decides CanMakePayments.
            /// </summary>
            public const string SUBSCRIPTION_FEATURE_TYPE = "subscriptions";

            public const string GET_SKU_DETAILS_ITEM_LIST = "ITEM_ID_LIST";
            public const string GET_SKU_DETAILS_ITEM_TYPE_LIST = "ITEM_TYPE_LIST";

            public PlayConsts() {}
        }

        /// <summary>
        /// The numbers match the billing library's response codes, so casting a BillingResponseCode
        /// to this enum gives a readable name for logging.
        /// </summary>
        public enum PlayStoreBillingResponseCode
        {
            Ok = 0,
            UserCancelled = 1,
            BillingUnavailable = 3,
            ItemUnavailable = 4,
            DeveloperError = 5,
            Error = 6,
            ItemAlreadyOwned = 7,
            ItemNotOwned = 8,
        }

        /// <summary>
        /// Built once in the constructor and reused; IsReady tells each entry point whether to
        /// reconnect.
        /// </summary>
        BillingClient billingClient;
        PurchasesUpdatedListener purchasesUpdatedListener;

        /// <summary>
        /// Recreated empty on every new connection. Restores and the listener append to it without
        /// checking for duplicates, so the same product can appear more than once.
        /// </summary>
        public List<Product> purchasedProducts;
        public List<Purchase> purchasedSubscriptions;

        Product currentlyPurchasedProduct;

        StringBuilder iAPLog = new StringBuilder();

        /// <summary>
        /// One Java-bridged object serves as both the purchases-updated listener and the connection
        /// state listener. It reaches back into the owning manager for its client, lists and
        /// events.
        /// </summary>
        public class PurchasesUpdatedListener : Java.Lang.Object, IPurchasesUpdatedListener, IBillingClientStateListener
        {
            public PurchasesUpdatedListener(PlayStoreManager _managerInstance)
            {
                managerInstance = _managerInstance;
            }

            PlayStoreManager managerInstance { get; set; }

            public void DisposeUnlessReferenced()
            {
            }

            public void Finalized()
            {
            }

            /// <summary>
            /// The whole purchase list is serialized to JSON first, both for debug output and as
            /// the receipt string sent with each success event. A serialization failure leaves that
            /// string empty, and processing continues. Only entries in the Purchased state are
            /// handled here, so pending purchases are passed over.
            /// </summary>
            public async void OnPurchasesUpdated(BillingResult p0, IList<Android.BillingClient.Api.Purchase> p1)
            {
                // Update purchased products list...

                string responseString = "";

                try
                {
                    responseString = JsonSerializer.Serialize(p1);
                    Debug.WriteLine(responseString);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }

                // p1 is tested on every pass, so a null list simply skips the loop.
                for (int i = 0; p1 != null && i < p1.Count(); i++)
                {
                    Android.BillingClient.Api.Purchase purchaseItem = p1[i];

                    // Verify we have a valid receipt...
                    if (purchaseItem != null && purchaseItem.PurchaseState == Android.BillingClient.Api.PurchaseState.Purchased)
                    {
                        // The SKU doubles as the product ID: CleanGuid strips "item" and parses
                        // the remaining 32 hex digits back into the Guid that GetProduct expects.
                        var purchaseGUID = PlayStoreManager.CleanGuid(purchaseItem.Sku);      // NOTE: There is no such thing as a TransactionID, thanks Google!

                        managerInstance.DebugLog("PurchaseItem: {0}\nPurchaseGuid: {1}", purchaseItem, purchaseGUID);

                        var product = managerInstance.GetProduct (purchaseGUID);
                        if(product != null)
                        {
                            // The purchase is acknowledged before the product is marked purchased,
                            // stored and announced.
                            BillingResult acknowledgePurchaseResponse = await managerInstance.billingClient.AcknowledgePurchaseAsync(AcknowledgePurchaseParams.NewBuilder().SetPurchaseToken(purchaseItem.PurchaseToken).Build());
                            product.State = ProductState.Purchased;
                            managerInstance.purchasedProducts.Add(product);
                            managerInstance.OnPurchaseSuccessful(new TransactionCompleteEventArgs(purchaseGUID, responseString));
                        }
                        else
                        {
                            // An owned SKU with no matching product is reported as a failed
                            // transaction under the parsed Guid.
                            managerInstance.DebugLog("Purchased Product Not Found! - PID: {0}", purchaseGUID);
                            managerInstance.OnTransactionFailed(new TransactionFailedEventArgs(purchaseGUID, "Purchased product not found!"));
                        }
                    }
                }
            }

            public void SetJniIdentityHashCode(int value)
            {
            }

            public void SetJniManagedPeerState(Java.Interop.JniManagedPeerStates value)
            {
            }

            public void SetPeerReference(Java.Interop.JniObjectReference reference)
            {
            }

            public void Disposed()
            {
            }

            /// <summary>
            /// Connection events are only logged; reconnection happens later through the IsReady
            /// checks in the entry points.
            /// </summary>
            public void OnBillingServiceDisconnected()
            {
                managerInstance.DebugLog("Billing service disconnected");
            }

            public void OnBillingSetupFinished(BillingResult p0)
            {
                managerInstance.DebugLog("Billing setup finished");
            }
        }

        /// <summary>
        /// Uses the application context of Platform.Activity to build the client. Pending purchases
        /// are enabled, so they reach the listener in a non-purchased state.
        /// </summary>
        public PlayStoreManager ()
        {
            purchasesUpdatedListener = new PurchasesUpdatedListener (this);
            billingClient =
                BillingClient.NewBuilder (Platform.Activity.ApplicationContext)
                .SetListener (purchasesUpdatedListener)
                .EnablePendingPurchases ()
                .Build ();
        }

        /// <summary>
        /// Does nothing when already connected. Otherwise it connects, sets CanMakePayments from
        /// whether subscriptions are supported, and replaces both purchase lists with empty ones,
        /// so earlier entries are dropped on reconnect.
        /// </summary>
        public async Task StartConnectionAsync()
        {
            if (!billingClient.IsReady)
            {
                DebugLog("Connecting to Play Store");
                await billingClient.StartConnectionAsync(null);
                BillingResponseCode checkSub = billingClient.IsFeatureSupported(PlayConsts.SUBSCRIPTION_FEATURE_TYPE).ResponseCode;
                CanMakePayments = checkSub == BillingResponseCode.Ok;
                purchasedProducts = new List<Product>();
                purchasedSubscriptions = new List<Purchase>();
            }
        }

        /// <summary>
        /// Ends the connection only when it is ready; the next entry point would then connect
        /// again.
        /// </summary>
        void CloseConnection()
        {
            if (billingClient.IsReady)
            {
                DebugLog("Ending Play Store connection");
                billingClient.EndConnection();
            }
        }

        /// <summary>
        /// Restores owned items first, then lets the base class finish. Because the method is async
        /// void, callers return before either step completes.
        /// </summary>
        public async override void RestoreTransactions()
        {
            await RestorePurchasedProducts();
            base.RestoreTransactions();
        }

        /// <summary>
        /// Returns false when the owned-purchase query fails or throws, and true otherwise. Each
        /// owned in-app SKU that matches a product gets its purchase token as the receipt, is
        /// marked purchased, is added to purchasedProducts and is announced through
        /// OnProductRestoreComplete; unknown SKUs are only logged. The subscription history query
        /// that follows sits outside the try block.
        /// </summary>
        public async Task<bool> RestorePurchasedProducts()
        {
            if (!billingClient.IsReady)
            {
                await StartConnectionAsync();
            }

            DebugLog("Restoring existing purchases");
            try
            {
                var purchasesResult = billingClient.QueryPurchases(PlayConsts.ITEM_TYPE_INAPP);
                if (purchasesResult.ResponseCode == BillingResponseCode.Ok)
                {
                    // The available items and the game items are listed for the log only; nothing
                    // in these loops changes state.
                    DebugLog("\n\n----> Listing all available items <----\n");
                    foreach (var availItem in availableItems)
                    {
                        DebugLog("{0} - {1} - {2} - {3} - {4}\n", availItem.ID, availItem.Name, availItem.Receipt, availItem.Tag, availItem.State);
                    }
                    DebugLog("<---- Listing all available items ---->");

                    DebugLog("\n\n----> Listing all game items <----\n");
                    if(InfiniteRunwayGame.Instance.CloudService.GameItems != null)
                    {
                        foreach (var gameItem1 in InfiniteRunwayGame.Instance.CloudService.GameItems)
                        {
                            DebugLog("{0} - {1}\n", gameItem1.ProductID, gameItem1.Name);
                        }
                    }
                    DebugLog("<---- Listing all game items ---->\n\n");

                    for (int i = 0; i < purchasesResult.PurchasesList.Count(); i++)
                    {
                        Android.BillingClient.Api.Purchase p = purchasesResult.PurchasesList[i];
                        DebugLog("-> ID: {0} - Time: {1} - State: {2} - OrderID: {3} - Token: {4}", p.Sku, p.PurchaseTime, p.PurchaseState.ToString(), p.OrderId, p.PurchaseToken);

                        var guid = CleanGuid(p.Sku);
                        var product = GetProduct(guid);
                        if (product != null)
                        {
                            DebugLog("Restoring Transaction: {0} ({1})", product.Name, product.Description);
                            product.Receipt = p.PurchaseToken;
                            product.State = ProductState.Purchased;
                            purchasedProducts.Add(product);
                            OnProductRestoreComplete(new RestoreTransactionEventArgs(guid, string.Empty));
                        }
                        else
                        {
                            DebugLog("Couldn't restore transaction: {0} - {1}", guid, p.Sku);
                        }
                    }
                }
                else
                {
                    DebugLog("Restore products failed with status {0}", (PlayStoreBillingResponseCode)purchasesResult.ResponseCode);
                    return false; // if our restore request failed, return!
                }

            }
            catch (Exception ex)
            {
                DebugLog("Restore products failed with exception {0}", ex.Message);
                return false;
            }
            DebugLog("Purchased Products: {0}", purchasedProducts.Count());

            DebugLog("Sending Request for Subscriptions...");

            
            // Each subscription history record becomes a Purchase entry, with the purchase time
            // converted from Unix milliseconds to a UTC DateTime.
            var queryResult = await billingClient.QueryPurchaseHistoryAsync (Android.BillingClient.Api.BillingClient.SkuType.Subs);
            if(queryResult.PurchaseHistoryRecords != null)
            {
                foreach(PurchaseHistoryRecord s in queryResult.PurchaseHistoryRecords)
                {
                    purchasedSubscriptions.Add(new Purchase { ProductId = s.Sku, TransactionId = s.PurchaseToken, PurchaseTime = DateTimeOffset.FromUnixTimeMilliseconds (s.PurchaseTime).UtcDateTime});
                }
            }

            return true;
        }

        /// <summary>
        /// Subscription Guids are split out of the requested IDs and queried first as subscription
        /// SKUs, and a failure there skips the in-app query. Any error clears CanMakePayments and
        /// IsSystemReady and raises the failure event. On success RestoreTransactions is started
        /// but not awaited, so IsSystemReady and the completion event are set before the restore
        /// finishes.
        /// </summary>
        public async Task SynchronizeProductsAsync(IEnumerable<Guid> productIDs)
        {
            if (!billingClient.IsReady)
            {
                await StartConnectionAsync();
            }

            DebugLog("Synchronizing Products: {0} items", productIDs.Count());
            
            var subs = Subscriptions.AllSubscriptionIDs;
            var newProductList = new List<Guid>(productIDs);
            bool subFound = false;

            // We need to check for subscriptions here and always request them
            // in the Skus list *FIRST* any errors on query or answer
            // require us to restore purchases so they show...
            // NOTE: Currently does not support other subs in game.

            DebugLog("Searching for Subscriptions...");
            foreach(var m in subs)
            {
                // Each subscription Guid removes one occurrence. For example, IDs {A, S1, B} with
                // S1 a subscription leave {A, B} and set subFound.
                if(newProductList.Where(x => x == m).Any())
                {
                    subFound = true;
                    DebugLog("Subscription GUID found: {0}, removing", m);
                    newProductList.Remove(m);
                }
            }

            DebugLog("New Product List Count: {0}", newProductList.Count());

            bool hasErrors = false;

            if (subFound)
            {
                DebugLog("Subscriptions found, Querying SKU Details");
                // When any subscription was requested, every known subscription ID is queried, not
                // only the requested ones.
                hasErrors = await SynchronizeItems(subs, true);
            }

            if(!hasErrors)
            {
                hasErrors = await SynchronizeItems(newProductList.ToArray(), false);
            }

            DebugLog("Synchronization Completed - Errors: {0}", hasErrors);

            if (hasErrors)
            {
                CanMakePayments = false;
                IsSystemReady = false;
                OnProductsSychronizationFailed();
            }
            else
            {
                RestoreTransactions();
                IsSystemReady = true;
                OnProductsSychronizationComplete();
            }
        }

        /// <summary>
        /// Returns true on error, the reverse of RestorePurchasedProducts. Each Guid becomes "item"
        /// plus its 32 hex digits, so 12345678-9abc-def0-1234-56789abcdef0 becomes
        /// item123456789abcdef0123456789abcdef0. A failed or empty query, or any returned SKU
        /// without a description, counts as an error, but valid SKUs are still added to
        /// availableItems.
        /// </summary>
        async Task<bool> SynchronizeItems(Guid[] ids, bool subscription)
        {
            var error = false;

            var productCodes = new List<string>();

            foreach (var id in ids)
            {
                var pID = "item" + id.ToString().Replace("-", string.Empty);
                
                productCodes.Add(pID);
            }

            // The type defaults to in-app and is switched to subscriptions on the same builder
            // before Build.
            var queryParams = SkuDetailsParams.NewBuilder().SetSkusList(productCodes).SetType(BillingClient.SkuType.Inapp);
            if(subscription)
                queryParams.SetType(BillingClient.SkuType.Subs);
            

            var queryResult = await billingClient.QuerySkuDetailsAsync(queryParams.Build());

            if (queryResult.Result.ResponseCode == BillingResponseCode.Ok && queryResult.SkuDetails?.Count() > 0)
            {
                foreach (var d in queryResult.SkuDetails)
                {
                    var skuDetails = d;

                    if (skuDetails != null && skuDetails.Description.Length > 0)
                    {
                        // Item Found
                        DebugLog("Sku Item: {0} - {1}", skuDetails.Title, skuDetails.Description);

                        // "item" is stripped here and again inside CleanGuid with the same result,
                        // leaving only the hex digits for the Guid constructor.
                        var id = CleanGuid(skuDetails.Sku.Replace("item", string.Empty));

                        // Name keeps all but the last 21 characters of the store title.
                        var product = new Product()
                        {
                            ID = id,
                            // Ok, this is a small change, never knew this!!! Price is in Micros, but doesn't come from Google formatted with commas!
                            // Try / Catch just in case...
                            Name = skuDetails.Title.Substring(0, skuDetails.Title.Length - 21),
                            Description = skuDetails.Description,
                            FormattedPrice = skuDetails.Price
                        };

                        // Micros are millionths of the currency unit, so 990000 becomes 0.99. A
                        // parse failure is logged and leaves Price at its default.
                        try { product.Price = double.Parse(skuDetails.PriceAmountMicros.ToString()) / 1000000; } catch (Exception ex) { DebugLog (ex.Message); }

                        availableItems.Add(product);

                        // Each product is announced as soon as it is added, before the rest of the
                        // query results are processed.
                        OnProductAdded(new InAppPurchaseEventArgs(product));
                    }
                    else
                    {
                        DebugLog("Item '{0}' not available for purhcases!", skuDetails.Sku);
                        error = true;
                    }
                }
            }
            else
            {
                DebugLog("Unable to retrieve skus details from play store. Status code = {0} Items found {1}", queryResult.Result.ResponseCode, queryResult.SkuDetails?.Count() ?? 0);
                error = true;
            }
            return error;
        }

        /// <summary>
        /// Marks the product as Purchasing and launches the store's billing UI for its SKU. The
        /// outcome arrives later through OnPurchasesUpdated, not here. An unknown Guid fails at
        /// once. A query with no details launches nothing, and an exception is reported as a failed
        /// transaction.
        /// </summary>
        public async override void PurchaseProduct(Guid ID)
        {
            if (!billingClient.IsReady)
            {
                await StartConnectionAsync();
            }

            DebugLog("Purchasing product with SKU {0}", ID);

            var product = GetProduct(ID);
            // Set to the looked-up product, or to null when the Guid is unknown.
            currentlyPurchasedProduct = product;

            if (product != null)
            {
                DebugLog("Product Found: {0}", product.Name);
                product.State = ProductState.Purchasing;
            }
            else
            {
                var args = new TransactionFailedEventArgs(ID, "Product not found");
                OnTransactionFailed(args);  // We need this here if we want to try again and come back here after failur
                return;
            }

            // This is the same "item"-plus-hex SKU form that SynchronizeItems builds.
            var pID = "item" + ID.ToString().Replace("-", string.Empty);

            DebugLog("Product found: {0}", product.Name);
            
            try
            {
                //Query the purchase async
                var queryParams = SkuDetailsParams.NewBuilder()
                .SetSkusList(new List<string> { pID })
                .SetType(BillingClient.SkuType.Subs)
                .Build();

                var queryResult = await billingClient.QuerySkuDetailsAsync(queryParams);

                if (queryResult.Result?.ResponseCode == BillingResponseCode.Ok && queryResult.SkuDetails?.Count() > 0)
                {
                    // Only the first returned SKU detail is used, matching the single SKU
                    // requested.
                    var billingParams = BillingFlowParams.NewBuilder().SetSkuDetails(queryResult.SkuDetails?.First()).Build();
                    billingClient.LaunchBillingFlow(Platform.Activity, billingParams);
                }
            }
            catch (Exception ex)
            {
                OnTransactionFailed(new TransactionFailedEventArgs(ID, "Purchase failed! " + ex.Message));
            }
        }

        public override void CheckForNetworkConnection()
        {
            //Network Not needed for Android, to make the app easier, just return server availability
            base.CheckForNetworkConnection();
        }

        /// <summary>
        /// Callers may replace the buffer; DebugLog writes to whatever instance is set at the time.
        /// </summary>
        public StringBuilder IAPLog
        {
            get
            {
                return iAPLog;
            }
            set
            {
                iAPLog = value;
            }
        }

        /// <summary>
        /// Each message goes to IAPLog with a trailing newline and to the debug output with the
        /// same format arguments.
        /// </summary>
        void DebugLog(string format, params object[] objs)
        {
            IAPLog.AppendFormat(format + "\n", objs);
            System.Diagnostics.Debug.WriteLine(format, objs);
        }

				/// <summary>
				/// Removes every "item" occurrence and parses the rest. The Guid constructor throws
				/// FormatException when the remaining text is not a Guid.
				/// </summary>
				static Guid CleanGuid(string guid)
				{
					return new Guid(guid.Replace("item", string.Empty));
				}
	}
}
