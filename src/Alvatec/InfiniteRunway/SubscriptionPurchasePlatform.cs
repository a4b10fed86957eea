/*
 * Purchase platforms; iOS is 0 and the default, and Unknown is last at 6.
 */
namespace Alvatec.InfiniteRunway {
	public enum SubscriptionPurchasePlatform
	{
		iOS,
		Android,
		Windows,
		AdminDashboard,
		Stripe,
		WindowsPhone,
		Unknown
	}
}
