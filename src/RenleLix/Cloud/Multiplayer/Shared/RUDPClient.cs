using System;
using System.Threading;
using System.Threading.Tasks;
using Lidgren.Network;
using System.Collections.Generic;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using System.IO;


namespace RenleLix.Cloud.Multiplayer.Shared
{
    public class RUDPClient : RUDPClientBase
    {
        NetClient client;
        NetConnection server;
        SynchronizationContext synchronizationContext;

        /// <summary>
        /// This hides the base event. Subscribers to RUDPClient.MessageReceived are raised alongside
        /// the base event when a message is dispatched.
        /// </summary>
        public new event EventHandler<RUDPMessageReceivedEventArgs> MessageReceived = delegate { };

        ManualResetEvent connectionCompletedEvent = new ManualResetEvent(false);
        public bool EnableRecording { get; set; }
        Dictionary<NetConnection, RUDPClient> clients = new Dictionary<NetConnection, RUDPClient>();
        /// <summary>
        /// 64 KiB is the size of each pooled decompression stream. A packet that decompresses to
        /// more than this cannot fit.
        /// </summary>
        readonly int MaxBufferSize = 16384 * 4;
        /// <summary>
        /// Constructor
        /// </summary>
        public RUDPClient()
        {
            // A plain SynchronizationContext posts callbacks to the thread pool, so received
            // messages are handled off the caller's thread.
            synchronizationContext = new SynchronizationContext();
        }

        /// <summary>
        /// Internal method that is called when a message has been received via the RUDP message lib.
        /// It checks the message and determines what to do with it before triggering the OnMessageReceived event.
        /// </summary>
        /// <param name="data"></param>
        protected void InternalMessageReceived(object data)
        {
            // This reads one message per callback invocation.
            var msg = (data as NetPeer).ReadMessage();

            switch (msg.MessageType)
            {
                case NetIncomingMessageType.Error:
                    break;
                case NetIncomingMessageType.Data:
                    ProcessMessage(msg);
                    break;
                case NetIncomingMessageType.StatusChanged:
                    switch ((NetConnectionStatus)msg.ReadByte())
                    {
                        case NetConnectionStatus.Connected:
                            IsConnected = true;
                            connectionCompletedEvent.Set();
                            break;
                        case NetConnectionStatus.Disconnected:
                            // Disconnected is raised only when dropping from an established
                            // connection, not for a failed connect attempt.
                            if (IsConnected)
                                OnDisconnected(new DisconnectionEventArgs() {  Reason = ConnectionClosedReason.NetworkError });
                            IsConnected = false;
                            // Also releases ConnectAsync's wait, so a failed connection returns
                            // false instead of blocking.
                            connectionCompletedEvent.Set();
                            break;
                    }
                    break;
                case NetIncomingMessageType.DebugMessage:
                case NetIncomingMessageType.VerboseDebugMessage:
                case NetIncomingMessageType.WarningMessage:
                case NetIncomingMessageType.ErrorMessage:
                    // The text is read so the message is consumed, but the value is discarded.
                    msg.ReadString();
                    break;
            }
        }




        /// <summary>
        /// Processes an incoming message, reading its contents.
        /// </summary>
        /// <param name="msg"></param>
        private void ProcessMessage(NetIncomingMessage msg)
        {
            try
            {
                MaxDataBufferSizeRequested = Math.Max(MaxDataBufferSizeRequested, msg.LengthBytes);
                // Only compressed payloads are handled. When UseCompression is false, data
                // messages are ignored.
                if (UseCompression)
                {
                    MemoryStream memoryStream = null;
                    if (!memoryStreamPool1.TryTake(out memoryStream))
                    {
                        memoryStream = new MemoryStream(MaxBufferSize);
                        TotalAllocatedMemoryStreams++;
                    }

                    // The length is set to the full capacity so GetBuffer exposes the whole array
                    // as the decode target.
                    memoryStream.SetLength(memoryStream.Capacity);
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    var underlyingMemoryStreamArray = memoryStream.GetBuffer();

    
                    // Decodes the LZ4 data starting from the current read position. The output is
                    // limited to the buffer length.
                    int lenDecompressed = LZ4.LZ4Codec.Decode(msg.Data, msg.PositionInBytes, msg.LengthBytes, underlyingMemoryStreamArray, 0, underlyingMemoryStreamArray.Length);

                    memoryStream.SetLength(lenDecompressed);
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    DeserializeAndDispatch(msg, memoryStream, lenDecompressed);

                    // The stream is returned to the pool only on success. If an exception occurs,
                    // it is dropped and a new one will be allocated later.
                    memoryStreamPool1.Add(memoryStream);

                }
            }
            catch (Exception)
            {
                // Problems!
            }
        }

        private void DeserializeAndDispatch(NetIncomingMessage msg, MemoryStream stream, int length)
        {
            PacketBase message = Serializer.Deserialize<PacketBase>(stream,length);
            var receivedArgs = new RUDPMessageReceivedEventArgs { Message = message, DataSize = msg.LengthBytes };
            OnMessageReceived(receivedArgs);
            MessageReceived(this, receivedArgs);
            // The stream is rewound after dispatch so recording starts from the beginning of the
            // decompressed bytes.
            stream.Seek(0, SeekOrigin.Begin);

            try
            {
                if(EnableRecording)
                {
                    // Pushes the raw decompressed bytes. GetBuffer may be longer than length, so
                    // length bounds the data.
                    LiveReplaySystem.PushData(false, stream.GetBuffer(), length);

                    stream.Seek(0, SeekOrigin.Begin);
                }
            }catch
            {

            }
        }

        static int totalActiveRUDPClients;
        /// <summary>
        /// Asynchronously connects to a server.
        /// </summary>
        /// <param name="hostname">Hostname of the server to connect to.</param>
        /// <param name="port">Port of the server to connect to.</param>
        /// <param name="connectionTimeout">How long to try before timing out (seconds).</param>
        /// <returns></returns>
        public override async Task<bool> ConnectAsync(string hostname, int port, int connectionTimeout, int MTU)
        {

            totalActiveRUDPClients++;
            connectionCompletedEvent.Reset();
            // The connect call only starts the handshake. Completion arrives through the
            // StatusChanged callback.
            await Task.Run(() =>
            {
                var peerConfig = new NetPeerConfiguration("RenleLix");
                peerConfig.ConnectionTimeout = connectionTimeout;
                peerConfig.MaximumTransmissionUnit = MTU;
                client = new NetClient(peerConfig);
                client.RegisterReceivedCallback(new SendOrPostCallback(InternalMessageReceived), synchronizationContext);
                client.Start();

                server = client.Connect(hostname, port);

            });
            // Blocks the calling thread until the callback signals either Connected or
            // Disconnected. The event is reset at the start of each connect attempt.
            connectionCompletedEvent.WaitOne();

            return IsConnected;

        }

        /// <summary>
        /// Sends data to the server.
        /// </summary>
        /// <param name="data">The data to send.</param>
        public override void Send(byte[] data, NetDeliveryMethod deliveryMethod = NetDeliveryMethod.ReliableOrdered, int sequenceChannel = 0)
        {
            // Throws if not connected rather than queueing data.
            if (IsConnected)
            {
                var msg = client.CreateMessage();
                msg.Write(data);
                client.SendMessage(msg, server, deliveryMethod, sequenceChannel);

            }
            else
                throw new Exception("Not connected");
        }

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        public override void Disconnect()
        {
            // After this call client is null, so calling Send or Disconnect again will throw.
            client.Shutdown("UserDisconnected");
            totalActiveRUDPClients--;
            client = null;
        }
    }
}
