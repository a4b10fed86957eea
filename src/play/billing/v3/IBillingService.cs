/*
 * Contract for the billing connection. It gives requests the app key, the main Android activity,
 * context and handler, the in-app billing service, the connection and support flags, and a
 * settable current inventory.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Com.Android.Vending.Billing;

namespace play.billing.v3
{
	public interface IBillingService
	{
		string AppKey { get; }

		Activity MainActivity { get; }
		Context MainContext { get; }

		IInAppBillingService InAppService { get; }
		Handler MainHandler { get; }

		bool Connected { get; }
		bool PurchasesSupported { get; }
		bool SubscriptionsSupported { get; }

		Inventory CurrentInventory { get; set; }

	}
}
