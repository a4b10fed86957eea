/*
 * Signs the player in with a forum account on Android: it asks the auth server for the sign-in
 * address, opens it through AuthProviderLogin, and passes the redirect's "payload" value to
 * AuthManager. Each failure path updates the auth status time and raises DiscourseLoginFailed.
 */
using Android.OS;
using Android.Util;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
    public class DiscourseLoginClient
    {
        /// <summary>
        /// Sent to the server as redirectTo and also passed to AuthenticateAsync as the callback,
        /// so the two always match.
        /// </summary>
        public string CallbackScheme = "renlelix://discourse_redirect";
        public event EventHandler DiscourseLoginFailed;

        public async void Login()
        {
            var response = await ApiCall.CallMethod(ApiCall.AuthenticationServer, $"discourse/url?redirectTo={CallbackScheme}&deviceName={Build.Model}");
            // A null response counts as a failure, the same as a non-success status.
            var success = response?.IsSuccessStatusCode ?? false;

            if (!success)
            {
                HandleError();
                InfiniteRunwayGame.Instance.AuthManager.HandleErrorMessage(ErrorCode.EndpointError);
                return;
            }

            try
            {
                var responseContent = await new StreamReader(await response.Content.ReadAsStreamAsync()).ReadToEndAsync();
                // The body arrives wrapped in quote marks, which are removed before it is parsed
                // as an address.
                var authURL = new Uri(responseContent.Replace("\"", ""));

                var result = await AuthProviderLogin.AuthenticateAsync(authURL, new Uri(CallbackScheme));
                await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, result.Get("payload"));
            }
            catch (TaskCanceledException)
            {
                // A cancelled sign-in raises the failure event but shows no error message, unlike
                // any other exception.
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
            if (InfiniteRunwayGame.Instance != null && InfiniteRunwayGame.Instance.AuthManager != null)
            {
                InfiniteRunwayGame.Instance.AuthManager.Status.LastUpdated = DateTime.UtcNow;
            }

            if (handle)
            {
                DiscourseLoginFailed?.Invoke(this, null);
            }
        }
    }
}
