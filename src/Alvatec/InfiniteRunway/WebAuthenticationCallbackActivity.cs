using Android.App;
using Android.Content;
using Android.Content.PM;
using System;
using AndroidURI = Android.Net.Uri;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Receives the renlelix scheme redirect from the browser, matching CallbackScheme, so
	/// the pending authentication call can finish.
	/// </summary>
	[Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop)]
	[IntentFilter(new[] { Intent.ActionView },
				  Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
				  DataScheme = "renlelix")]
	public class WebAuthenticationCallbackActivity : AuthProviderCallbackActivity
	{
	}
}
