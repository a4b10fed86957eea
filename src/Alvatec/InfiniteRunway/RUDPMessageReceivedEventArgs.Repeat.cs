/*
 * Event data holding a client and a packet that outside code can set but only this class can read.
 */
using System;
using Alvatec.InfiniteRunway;

namespace Alvatec.InfiniteRunway
{
    public class RUDPMessageReceivedEventArgs : EventArgs
    {
        public RUDPClient Client { set; private get; }
        public ATC.PacketBase Message { set; private get; }

        public RUDPMessageReceivedEventArgs() : base() { }
    }
}
