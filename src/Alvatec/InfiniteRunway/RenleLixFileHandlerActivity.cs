/*
 * An Android activity that finishes as soon as it is created, so launching it shows nothing and
 * leaves no back-stack entry.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Alvatec.InfiniteRunway;

[Activity(Label = "RenleLixFileHandlerActivity", NoHistory = true, LaunchMode = LaunchMode.SingleTop)]
public class RenleLixFileHandlerActivity : Activity
{
	private string message;

	protected override void OnCreate(Bundle savedInstanceState)
	{
		base.OnCreate(savedInstanceState);
		Finish();
	}
}
