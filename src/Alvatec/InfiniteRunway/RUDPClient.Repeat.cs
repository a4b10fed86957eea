/*
 * Wraps a Lidgren NetClient as a reliable-UDP client. ConnectAsync builds and starts the client on
 * a worker task and registers InternalMessageReceived as its receive callback. It then blocks
 * until a status message sets connectionCompletedEvent, with IsConnected telling whether the
 * connection succeeded. Each data message is LZ4-decoded into a pooled MemoryStream and
 * deserialized into a PacketBase. The packet is raised through OnMessageReceived and the
 * MessageReceived event, and when recording is on it is also pushed to LiveReplaySystem.
 */
using Alvatec.InfiniteRunway.ATC;
using Lidgren.Network;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Concurrent;

namespace Alvatec.InfiniteRunway
{
	public class RUDPMessageReceivedEventArgs : EventArgs
	{
		public RUDPClientBase Client { get; set; }

		public PacketBase Message { get; set; }

        /// <summary>
        /// Holds the received byte length of the message, not the decompressed length.
        /// </summary>
        public int DataSize { get; internal set; }
	}

	public class RUDPClient : RUDPClientBase
	{
		/// <summary>
		/// The empty delegate lets the event be invoked without a null check when nobody has
		/// subscribed.
		/// </summary>
		public event EventHandler<RUDPMessageReceivedEventArgs> MessageReceived = delegate { };

		private NetClient client;
		private NetConnection server;
		private Dictionary<NetConnection, RUDPClient> clients = new Dictionary<NetConnection, RUDPClient>();
		private SynchronizationContext synchronizationContext;
		/// <summary>
		/// Set on both the Connected and the Disconnected status, so the wait in ConnectAsync ends
		/// whether the connection succeeds or fails.
		/// </summary>
		private ManualResetEvent connectionCompletedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Static, so it counts across every instance; ConnectAsync increments it and Disconnect
        /// decrements it.
        /// </summary>
        private static int totalActiveRUDPClients;

		public RUDPClient()
		{
            // A plain SynchronizationContext posts callbacks to the thread pool, so received
            // messages are handled off the calling thread.
            synchronizationContext = new SynchronizationContext();
		}

		protected void InternalMessageReceived(object data)
		{
			// The callback argument is the peer that raised it, and each call reads one queued
			// message from it.
			var server = data as NetPeer;
			var msg = server.ReadMessage();

			switch (msg.MessageType)
			{
				case NetIncomingMessageType.DebugMessage:
				case NetIncomingMessageType.ErrorMessage:
				case NetIncomingMessageType.VerboseDebugMessage:
				case NetIncomingMessageType.WarningMessage:
					// Diagnostic messages are read and then ignored whether or not they mention
					// heartbeats.
					if (msg.ReadString().Contains("Heartbeat"))
						return;
					break;
				case NetIncomingMessageType.StatusChanged:
					var status = (NetConnectionStatus)msg.ReadByte();

					if (status == NetConnectionStatus.Connected)
					{
						IsConnected = true;
                        connectionCompletedEvent.Set();
					}
					else if (status == NetConnectionStatus.Disconnected)
					{
						// OnDisconnected is raised only if the client was connected, so a failed
						// connection attempt just wakes ConnectAsync with IsConnected false.
						if(IsConnected)
                            OnDisconnected(new DisconnectionEventArgs() { Reason = ConnectionClosedReason.NetworkError });

						IsConnected = false;
                        connectionCompletedEvent.Set();
					}

					break;
				case NetIncomingMessageType.Data:
                    ProcessMessage(msg);
					break;
			}
		}

		private readonly int MaxBufferSize = 65536; // Used by thread-safe object pool for MemoryStreams

		public bool EnableRecording { get; set; }

		void ProcessMessage(NetIncomingMessage msg)
		{
			try
			{
				// Records the largest raw message size seen so far.
				MaxDataBufferSizeRequested = Math.Max(MaxDataBufferSizeRequested, msg.LengthBytes);

				if (UseCompression) //  Decompress if necessary
				{
					MemoryStream memoryStream = null;

					if (!memoryStreamPool1.TryTake(out memoryStream))
					{
                        memoryStream = new MemoryStream(MaxBufferSize);
                        TotalAllocatedMemoryStreams++;
                    }

					// Setting the length to the capacity before GetBuffer means a new pooled
					// stream offers the decoder all 65536 bytes.
					memoryStream.SetLength(memoryStream.Capacity);
					memoryStream.Seek(0, SeekOrigin.Begin);

					var outputBuffer = memoryStream.GetBuffer();

					var decompressedLength = LZ4.LZ4Codec.Decode(msg.Data, msg.PositionInBytes, msg.LengthBytes, outputBuffer, 0, outputBuffer.Length, false);                    

					// Trims the stream to the decoded byte count so deserialization reads no
					// leftover bytes from earlier use.
					memoryStream.SetLength(decompressedLength);
					memoryStream.Seek(0, SeekOrigin.Begin);

					DeserializeAndDispatch(msg, memoryStream, decompressedLength);

					memoryStreamPool1.Add(memoryStream);
				}
			}
			catch (Exception ex)
			{
				// Invalid messages may cause FormatException or invalid cast exception
			}
		}

		private void DeserializeAndDispatch(NetIncomingMessage msg, MemoryStream stream, int length)
		{
			var message = Serializer.Deserialize<PacketBase>(stream, length);
			var receivedArgs = new RUDPMessageReceivedEventArgs() { Message = message, DataSize = msg.LengthBytes };
			OnMessageReceived(receivedArgs);
			MessageReceived(this, receivedArgs);

			// Deserialization moved the position, so the stream is rewound before recording reads
			// it.
			stream.Seek(0, SeekOrigin.Begin);

			try
			{
				if(EnableRecording)
				{
					// Passes the decompressed buffer with its decoded length, not the raw network
					// bytes.
					LiveReplaySystem.PushData(false, stream.GetBuffer(), length);
					stream.Seek(0, SeekOrigin.Begin);
				}	
			}

			catch(Exception ex)
			{
				// Ignore recording exceptions
			}
			
		}

		public override async Task<bool> ConnectAsync(string hostname, int port, int connectionTimeout, int MTU)
		{
            totalActiveRUDPClients++;
            connectionCompletedEvent.Reset();

            await Task.Run(() =>
			{
                var config = new NetPeerConfiguration("RenleLix");
				config.ConnectionTimeout = connectionTimeout;
				config.MaximumTransmissionUnit = MTU;

				client = new NetClient(config);
				client.RegisterReceivedCallback(new SendOrPostCallback(InternalMessageReceived), synchronizationContext);

                client.Start();

				server = client.Connect(hostname, port);
			});

            // Blocks the awaiting thread until the receive callback reports Connected or
            // Disconnected.
            connectionCompletedEvent.WaitOne();

            return IsConnected;
		}

		internal override void Send(byte[] data, NetDeliveryMethod deliveryMethod = NetDeliveryMethod.ReliableOrdered, int sequenceChannel = 0)
		{
			if (IsConnected)
			{
				var msg = client.CreateMessage();
				msg.Write(data);

				client.SendMessage(msg, server, deliveryMethod, sequenceChannel);
			}
			else
			{
				throw new Exception("Not connected");
			}
		}

		internal override void Disconnect()
		{
			// Shuts the client down with this reason string; the client is then cleared, so a new
			// ConnectAsync is needed before sending again.
			client.Shutdown("UserDisconnected");
            totalActiveRUDPClients--;
            client = null;
		}
	}
}
