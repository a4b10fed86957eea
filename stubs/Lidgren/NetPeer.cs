// Stands in for Lidgren.Network's NetPeer: a UDP socket, connect handshake, heartbeats, timeouts and the received queue.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("InfiniteRunway.Tests")]

namespace Lidgren.Network
{
    public class NetPeer
    {
        internal const byte ConnectType = 1, ConnectResponseType = 2, DataType = 3, AckType = 4, DisconnectType = 5, PingType = 6;
        internal const double ResendSeconds = 0.1;
        const double PingSeconds = 1, ConnectRetrySeconds = 0.5;

        /// <summary>
        /// Test hook: this many of the next data datagrams are dropped instead of sent.
        /// </summary>
        internal int DropNextDataDatagrams;

        internal bool AcceptsIncoming;

        readonly object sync = new object();
        readonly Dictionary<IPEndPoint, NetConnection> connections = new Dictionary<IPEndPoint, NetConnection>();
        readonly ConcurrentQueue<NetIncomingMessage> received = new ConcurrentQueue<NetIncomingMessage>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        Socket socket;
        Thread thread;
        volatile bool running;
        SendOrPostCallback receivedCallback;
        SynchronizationContext callbackContext;

        public NetPeer(NetPeerConfiguration config)
        {
            Configuration = config;
        }

        public NetPeerConfiguration Configuration { get; private set; }

        /// <summary>
        /// The local UDP port the peer is bound to (after Start).
        /// </summary>
        public int Port { get { return ((IPEndPoint)socket.LocalEndPoint).Port; } }

        internal double Now { get { return clock.Elapsed.TotalSeconds; } }

        /// <summary>
        /// The callback is posted, with this peer as its state, once for every message queued.
        /// </summary>
        public void RegisterReceivedCallback(SendOrPostCallback callback, SynchronizationContext syncContext)
        {
            receivedCallback = callback;
            // Without a context, the callback is posted to a plain SynchronizationContext, on the
            // thread pool; Lidgren uses SynchronizationContext.Current and throws if that is null.
            // Registering again replaces the callback, where Lidgren keeps them all.
            callbackContext = syncContext ?? new SynchronizationContext();
        }

