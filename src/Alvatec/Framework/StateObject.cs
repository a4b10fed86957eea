using System;
using System.Net.Sockets;

namespace Alvatec.Framework
{
    /// <summary>
    /// A TCP connection to a server address such as "http://host:port/", opened in the background.
    /// </summary>
    public class StateObject
    {
        private readonly TcpClient client = new TcpClient();

        public StateObject(string address)
        {
            var uri = new Uri(address);
            _ = client.ConnectAsync(uri.Host, uri.Port);
        }

        public bool IsOpen()
        {
            return client.Connected;
        }
    }
}
