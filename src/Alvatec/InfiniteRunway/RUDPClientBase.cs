/*
 * Base for client transports: it holds buffer pools and traffic counters, exposes connection state
 * and compression settings, and raises events for received messages and disconnections. Subclasses
 * override ConnectAsync, Send and Disconnect, which do nothing here.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime;
using System.Threading.Tasks;
using Alvatec.InfiniteRunway.ATC;
using Lidgren.Network;

namespace Alvatec.InfiniteRunway {
	public class RUDPClientBase {
		/// <summary>
		/// Report how many items sit in each pool at the moment of the call.
		/// </summary>
		public int RemainingScratchDataBufferPool { get { return scratchDataBufferPool.Count; } }
		public int RemainingMemoryStreamPool1 { get { return memoryStreamPool1.Count; } }
		public int RemainingMemoryStreamPool2 { get { return memoryStreamPool2.Count; } }

		protected BlockingCollection<byte[]> scratchDataBufferPool;
		protected BlockingCollection<MemoryStream> memoryStreamPool1;
		protected BlockingCollection<MemoryStream> memoryStreamPool2;

		public int MaxDataBufferSizeRequested;
		public int TotalAllocatedDataBuffers;
		public int TotalAllocatedScratchDataBuffers;
		public int TotalAllocatedMemoryStreams;

		public int DataBuffersTake;
		public int DataBuffersPut;
		public bool UseCompression { get; set; }
		public bool UseLZ4Compression { get; set; }
		public bool IsConnected { get; set; }

		/// <summary>
		/// Start with an empty delegate so OnDisconnected and OnMessageReceived can raise them
		/// without checking for subscribers.
		/// </summary>
		public event EventHandler<DisconnectionEventArgs> Disconnected = delegate { };
		public event EventHandler<RUDPMessageReceivedEventArgs> MessageReceived = delegate { };
		public RUDPClientBase() {

			memoryStreamPool1 = new BlockingCollection<MemoryStream>();
			scratchDataBufferPool = new BlockingCollection<byte[]>();
		}

		/// <summary>
		/// The default reports failure without connecting.
		/// </summary>
		public virtual async Task<bool> ConnectAsync(string hostname, int port, int connectionTimeout, int MTU) {
			return false;
		}

		internal virtual void Send(byte[] data, NetDeliveryMethod deliveryMethod = NetDeliveryMethod.ReliableOrdered, int sequenceChannel = 0) { }

		internal virtual void Disconnect() { }

		internal void OnDisconnected(DisconnectionEventArgs disconnectionEventArgs) {
			Disconnected(this, disconnectionEventArgs);
		}

		/// <summary>
		/// Handlers run synchronously on the calling thread, which in ReplayRUDPClient is its
		/// background packet loop.
		/// </summary>
		internal void OnMessageReceived(RUDPMessageReceivedEventArgs messageReceivedEventArgs) {
			MessageReceived(this, messageReceivedEventArgs);
		}
	}
}
