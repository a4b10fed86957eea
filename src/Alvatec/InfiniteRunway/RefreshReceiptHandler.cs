/*
 * Serves as the StoreKit delegate for an app-receipt refresh request. StoreKit calls
 * RequestFinished or RequestFailed when the request ends, and the class declares Completed and
 * Error events for subscribers.
 */
using System;
using Foundation;
using StoreKit;

namespace Alvatec.InfiniteRunway
{
	public class RefreshReceiptHandler : SKRequestDelegate
	{
		private SKReceiptRefreshRequest request;

		public event EventHandler Completed;
		public event EventHandler Error;

		public RefreshReceiptHandler()
		{
		}

		public void Start()
		{
		}

		public override void RequestFailed (SKRequest request, NSError error)
		{
		}

		public override void RequestFinished (SKRequest request)
		{
		}
	}
}
