/*
 * The desktop form of the same sign-in sends the redirect to a local loopback address and escapes
 * both query values. Any exception, cancellation included, ends in the failure event and an error
 * message.
 */
using System;
using System.IO;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Sign-in with a forum account: the auth server gives the forum's sign-in page, which sends
    /// the player back to a local address with the payload the server signs in with.
    /// </summary>
    public class DiscourseLoginClient
    {
        public event EventHandler DiscourseLoginFailed;

        public async void Login()
        {
            // Built once and used both as redirectTo and as the address AuthenticateAsync waits
            // on, so the two always match.
            string callback = AuthProviderLogin.LoopbackCallback("discourse_redirect").ToString();

            var response = await ApiCall.CallMethod(ApiCall.AuthenticationServer, $"discourse/url?redirectTo={Uri.EscapeDataString(callback)}&deviceName={Uri.EscapeDataString(Environment.MachineName)}", null);
            if (!(response?.IsSuccessStatusCode ?? false))
            {
                HandleError();
                InfiniteRunwayGame.Instance.AuthManager.HandleErrorMessage(ErrorCode.EndpointError);
                return;
            }

            try
            {
                // Quote marks around the returned body are removed before it is parsed as an
                // address.
                var authURL = new Uri((await new StreamReader(await response.Content.ReadAsStreamAsync()).ReadToEndAsync()).Replace("\"", ""));
                var result = await AuthProviderLogin.AuthenticateAsync(authURL, new Uri(callback));
                await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithAuthProvider(AuthProvider.Discourse, result.Get("payload"));
            }
            catch (Exception)
            {
                HandleError();
                InfiniteRunwayGame.Instance.AuthManager?.HandleErrorMessage(ErrorCode.AuthProviderFailure);
            }
        }

        private void HandleError()
        {
            // The status time is set only when both the game and its auth manager exist, but the
            // event is raised either way.
            if (InfiniteRunwayGame.Instance?.AuthManager != null)
                InfiniteRunwayGame.Instance.AuthManager.Status.LastUpdated = DateTime.UtcNow;
            DiscourseLoginFailed?.Invoke(this, null);
        }
    }
}
