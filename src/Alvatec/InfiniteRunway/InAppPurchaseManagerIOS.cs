/*
 * Forwards purchase events from the InAppPurchaseManagerWrapper held in wrapper to subscribers of
 * the base InAppPurchaseManager. Each private handler re-raises one wrapper event through the
 * matching inherited Raise method. Transaction, restore-item and product-data events pass the
 * wrapper's own arguments through unchanged.
 */
using System;
using Alvatec.InfiniteRunway.Utils;

namespace Alvatec.InfiniteRunway
{
	public class InAppPurchaseManagerIOS : InAppPurchaseManager
	{
		private Boolean connectionErrorMessageShown;

		public InAppPurchaseManagerIOS() 
		{
		}

		private InAppPurchaseManagerWrapper wrapper;

		/// <summary>
		/// The wrapper supplies only plain EventArgs here, so a new, empty
		/// RestoreTransactionEventArgs is created to fit the base event's signature.
		/// </summary>
		private void HandleWrapperRestoreTransactionsCompleted (Object sender, EventArgs e)
		{
			RaiseRestoreTransactionsCompleted (new RestoreTransactionEventArgs ());
		}

		private void HandleWrapperRestoreTransactionsFailed (Object sender, EventArgs e)
		{
			// Any detail in the wrapper's arguments is dropped, and subscribers always receive
			// EventArgs.Empty.
			RaiseRestoreTransactionsFailed (EventArgs.Empty);
		}

		private void HandleWrapperTransactionFailed (Object sender, TransactionFailedEventArgs e)
		{
			RaiseTransactionFailed (e);
		}

		private void HandleWrapperTransactionRestored (Object sender, RestoreTransactionEventArgs e)
		{
			RaiseTransactionRestored (e);
		}

		private void HandleWrapperTransactionComplete (Object sender, TransactionCompleteEventArgs e)
		{
			RaiseTransactionComplete (e);
		}

		private void HandleWrapperProductsDataReceived (Object sender, ProductsDataReceivedEventArgs e)
		{
			RaiseProductsDataReceived (e);
		}

		public override void CheckForNetworkConnection() 
		{
		}

		public override void PurchaseProduct(Guid id) 
		{
		}
		
		public override void RestoreTransactions() 
		{
		}
	}
}
