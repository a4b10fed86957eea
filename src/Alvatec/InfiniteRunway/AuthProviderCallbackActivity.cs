/*
 * Base for Android activities that receive an authentication redirect: each hands its launching
 * Intent to AuthProviderLogin.OnResume and finishes immediately.
 */
using Android.App;
using Android.Content;


namespace Alvatec.InfiniteRunway
{
    public abstract class AuthProviderCallbackActivity : Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            AuthProviderLogin.OnResume(Intent);
            Finish();
        }
    }
}
