using System;
using System.Collections.Concurrent;
using Lidgren.Network;
using Alvatec.InfiniteRunway.ATC;
using System.Threading.Tasks;
using System.IO;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// Reliable UDP client.
    /// Allows sending and receiving messages of arbitrary types.
    /// </summary>
    public class RUDPClientBase
    {
        /// <summary>
        /// For debug and memory optimization purposes, this is how many bytes is required for our scratch buffers.
        /// </summary>
        public int MaxDataBufferSizeRequested;

        /// <summary>
        /// How many scratch or chunk data buffers have been created up till now. For debugging purposes.
        /// </summary>
        public int TotalAllocatedDataBuffers;

        /// <summary>
        /// How many scratch buffers have been created.
        /// </summary>
        public int TotalAllocatedScratchDataBuffers;

        /// <summary>
        /// How many memory streams have been created.
        /// </summary>
        public int TotalAllocatedMemoryStreams;

        /// <summary>
        /// Counters for pool take and put operations, kept for diagnostics.
        /// </summary>
        public int DataBuffersTake;
        public int DataBuffersPut;

        /// <summary>
        /// How many data buffers are available in the stack, so that we don't have to bother the GC
        /// </summary>
        public int RemainingScratchDataBufferPool { get { return scratchDataBufferPool.Count; } }

        /// <summary>
        /// How many memory streams are available in the pool, so that we don't have to bother the GC
        /// </summary>
        public int RemainingMemoryStreamPool1 { get { return memoryStreamPool1.Count; } }

        /// <summary>
        /// How many memory streams are available in the pool, so that we don't have to bother the GC
        /// </summary>
        public int RemainingMemoryStreamPool2 { get { return memoryStreamPool2.Count; } }

        /// <summary>
        /// Pools let buffers and streams be reused across messages. BlockingCollection makes Add
        /// and TryTake safe across threads.
        /// </summary>
        protected BlockingCollection<byte[]> scratchDataBufferPool;
        protected BlockingCollection<MemoryStream> memoryStreamPool1;
        protected BlockingCollection<MemoryStream> memoryStreamPool2;
        public bool UseCompression { get; set; }

        public bool UseLZ4Compression { get; set; }

        /// <summary>
        /// Whether or not the client is connected.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Triggered when the client is disconnected.
        /// </summary>
        public event EventHandler<DisconnectionEventArgs> Disconnected = delegate { };

        /// <summary>
        /// Triggered when a message is received by the client.
        /// </summary>
        public event EventHandler<RUDPMessageReceivedEventArgs> MessageReceived = delegate { };

        /// <summary>
        /// Constructor
        /// </summary>
        public RUDPClientBase()
        {
            this.memoryStreamPool1 = new BlockingCollection<MemoryStream>();
            this.memoryStreamPool2 = new BlockingCollection<MemoryStream>();
            this.scratchDataBufferPool = new BlockingCollection<byte[]>();
        }

        /// <summary>
        /// Sends data to the server.
        /// </summary>
        /// <param name="data">The data to send.</param>
        public virtual void Send(byte[] data, NetDeliveryMethod deliveryMethod = NetDeliveryMethod.ReliableOrdered, int sequenceChannel = 0)
        {

        }

        /// <summary>
        /// Disconnects the server.
        /// </summary>
        public virtual void Disconnect()
        {

        }

        /// <summary>
        /// Triggers the Disconnect event.
        /// </summary>
        /// <param name="disconnectionEventArgs"></param>
        protected void OnDisconnected(DisconnectionEventArgs disconnectionEventArgs)
        {
            // The event is initialised to an empty delegate, so invoking it never throws on null.
            Disconnected(this, disconnectionEventArgs);
        }

        /// <summary>
        /// Triggers the Message Received event.
        /// </summary>
        /// <param name="messageReceivedEventArgs"></param>
        protected void OnMessageReceived(RUDPMessageReceivedEventArgs messageReceivedEventArgs)
        {
            MessageReceived(this, messageReceivedEventArgs);
        }

        /// <summary>
        /// The base class does not connect and always returns false.
        /// </summary>
        public virtual async Task<bool> ConnectAsync(string hostname, int port, int connectionTimeout, int MTU)
        {
            return false;
        }
    }

    public class RUDPMessageReceivedEventArgs : EventArgs
    {
        public RUDPClientBase Client { get; set; }
        public PacketBase Message { get; set; }
        public int DataSize { get; internal set; }
    }
}
