/*
 * Starts a sign-in through the authentication server's authorize endpoint, using a loopback
 * redirect from AuthProviderLogin as the callback. The returned authorization code goes to
 * AuthManager under the Android variant of the provider. A fresh random base64url value is sent as
 * the state parameter on each call. Cancellation and errors both stamp the auth status time and
 * raise SignInWithAppleLoginFailed, but only non-cancellation errors also report
 * AuthProviderFailure.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Alvatec.InfiniteRunway
{
    public class SignInWithAppleClient
    {
        private const string ClientID = "YOUR_SIGN_IN_WITH_APPLE_CLIENT_ID";
        private static string AuthorizationEndpoint => ApiCall.AuthenticationServer + "auth/authorize";
        public string CallbackScheme = AuthProviderLogin.LoopbackCallback("siwa").ToString();
        public event EventHandler SignInWithAppleLoginFailed;

        public async Task Login()
        {
            // The subscriber list is captured before the awaits, so handlers attached at the start
            // are invoked even if removed during login, and handlers added later are not.
            var handler = SignInWithAppleLoginFailed;
            var nonce = RandomDataBase64URL(32);
            // The redirect URI is escaped because it carries its own scheme and path, which would
            // otherwise break the outer query string.
            var authUri = $"{AuthorizationEndpoint}?client_id={ClientID}&redirect_uri={Uri.EscapeDataString(CallbackScheme)}&response_type={"code"}&scopes={"name%20email"}&response_mode={"form_post"}&state={nonce}";

            try
            {
                var callbackResult = await AuthProviderLogin.AuthenticateAsync(new Uri(authUri), new Uri(CallbackScheme));
                await InfiniteRunwayGame.Instance.AuthManager.AuthenticateWithAuthProvider(AuthProvider.SignInWithAppleFromAndroid, callbackResult.Get("code"));
            }
            catch (TaskCanceledException)
            {
                InfiniteRunwayGame.Instance.AuthManager.Status.LastUpdated = DateTime.UtcNow;
                handler?.Invoke(this, null);
            }
            catch (Exception)
            {
                InfiniteRunwayGame.Instance.AuthManager.Status.LastUpdated = DateTime.UtcNow;
                InfiniteRunwayGame.Instance.AuthManager.HandleErrorMessage(ErrorCode.AuthProviderFailure);
                handler?.Invoke(this, null);
            }
        }

        /// <summary>
        /// With 32 bytes the result is 43 characters: base64 gives 44 characters, and the single
        /// '=' of padding is then removed.
        /// </summary>
        private string RandomDataBase64URL(uint length)
        {
            var rng = new RNGCryptoServiceProvider();
            var bytes = new byte[length];
            rng.GetBytes(bytes);
            return Base64URLEncodeNoPadding(bytes);
        }

        /// <summary>
        /// Maps standard base64 to the URL-safe alphabet and drops padding, so the value can sit in
        /// a query string without escaping.
        /// </summary>
        private string Base64URLEncodeNoPadding(byte[] buffer)
        {
            string base64 = Convert.ToBase64String(buffer);
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            base64 = base64.Replace("=", "");
            return base64;
        }
    }
}
