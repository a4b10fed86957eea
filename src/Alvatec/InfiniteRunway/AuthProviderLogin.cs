using System;
using System.Net;
using System.Net.Sockets;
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
        /// <summary>
        /// A callback address on this computer at a port no one listens on, e.g.
        /// http://127.0.0.1:41234/discourse_redirect/.
        /// </summary>
        public static Uri LoopbackCallback(string path)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new Uri("http://127.0.0.1:" + port + "/" + path + "/");
        }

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