        public void Start()
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Any, Configuration.Port));
            running = true;
            thread = new Thread(Run) { IsBackground = true, Name = "NetPeer" };
            thread.Start();
        }

        public NetConnection Connect(string host, int port)
        {
            var address = Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            // Connecting again to the same endpoint replaces the entry here; Lidgren throws a
            // NetException for an endpoint already connected.
            var connection = new NetConnection(this, new IPEndPoint(address, port)) { Status = NetConnectionStatus.InitiatedConnect };
            lock (sync)
            {
                connections[connection.EndPoint] = connection;
                SendConnect(connection);
            }
            return connection;
        }

        public NetOutgoingMessage CreateMessage()
        {
            return new NetOutgoingMessage();
        }

        /// <summary>
        /// Sends nothing unless the connection is Connected.
        /// </summary>
        public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method, int sequenceChannel)
        {
            lock (sync)
            {
                // Returns nothing and checks neither the channel number nor its use with
                // Unreliable or ReliableUnordered; Lidgren's SendMessage returns a NetSendResult
                // and rejects channels out of range, or other than 0 for those methods.
                if (recipient.Status == NetConnectionStatus.Connected)
                    recipient.SendData((byte)((int)method + sequenceChannel), msg.Buffer.ToArray());
            }
        }

        public NetIncomingMessage ReadMessage()
        {
            return received.TryDequeue(out var msg) ? msg : null;
        }

        /// <summary>
        /// Tells every connection goodbye and closes the socket. No status change is queued locally.
        /// </summary>
        public void Shutdown(string reason)
        {
            lock (sync)
            {
                foreach (var connection in connections.Values)
                    Send(connection, Message(DisconnectType, reason));
                connections.Clear();
                running = false;
            }
            // Waits for the receive thread and closes the socket before returning; Lidgren's
            // Shutdown only requests it and leaves the work to its network thread.
            if (Thread.CurrentThread != thread)
                thread.Join();
            socket.Close();
        }

        static byte[] Message(byte type, string text)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(type);
            writer.Write(text);
            return stream.ToArray();
        }

        void SendConnect(NetConnection connection)
        {
            Send(connection, Message(ConnectType, Configuration.AppIdentifier));
        }

        internal void Send(NetConnection connection, byte[] datagram)
        {
            connection.LastSent = Now;
            if (datagram[0] == DataType && DropNextDataDatagrams > 0)
            {
                DropNextDataDatagrams--;
                return;
            }
            try
            {
                socket.SendTo(datagram, connection.EndPoint);
            }
            catch (SocketException)
            {
                // Unreachable for now: heartbeats and the timeout decide.
            }
        }

        internal void Deliver(NetConnection connection, byte[] payload)
        {
            Enqueue(new NetIncomingMessage(NetIncomingMessageType.Data, payload, connection));
        }

        void Enqueue(NetIncomingMessage msg)
        {
            received.Enqueue(msg);
            if (receivedCallback != null)
                callbackContext.Post(receivedCallback, this);
        }

        void SetStatus(NetConnection connection, NetConnectionStatus status, string reason)
        {
            connection.Status = status;
            var text = Message((byte)status, reason);
            Enqueue(new NetIncomingMessage(NetIncomingMessageType.StatusChanged, text, connection));
        }

        void Drop(NetConnection connection, string reason)
        {
            connections.Remove(connection.EndPoint);
            SetStatus(connection, NetConnectionStatus.Disconnected, reason);
        }

        void Run()
        {
            var buffer = new byte[65536];
            while (running)
            {
                try
                {
                    if (socket.Poll(10000, SelectMode.SelectRead))
                    {
                        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        int length = socket.ReceiveFrom(buffer, ref from);
                        lock (sync)
                        {
                            if (running)
                                Receive((IPEndPoint)from, new BinaryReader(new MemoryStream(buffer, 0, length)), length);
                        }
                    }
                }
                catch (SocketException)
                {
                }
                catch (EndOfStreamException)
                {
                    // A datagram too short for its type is ignored.
                }
                lock (sync)
                {
                    if (running)
                        Heartbeat();
                }
            }
        }

        void Receive(IPEndPoint from, BinaryReader reader, int length)
        {
            byte type = reader.ReadByte();
            connections.TryGetValue(from, out var connection);
            if (type == ConnectType)
            {
                if (!AcceptsIncoming || reader.ReadString() != Configuration.AppIdentifier)
                    return;
                if (connection == null)
                {
                    connection = new NetConnection(this, from);
                    connections[from] = connection;
                    // The accepting side is Connected at the first connect datagram; in Lidgren it
                    // passes through RespondedConnect and is Connected only after the remote's
                    // ConnectionEstablished message.
                    SetStatus(connection, NetConnectionStatus.Connected, "Connected");
                }
                // Answered every time, as the earlier answer may have been lost.
                Send(connection, new byte[] { ConnectResponseType });
            }
            if (connection == null)
                return;
            connection.LastHeard = Now;
            if (type == ConnectResponseType && connection.Status == NetConnectionStatus.InitiatedConnect)
                SetStatus(connection, NetConnectionStatus.Connected, "Connected");
            else if (type == DisconnectType)
                Drop(connection, reader.ReadString());
            else if (connection.Status != NetConnectionStatus.Connected)
                return;
            else if (type == DataType)
                connection.ReceiveData(reader.ReadByte(), reader.ReadInt32(), reader.ReadBytes(length - 6));
            else if (type == AckType)
                connection.ReceiveAck(reader.ReadByte(), reader.ReadInt32());
        }

        void Heartbeat()
        {
            double now = Now;
            foreach (var connection in connections.Values.ToList())
            {
                if (now - connection.LastHeard > Configuration.ConnectionTimeout)
                    Drop(connection, connection.Status == NetConnectionStatus.Connected ? "Connection timed out" : "Failed to establish connection");
                else if (connection.Status == NetConnectionStatus.InitiatedConnect)
                {
                    if (now - connection.LastSent > ConnectRetrySeconds)
                        SendConnect(connection);
                }
                else
                {
                    connection.Resend(now);
                    if (now - connection.LastSent > PingSeconds)
                        Send(connection, new byte[] { PingType });
                }
            }
        }
    }
}
