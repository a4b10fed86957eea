/*
 * State for one client's asynchronous read: the client and its stream, a 256-byte receive buffer,
 * a StringBuilder gathering text, and a Completed callback.
 */
using System;
using System.Net.Sockets;
using System.Text;
namespace Alvatec.InfiniteRunway.Core
{
    public class WebSocketStateObject
    {
        public TcpClient tcpClient = null;
        public const int BufferSize = 256;
        public byte[] buffer = new byte[BufferSize];

        public StringBuilder sb = new StringBuilder();
        public bool readingData = false;

        public NetworkStream workStream;

        public Byte StartWrap = 0x00;
        public Byte EndWrap = 0xFF;

        /// <summary>
        /// The getter is private, so other code can supply the callback but cannot read or invoke
        /// it.
        /// </summary>
        public Action<string> Completed { set; private get; }
    }
}
