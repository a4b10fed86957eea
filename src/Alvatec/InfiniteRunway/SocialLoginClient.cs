/*
 * Runs a browser-based social sign-in: Login sends a random state value and the callback URI to
 * the authentication server, awaits the redirect result, checks it, and passes the payload to the
 * game's AuthManager according to its source. Every failure path goes through HandleError, which
 * stamps the auth status time and raises SocialLoginFailed.
 */
using System;

using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
	public class SocialLoginClient
	{
		public event EventHandler SocialLoginFailed;

		public Uri CallbackScheme = AuthProviderLogin.LoopbackCallback("auth_redirect");

		public async void Login()
		{
			string state = AuthProviders.RandomDataBase64URL(32);
			var url = new Uri($"{ApiCall.AuthenticationServer}auth/app?state={state}&redirectTo={Uri.EscapeDataString(CallbackScheme.ToString())}");
			try
			{
				WebAuthenticatorResult res = await AuthProviderLogin.AuthenticateAsync(url, CallbackScheme);
				if (res is null)
				{
					HandleError();
					InfiniteRunwayGame.Instance.AuthManager.HandleErrorMessage(ErrorCode.AuthProviderFailure);
					return;
				}
				string source = res.Get("source");
				string payload = res.Get("payload");
				string resState = res.Get("state");

				if (source is null || payload is null || resState is null)
				{
					HandleError();
					InfiniteRunwayGame.Instance.AuthManager.HandleErrorMessage(ErrorCode.EndpointError);
					return;
				}
				// If the returned state differs from the one just sent, the redirect does not
				// answer this request, so it is rejected without an error message.
				if (resState != state)
				{
					HandleError();
					return;
				}

				// A source other than facebook or google does nothing and raises no failure event.
				switch (source)
				{
					case "facebook":
						await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithAuthProvider(AuthProvider.FacebookServerToken, payload);
						break;
					case "google":
						await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithAuthProvider(AuthProvider.GoogleServerToken, payload);
						break;
				}
			}
			catch (TaskCanceledException)
			{
				HandleError();
			}
			catch (Exception)
			{
				HandleError();
				InfiniteRunwayGame.Instance.AuthManager?.HandleErrorMessage(ErrorCode.AuthProviderFailure);
			}
		}

		private void HandleError(bool handle = true)
		{
			if (InfiniteRunwayGame.Instance?.AuthManager?.Status is not null)
			{
				InfiniteRunwayGame.Instance.AuthManager.Status.LastUpdated = DateTime.UtcNow;
			}

			if (handle)
			{
				SocialLoginFailed?.Invoke(this, null);
			}
		}
	}
}
