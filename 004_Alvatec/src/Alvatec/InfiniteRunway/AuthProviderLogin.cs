using System;
using System.Net;
using System.Threading.Tasks;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A provider's sign-in page in the browser: its answer comes back as a redirect to the
    /// callback, an http address on this computer that is listened on until the redirect arrives.
    /// </summary>
    public static class AuthProviderLogin
    {
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(callbackUrl.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/");
                listener.Start();
                Platform.OpenUrl(url.ToString());

                var context = await listener.GetContextAsync();
                context.Response.Close();
                return new WebAuthenticatorResult(context.Request.Url);
            }
        }
    }
}
