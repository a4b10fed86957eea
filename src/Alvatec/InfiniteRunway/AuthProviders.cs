/*
 * Starts a login through either the social client or the forum client and relays each client's
 * failure to one AuthProviderLoginFailed event. Each client is created on first use and then kept,
 * so later calls reuse it. Two static helpers build URL-safe Base64 text from random bytes.
 */
using System;
using System.Security.Cryptography;

namespace Alvatec.InfiniteRunway
{
    public class AuthProviders
    {
        SocialLoginClient socialLoginClient;
        DiscourseLoginClient discourseLoginClient;
        public event EventHandler AuthProviderLoginFailed;

        public void SocialLogin()
        {
            // The client is created and subscribed only inside this null check, so the relay
            // handler is attached once and repeated logins raise a single failure event per client
            // failure.
            if (socialLoginClient == null)
            {
                socialLoginClient = new SocialLoginClient();
                socialLoginClient.SocialLoginFailed += (sender, e) =>
                {
                    AuthProviderLoginFailed(sender, e);
                };
            }

            this.socialLoginClient.Login();
        }

        public void DiscourseLogin()
        {
            if (discourseLoginClient == null)
            {
                discourseLoginClient = new DiscourseLoginClient();
                discourseLoginClient.DiscourseLoginFailed += (sender, e) =>
                {
                    AuthProviderLoginFailed(sender, e);
                };
            }

            this.discourseLoginClient.Login();
        }

        public static string RandomDataBase64URL(uint length)
        {
            var rng = new RNGCryptoServiceProvider();
            var bytes = new byte[length];
            rng.GetBytes(bytes);
            // Example: 32 random bytes encode to 44 Base64 characters ending in one '=', so the
            // result is 43 characters.
            return Base64URLEncodeNoPadding(bytes);
        }

        public static string Base64URLEncodeNoPadding(byte[] buffer)
        {
            // Convert to base 64
            var base64 = Convert.ToBase64String(buffer);
            // Convert to base 64 URL without padding
            return base64.Replace("+", "-").Replace("/", "_").Replace("=", "");
        }
    }
}
