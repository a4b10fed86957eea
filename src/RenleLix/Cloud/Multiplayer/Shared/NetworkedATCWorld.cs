/*
 * Keeps one client connection to a multiplayer ATC server and turns its traffic into events.
 * Connect starts a background task that creates a reliable-UDP client (or a replay client reading
 * a file) and a sender thread, and once connected it announces the local Entity. Incoming data
 * arrives through udpClient_MessageReceived or the length-prefixed TCP reader and ends in
 * ProcessMessage, which passes each packet type to Entity and raises the matching event. Outgoing
 * packets go through SendPacketAsync into a concurrent queue that SenderThread drains every 16 ms,
 * serialising with protobuf and picking a delivery method. ConnectionState gates both directions,
 * Disconnect tears down whichever transport is present, and byte counters from both paths are
 * rolled into per-second rates by UpdateCounters.
 */
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.ATC;
using LZ4;
using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Timers;
using System.Threading.Tasks;
using Timer = System.Timers.Timer;
using System.Threading;
using Lidgren.Network;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    /// <summary>
    /// Reasons carried by Disconnected. Within this class, a read or send failure reports
    /// NetworkError and a server DisconnectionPacket reports UserDisconnected; any other value
    /// comes from the transport's own Disconnected event and is forwarded unchanged.
    /// </summary>
    public enum ConnectionClosedReason
    {
        ConnectionError,
        Timeout,
        NetworkError,
        UserDisconnected,
        IFAFSRequired,
        BadHashCode,
        VersionNotCompatible,
        BannedUser,
        BannedIPAddress,
        ServerFull,
        NotInSharedMap,
        MapMismatched,
        InvalidUsername
    }

    /// <summary>
    /// A struct, so each handler receives its own copy of the reason.
    /// </summary>
    public struct DisconnectionEventArgs
    {
        public ConnectionClosedReason Reason;
    }


    public partial class NetworkedATCWorld : IDisposable
    {
        public int Index { get; set; }
        /// <summary>
        /// Running totals since construction. The receive path and the sender thread update them
        /// with plain += and no lock or Interlocked.
        /// </summary>
        private int totalBytesSent = 0;
        private int totalBytesReceived = 0;
        private int totalPacketsSent = 0;
        private int totalPacketsReceived = 0;
        private int bytesSentPerSec = 0;
        private int bytesReceivedPerSec = 0;
        /// <summary>
        /// The two temp counters hold bytes counted since the last rollover in UpdateCounters. The
        /// per-second fields hold the value they had at that rollover.
        /// </summary>
        private int tempReceivedBytes = 0;
        private int tempSentBytes = 0;
        /// <summary>
        /// Counts only protobuf deserialisation failures in ProcessPacket; bad raw position reports
        /// are skipped without being counted.
        /// </summary>
        private int totalReceptionErrors = 0;
        public int TotalBytesSent { get { return totalBytesSent; } }
        public int TotalBytesReceived { get { return totalBytesReceived; } }
        public int TotalPacketsSent { get { return totalPacketsSent; } }
        public int TotalPacketsReceived { get { return totalPacketsReceived; } }
        public int BytesSentPerSec { get { return bytesSentPerSec; } }
        public int BytesReceivedPerSec { get { return bytesReceivedPerSec; } }
        public int TempReceivedBytes { get { return tempReceivedBytes; } }
        public int TempSentBytes { get { return tempSentBytes; } }
        public int TotalReceptionErrors { get { return totalReceptionErrors; } }
        /// <summary>
        /// Set once in the constructor. It is passed to the live RUDP client, and while it is true
        /// every UDP send is also pushed to LiveReplaySystem.
        /// </summary>
        public bool EnableRecording { get; }

        /// <summary>
        /// Every event starts with an empty delegate, so it can be raised without a null check.
        /// Handlers run synchronously on whichever thread raises them: a receive callback, the
        /// background read task or the sender thread.
        /// </summary>
        public event EventHandler ConnectionStarted = delegate { };
        public event EventHandler ConnectionEstablished = delegate { };
        public event EventHandler ConnectionFailed = delegate { };
        public event EventHandler<DisconnectionEventArgs> Disconnected = delegate { };
        public event EventHandler<WelcomePacketReceivedEventArgs> WelcomePacketReceived = delegate { };
        public event EventHandler<DisconnectionPacketReceivedEventArgs> DisconnectionPacketReceived = delegate { };
        public event EventHandler<ATCMessageReceivedEventArgs> MessageReceived = delegate { };
        public event EventHandler<ATCMessageReceivedEventArgs> MessageSent = delegate { };
        public event EventHandler<PositionReportEventArgs> PositionReportReceived = delegate { };
        public event EventHandler<PositionReportListEventArgs> PositionReportListReceived = delegate { };
        public event EventHandler<CallSignUpdateEventArgs> CallSignUpdateReceived = delegate { };
        public event EventHandler<UsernameUpdateEventArgs> UsernameUpdateReceived = delegate { };
        public event EventHandler<AircraftStateUpdateListEventArgs> AircraftStateUpdateListReceived = delegate { };
        public event EventHandler<ActiveATCListEventArgs> ActiveATCListReceived = delegate { };
        public event EventHandler<CurrentFrequenciesChangedEventArgs> CurrentFrequenciesChanged = delegate { };
        public event EventHandler<ATCFrequencyTuningConfirmationEventArgs> ATCFrequencyTuningConfirmationReceived = delegate { };
        public event EventHandler<DisconnectedEntitiesListEventArgs> DisconnectedEntitiesListReceived = delegate { };
        public event EventHandler<EntityInfoUpdateListEventArgs> EntityInfoUpdateListReceived = delegate { };
        public event EventHandler<PongReceivedEventArgs> PongReceived = delegate { };
        public event EventHandler<WeatherUpdateReceivedEventArgs> WeatherUpdateReceived = delegate { };
        public event EventHandler<LiveStatisticsReceivedEventArgs> LiveStatisticsReceived = delegate { };
        public event EventHandler<TextMessageReceivedEventArgs> TextMessageReceived = delegate { };
        public event EventHandler<SystemBroadcastMessageReceivedEventArgs> SystemBroadcastMessageReceived = delegate { };
        public event EventHandler<FlightStripsUpdateReceivedEventArgs> FlightStripsUpdateReceived = delegate { };
        public event EventHandler<ServerStatisticsReceivedEventArgs> ServerStatisticsReceived = delegate { };
        public event EventHandler<DisciplinaryActionNotificationEventArgs> DisciplinaryActionNotificationReceived = delegate { };

        /// <summary>
        /// 500 KB receive buffer for the TCP path. ReadBytes rejects frames longer than this and
        /// always fills from offset 0, so each read overwrites the previous one.
        /// </summary>
        private byte[] buffer = new byte[1024 * 500];
        /// <summary>
        /// Points at the most recently constructed instance; Dispose sets it back to null.
        /// </summary>
        private static NetworkedATCWorld instance;
        /// <summary>
        /// Initial capacity of a newly created pooled stream. A longer report still fits, because
        /// SetLength grows the stream.
        /// </summary>
        private readonly int MaxBufferSize = 2048;
        private WorldEntity entity;
        /// <summary>
        /// TCP transport. SendPacketAsyncInternal uses it whenever client is non-null, and
        /// Disconnect closes it only when no UDP client exists.
        /// </summary>
        private TcpClient client;
        private NetworkStream networkStream;
        /// <summary>
        /// Filled by SendPacketAsync from any thread and drained only by SenderThread.
        /// </summary>
        private ConcurrentQueue<PacketBase> packetQueue = new ConcurrentQueue<PacketBase>();
        private Thread senderThread;
        /// <summary>
        /// Loop flag for SenderThread. Clearing it stops the loop after the current pass and sleep.
        /// </summary>
        private bool senderThreadActive = false;
        private Dictionary<string, string> ATISReceived = new Dictionary<string, string>();
        private System.Threading.ReaderWriterLockSlim networkLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Pool of MemoryStreams reused to decode raw position reports. TryTake never blocks: when
        /// the pool is empty a new stream is made, and every stream is added back after use, so the
        /// pool grows to the most streams needed by one list.
        /// </summary>
        protected BlockingCollection<MemoryStream> memoryStreamPool1;
        /// <summary>
        /// Largest raw report length seen so far; it only ever grows.
        /// </summary>
        protected int MaxDataBufferSizeRequested;
        private Stopwatch dataCountStopwatch = Stopwatch.StartNew();
        public static NetworkedATCWorld Instance { get { return instance; } }

        public ConnectionState ConnectionState { get; set; }
        /// <summary>
        /// The setter also publishes the entity to ATCUtilities.CurrentAirplaneEntity. That value
        /// becomes null when the entity is not an AirplaneEntity.
        /// </summary>
        public WorldEntity Entity
        {
            get { return entity; }
            set
            {
                entity = value;
                ATCUtilities.CurrentAirplaneEntity = entity as AirplaneEntity;
            }
        }

        /// <summary>
        /// Registers this object as Instance and starts Offline. The stream pool starts empty.
        /// </summary>
        public NetworkedATCWorld(bool enableRecording = false)
        {
            EnableRecording = enableRecording;
            instance = this;
            ConnectionState = ConnectionState.Offline;
            memoryStreamPool1 = new BlockingCollection<MemoryStream>();
        }

        /// <summary>
        /// Shorthand with fixed defaults: port 10100, UDP, 60 s timeout, compression on, MTU 1408,
        /// no replay file. The inner call is not awaited, so the caller learns the outcome only
        /// through events and ConnectionState.
        /// </summary>
        public async Task Connect(string hostname)
        {
            Connect(hostname, 10100, ConnectionProtocol.UDP, 60, true, 1408, "");
        }

        /// <summary>
        /// Returns once the Task.Run is scheduled, before the attempt finishes. Success shows as
        /// ConnectionState Online, failure as ConnectionFailed, and ConnectionEstablished follows
        /// later with the WelcomePacket. protocol is only stored in Protocol: the body always
        /// creates an RUDP or replay client.
        /// </summary>
        public async Task Connect(string hostname, int port,
            ConnectionProtocol protocol = ConnectionProtocol.TCP,
            int timeout = 60,
            bool useCompression = false,
            int mtu = 1408,
            string replayFile = "")
        {
            Task.Run(async () =>
            {
                try
                {
                    // Settings are stored before the attempt so that ProcessPacket and callers see
                    // the values of this connection.
                    UseCompression = useCompression;
                    Protocol = protocol;
                    Hostname = hostname;
                    Port = port;
                    ConnectionStarted(this, EventArgs.Empty);
                    ConnectionState = ConnectionState.Connecting;

                    // Only live mode starts the sender thread. In replay mode nothing queued
                    // through SendPacketAsync is transmitted.
                    if (string.IsNullOrEmpty(replayFile))
                    {
                        UDPClient = new RUDPClient()
                        {
                            EnableRecording = EnableRecording
                        };
                        // The flag is set before Start so the loop does not exit on its first
                        // check.
                        senderThreadActive = true;
                        senderThread = new Thread(SenderThread);
                        senderThread.Start();
                    }
                    else
                    {
                        UDPClient = new ReplayRUDPClient(replayFile);
                    }

                    // Subscribed before connecting, so a drop during the attempt still reaches
                    // Disconnect, which acts because the state is Connecting rather than Offline.
                    UDPClient.Disconnected += udpClient_Disconnected;
                    UDPClient.UseCompression = useCompression;

                    // A timeout of 0 means the 60 s default; other values, negative ones included,
                    // are passed on as given.
                    if (timeout == 0)
                        timeout = 60;
                    await UDPClient.ConnectAsync(hostname, port, timeout, mtu);
                    if (UDPClient.IsConnected)
                    {
                        // Incoming messages are wired up only after a successful connect.
                        UDPClient.MessageReceived += udpClient_MessageReceived;
                        ConnectionState = ConnectionState.Online;

                        // Announces the local entity as the first packet. The state is set to
                        // Online just above and must stay in that order, because the sender thread
                        // drops packets while the state is not Online. Entity should be assigned
                        // before Connect, since this packet carries whatever it holds now.
                        EntityInfoUpdateList packet = new EntityInfoUpdateList();
                        packet.Entities = new WorldEntity[] { Entity };
                        SendPacketAsync(packet);
                    }
                    else
                    {
                        // Failed attempt: stop the sender loop, drop the client and raise
                        // ConnectionFailed. Handlers still see the Connecting state, because
                        // Offline is set afterwards.
                        senderThreadActive = false;
                        DisposeUDPClient();
                        ConnectionFailed(this, EventArgs.Empty);
                        ConnectionState = ConnectionState.Offline;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one thrown by a ConnectionStarted or
                    // ConnectionFailed handler above, gets the same cleanup as a failed connect.
                    StopDataCounterTimer();
                    senderThreadActive = false;

                    DisposeUDPClient();
                    ConnectionFailed(this, EventArgs.Empty);
                    ConnectionState = ConnectionState.Offline;
                }
            });
            
        }

        /// <summary>
        /// Unsubscribing before Disconnect() keeps any Disconnected event raised by the client's
        /// own shutdown from calling back into this class.
        /// </summary>
        private void DisposeUDPClient()
        {
            if (UDPClient != null)
            {
                UDPClient.Disconnected -= udpClient_Disconnected;
                UDPClient.MessageReceived -= udpClient_MessageReceived;
                UDPClient.Disconnect();
                UDPClient = null;
            }
        }

        private void udpClient_Disconnected(object sender, DisconnectionEventArgs e)
        {
            Disconnect(e.Reason);
        }

        /// <summary>
        /// The transport delivers a packet that is already decoded, so this path only counts the
        /// bytes and dispatches.
        /// </summary>
        private void udpClient_MessageReceived(object sender, RUDPMessageReceivedEventArgs e)
        {
            CountReceivedData(e.DataSize);
            ProcessMessage(e.Message);
        }

        /// <summary>
        /// Reads bytes from the network stream.
        /// </summary>
        private void ReadBytes(NetworkStream networkStream, int incomingDataSize)
        {
            // Read may return fewer bytes than asked, so it loops until the count is met. A return
            // of 0 means the peer closed the stream and becomes EndOfStreamException. The data
            // always lands at the start of buffer.
            if (incomingDataSize < 0 || incomingDataSize > buffer.Length)
                throw new InvalidDataException("Incoming data size is out of range.");
            int leftBytes = incomingDataSize;
            int readBytes = 0;
            var offset = 0;
            while (leftBytes != 0)
            {
                readBytes = networkStream.Read(buffer, offset, leftBytes);
                if (readBytes <= 0)
                    throw new EndOfStreamException();
                offset += readBytes;
                leftBytes -= readBytes;
            }
        }

        /// <summary>
        /// Frame format: a 4-byte length in the machine's byte order from BitConverter, then that
        /// many payload bytes. For example, with little-endian order, prefix bytes 2C 01 00 00 give
        /// 300, and the next 300 bytes are read. Any exception, including a length out of range,
        /// ends the loop with a NetworkError disconnect.
        /// </summary>
        private void ReadNetworkData(NetworkStream networkStream)
        {
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        ReadBytes(networkStream, 4);
                        int l = BitConverter.ToInt32(buffer, 0);
                        // This read overwrites the length prefix at offset 0, so the payload
                        // starts at buffer[0] for ProcessPacket.
                        ReadBytes(networkStream, l);
                        ProcessPacket(l);
                    }
                }
                catch (Exception ex)
                {
                    Disconnect(ConnectionClosedReason.NetworkError);
                }
            });

        }

        
        /// <summary>
        /// Copies the first totalSize bytes of buffer into a new stream, so the next frame can
        /// reuse buffer, and decompresses it first when UseCompression is on. If deserialisation
        /// fails, the error is counted and null goes on to ProcessMessage, which then only counts
        /// the packet.
        /// </summary>
        private void ProcessPacket(int totalSize)
        {   
            CountReceivedData(totalSize);
            MemoryStream packetStream = null;
            //see if compression is on, if so we need to decompress first
            var readStream = new MemoryStream();
            readStream.Write(buffer, 0, totalSize);
            readStream.Seek(0, SeekOrigin.Begin);
            if (UseCompression)
            {
                packetStream = CompressionUtils.Decompress(readStream);
                readStream.Dispose();
            }
            else
            {
                packetStream = readStream;
            }

            PacketBase type = null;
            try
            {

                // ProcessMessage dispatches on the runtime type of the object returned here.
                type = Serializer.Deserialize<PacketBase>(packetStream, 0);
            }
            catch (Exception e)
            {
                totalReceptionErrors++;
            }
            ProcessMessage(type);
        }

        /// <summary>
        /// Counts every call, null included. It ignores null packets and anything arriving while
        /// Offline, so nothing is dispatched after Disconnect. The first matching type test wins,
        /// and unknown types are counted but not acted on. Entity must be set for messages, ATC
        /// lists and every kind of position report.
        /// </summary>
        private void ProcessMessage(PacketBase message)
        {
            this.totalPacketsReceived++;
            if (message != null && ConnectionState != ConnectionState.Offline)
            {
                if (message is MessageBase tm)
                {
                    //in case of ATIS, update the texts
                    if (tm is ATISMessage atm)
                    {
                        // ATIS text is written to the local entity's flight strip as
                        // name/information/text. The text is lower-cased and each "//" becomes a
                        // space, so "A//B" becomes "a b".
                        var fs = ATCFlightStripsManager.GetFlightStrip(entity.ID);
                        if (fs != null)
                        {
                            fs.SetState(EntityState.ATISInformation, $"{atm.FrequencyEntity.Name}/{atm.Information}/{atm.ToString().ToLower().Replace("//", " ")}");
                        }
                    }

                    Entity.OnReceiveMessage(tm);
                    MessageReceived(this, new ATCMessageReceivedEventArgs() { Message = tm });
                }
                else if (message is WelcomePacket wp)
                {
                    var idAssigned = Index;
                    
                    // A malformed version string makes Version.Parse throw before the state change
                    // and both events, so that welcome is not reported.
                    ProtocolVersion = Version.Parse(wp.ProtocolVersion);

                    // ConnectionEstablished is raised here on the server's welcome, not when the
                    // transport connects.
                    ConnectionState = ConnectionState.Online;
                    ConnectionEstablished(this, EventArgs.Empty);
                    WelcomePacketReceived(this, new WelcomePacketReceivedEventArgs() { Packet = wp });
                }
                else if (message is DisconnectionPacket dp)
                {
                    // The server's own reason and message go out first. The local teardown then
                    // always reports UserDisconnected.
                    DisconnectionPacketReceived(this, new DisconnectionPacketReceivedEventArgs()
                    {
                        Reason = dp.Reason,
                        Message = dp.Message
                    });
                    Disconnect(ConnectionClosedReason.UserDisconnected);
                }
                else if (message is PositionReportList prl)
                {
                    // Entity receives the packet as it arrived. Only the event replaces a null
                    // Reports array with an empty one.
                    Entity.OnPositionReportListReceived(prl);
                    PositionReportListReceived(this, new PositionReportListEventArgs()
                    {
                        Reports = prl.Reports != null ? prl.Reports : new PositionReport[] { },
                        ReceivedTime = DateTime.UtcNow
                    });
                }
                else if (message is CallSignUpdate csu)
                {
                    CallSignUpdateReceived(this, new CallSignUpdateEventArgs() { CallSignUpdate = csu });
                }
                else if (message is UsernameUpdate uu)
                {
                    UsernameUpdateReceived(this, new UsernameUpdateEventArgs() { UsernameUpdate = uu });
                }
                else if (message is RawPositionReportList raw)
                {
                    //convert these raw reports to reports
                    var list = new List<PositionReport>();
                    // Each raw report holds the protobuf bytes of one PositionReport and is
                    // decoded on its own, so a bad report is skipped without losing the others.
                    // raw.Reports must not be null here.
                    foreach (var raw_report in raw.Reports)
                    {
                        MemoryStream stream = null;
                        if (!memoryStreamPool1.TryTake(out stream))
                        {
                            stream = new MemoryStream(MaxBufferSize);
                        }
                        // SetLength to the report's size drops leftover bytes from a longer
                        // earlier use. For example, a stream that last held 120 bytes is cut to 80
                        // for an 80-byte report before it is overwritten.
                        stream.SetLength(raw_report.Length);
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.Write(raw_report, 0, raw_report.Length);
                        stream.Seek(0, SeekOrigin.Begin);

                        // Good for debugging issues later...
                        MaxDataBufferSizeRequested = Math.Max(MaxDataBufferSizeRequested, raw_report.Length);

                        try
                        {
                            var report = Serializer.Deserialize<PositionReport>(stream, 0);
                            list.Add(report);
                        }
                        catch
                        {
                            //the packet was bad so ignore it                            
                        }

                        // The stream goes back to the pool whether or not decoding succeeded.
                        memoryStreamPool1.Add(stream);
                    }
                    // Decoded reports are delivered as an ordinary PositionReportList, so
                    // consumers handle only one shape. Reports here is never null, though it may
                    // be empty.
                    var newList = new PositionReportList();
                    newList.Reports = list.ToArray();
                    Entity.OnPositionReportListReceived(newList);
                    PositionReportListReceived(this, new PositionReportListEventArgs()
                    {
                        Reports = newList.Reports != null ? newList.Reports : new PositionReport[] { },
                        ReceivedTime = DateTime.UtcNow
                    });
                }


                else if (message is AircraftStateUpdateList asul)
                {
                    // This and the pass-through branches below forward packet fields unchanged.
                    // Unlike reports and entities, a null array here reaches handlers as null.
                    AircraftStateUpdateListReceived(this, new AircraftStateUpdateListEventArgs() { StateUpdates = asul.StateUpdates });
                }
                else if (message is DisciplinaryActionNotification dan)
                {
                    DisciplinaryActionNotificationReceived(this, new DisciplinaryActionNotificationEventArgs() { Notification = dan });
                }
                else if (message is PositionReport singlePosReport)
                {
                    // A single report is wrapped in a one-element list and follows the same path
                    // as a list.
                    var newList = new PositionReportList();
                    newList.Reports = new PositionReport[] { singlePosReport };
                    Entity.OnPositionReportListReceived(newList);
                    PositionReportListReceived(this, new PositionReportListEventArgs()
                    {
                        ReceivedTime = DateTime.UtcNow,
                        Reports = newList.Reports != null ? newList.Reports : new PositionReport[] { }
                    });
                }
                else if (message is ActiveATCList2 atcl2)
                {
                    // Computes which facilities appeared or went away. All previous entries start
                    // in disconnected, the dictionary is cleared and refilled from the packet, and
                    // each incoming ID seen before is removed from disconnected, while unseen IDs
                    // go into newFacilities. Example: before {A,B}, incoming {B,C} gives
                    // disconnected {A}, new {C}, active {B,C}. Null Frequencies marks every
                    // previous entry as disconnected. If an ID repeats in one list, the last entry
                    // wins.
                    Entity.OnActiveATCListReceived(atcl2);
                    if (ActiveATCFrequencies == null)
                        ActiveATCFrequencies = new ConcurrentDictionary<Guid, ATCFrequencyInfo>();

                    var disconnected = new Dictionary<Guid, ATCFrequencyInfo>();
                    var newFacilities = new Dictionary<Guid, ATCFrequencyInfo>();
                    foreach (var item in ActiveATCFrequencies)
                    {
                        disconnected[item.Key] = item.Value;
                    }
                    ActiveATCFrequencies.Clear();
                    if (atcl2.Frequencies != null)
                    {
                        foreach (var frequency in atcl2.Frequencies)
                        {
                            ActiveATCFrequencies[frequency.FrequencyID] = frequency;
                            if (disconnected.ContainsKey(frequency.FrequencyID))
                            {
                                disconnected.Remove(frequency.FrequencyID);
                            }
                            else
                            {
                                newFacilities[frequency.FrequencyID] = frequency;
                            }

                        }
                    }

                    ActiveATCListReceived(this, new ActiveATCListEventArgs()
                    {
                        List = atcl2,
                        DisconnectedFacilities = disconnected,
                        NewFacilities = newFacilities
                    });
                }
                else if (message is ATCFrequencyTuningConfirmation atfc)
                {
                    ATCFrequencyTuningConfirmationReceived(this, new ATCFrequencyTuningConfirmationEventArgs()
                    {
                        Frequencies = atfc.Frequencies
                    });
                }
                else if (message is DisconnectedEntitiesList del)
                {
                    DisconnectedEntitiesListReceived(this, new DisconnectedEntitiesListEventArgs()
                    {
                        IDs = del.IDs
                    });
                }

                else if (message is EntityInfoUpdateList uel)
                {
                    // A null entity list reaches handlers as an empty array.
                    EntityInfoUpdateListReceived(this, new EntityInfoUpdateListEventArgs()
                    {
                        Entities = uel.Entities != null ? uel.Entities : new WorldEntity[] { }
                    });
                }
                else if (message is WeatherUpdateResponse wur)
                {
                    WeatherUpdateReceived(this, new WeatherUpdateReceivedEventArgs() { WeatherReports = wur.Reports });
                }
                else if (message is Pong pong)
                {
                    PongReceived(this, new PongReceivedEventArgs() { Packet = pong });
                }
                else if (message is TextMessage txtMsg)
                {
                    TextMessageReceived(this, new TextMessageReceivedEventArgs() { Packet = txtMsg });
                }
                else if (message is SystemBroadcastMessage sbm)
                {
                    SystemBroadcastMessageReceived(this, new SystemBroadcastMessageReceivedEventArgs() { Packet = sbm });
                }
                else if (message is FlightStripsUpdate fsu)
                {
                    FlightStripsUpdateReceived(this, new FlightStripsUpdateReceivedEventArgs() { FlightStrips = fsu.FlightStrips });
                }
                else if (message is ServerStatisticsResponse ssr)
                {
                    ServerStatisticsReceived(this, new ServerStatisticsReceivedEventArgs() { EntityStats = ssr.EntityStats, ServerStats = ssr.ServerStats });
                }
            }
        }
        /// <summary>
        /// Allows to disconnect from the server. This method
        /// may be invoked internally because of an error, or may be invoked
        /// by the Pilot (cancelling operation).
        /// </summary>
        public void Disconnect(ConnectionClosedReason reason)
        {
            // Acts only when the state is not Offline, so Disconnected is raised at most once per
            // connection in single-threaded use. Offline is set first so ProcessMessage and the
            // sender stop at once. The UDP client is preferred and the TCP stream and client are
            // closed otherwise. Teardown exceptions are swallowed so Disconnected is still raised.
            StopDataCounterTimer();
            if (ConnectionState != ConnectionState.Offline)
            {
                try
                {
                    ConnectionState = ConnectionState.Offline;
                    senderThreadActive = false;
                    if (UDPClient != null)
                    {
                        DisposeUDPClient();
                    }
                    else
                    {
                        if (networkStream != null)
                        {
                            networkStream.Close();
                            networkStream.Dispose();
                        }
                        if (client != null)
                        {
                            client.Close();
                            client = null;
                        }
                    }
                }
                catch (Exception e)
                {

                }
                Disconnected(this, new DisconnectionEventArgs() { Reason = reason });
            }

        }

        private void WriteInt(NetworkStream networkStream, int p)
        {
            // Writes the 4-byte length prefix in BitConverter byte order, the same layout
            // ReadNetworkData expects.
            var bytes = BitConverter.GetBytes(p);
            networkStream.Write(bytes, 0, bytes.Length);
            CountSentData(p);
        }

        private void CountSentData(int p)
        {
            totalBytesSent += p;
            tempSentBytes += p;
        }

        private void CountReceivedData(int p)
        {
            totalBytesReceived += p;
            tempReceivedBytes += p;
        }

        /// <summary>
        /// Seconds accumulated since the last rollover.
        /// </summary>
        private float totalTime;
        /// <summary>
        /// dt is in seconds. The rates roll over only once the total exceeds 1, so exactly 1.0 does
        /// not trigger. Example: three calls with 0.4 reach 1.2, so the third call publishes the
        /// bytes counted over those 1.2 s and resets to 0, dropping the extra 0.2.
        /// </summary>
        public void UpdateCounters(float dt)
        {
            totalTime += dt;
            if (totalTime > 1f)
            {
                totalTime = 0f;
                bytesSentPerSec = tempSentBytes;
                bytesReceivedPerSec = tempReceivedBytes;
                tempReceivedBytes = 0;
                tempSentBytes = 0;
            }
        }

        private RUDPClientBase udpClient;
        public RUDPClientBase UDPClient { get { return udpClient; } set { udpClient = value; } }
        private bool sendingInProgress = false;
        /// <summary>
        /// Each pass takes a snapshot of Count and dequeues that many, so packets queued during a
        /// pass wait for the next one, 16 ms later. SendPacketAsyncInternal contains no await, so
        /// it runs to completion on this thread. An exception it doesn't catch, such as one from
        /// serialisation, is stored in its unobserved task, and that packet is skipped.
        /// </summary>
        private void SenderThread()
        {
            while (senderThreadActive)
            {
                try
                {
                    var count = packetQueue.Count;
                    if (count > 0)
                    {
                        for (var i = 0; i < count; i++)
                        {
                            PacketBase packet;
                            // If TryDequeue fails, packet stays null and SendPacketAsyncInternal
                            // returns at once.
                            packetQueue.TryDequeue(out packet);
                            SendPacketAsyncInternal(packet);
                        }
                    }
                }
                catch (Exception e)
                {
                }

                Thread.Sleep(16);
            }
        }
        /// <summary>
        /// Only enqueues and returns. The state is checked at send time, so packets queued while
        /// not Online are discarded when the sender thread dequeues them.
        /// </summary>
        public async void SendPacketAsync(PacketBase packet)
        {
            packetQueue.Enqueue(packet);
        }

        private async Task SendPacketAsyncInternal(PacketBase packet)
        {
            if (packet == null)
                return;

            //nothing to send
            if (ConnectionState != ConnectionState.Online)
            {
                return;
            }

            // A TimeStamp of 0 means unset and is filled with the current UTC file time, in 100-ns
            // ticks.
            if (packet.TimeStamp == 0)
                packet.TimeStamp = DateTime.Now.ToFileTimeUtc();

            //if it's a message, let's notify it
            if (packet is MessageBase m1)
            {
                // raise event
                try
                {
                    MessageSent(this, new ATCMessageReceivedEventArgs() { Message = m1, Emitter = m1.Emitter, Receiver = m1.Receiver });
                }
                catch (Exception e)
                {
                }
            }

            var sw = Stopwatch.StartNew();
            byte[] bytes = SerializeAsync(packet);
            sw.Restart();
            try
            {
                sendingInProgress = true;
                // TCP is used whenever a TCP client exists, even if a UDP client is also set.
                if (client != null)
                {
                    WriteInt(networkStream, bytes.Length);
                    networkStream.Write(bytes, 0, bytes.Length);
                }
                else if (UDPClient != null)
                {
                    // Ordered and reliable by default. Position reports go UnreliableSequenced, so
                    // a lost update is not resent and an older one arriving after a newer one is
                    // dropped. Everything uses channel 0.
                    var deliveryMethod = NetDeliveryMethod.ReliableOrdered;
                    var sequenceChannel = 0;
                    if (packet is PositionReport)
                    {
                        deliveryMethod = NetDeliveryMethod.UnreliableSequenced;
                    }
                    // ReplayOnly packets skip the network but are still recorded and counted as
                    // sent.
                    if (!packet.ReplayOnly)
                        UDPClient.Send(bytes, deliveryMethod, sequenceChannel);

                    if (EnableRecording)
                        LiveReplaySystem.PushData(true, bytes, bytes.Length);
                }

                // Counters change only after the write succeeds. Any exception from the write
                // instead disconnects with NetworkError.
                CountSentData(bytes.Length);
                totalPacketsSent++;
                sendingInProgress = false;
            }
            catch (Exception e)
            {
                sendingInProgress = false;
                Disconnect(ConnectionClosedReason.NetworkError);
            }
        }

        /// <summary>
        /// Runs synchronously despite its name. It serialises into a MemoryStream and copies the
        /// result into an array of exactly the stream's length.
        /// </summary>
        private static byte[] SerializeAsync(PacketBase packet)
        {
            try
            {
                byte[] bytes = null;

                var memoryStream = new MemoryStream();
                Serializer.Serialize(memoryStream, packet);
                memoryStream.Seek(0, SeekOrigin.Begin);

                var packetSize = memoryStream.Length;
                bytes = new byte[memoryStream.Length];
                memoryStream.Read(bytes, 0, bytes.Length);
                return bytes;

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public string Hostname { get; set; }

        /// <summary>
        /// Releases the buffer and the pooled streams, stops the sender loop, drops the UDP client
        /// and clears Instance. It neither changes ConnectionState nor raises Disconnected.
        /// </summary>
        public void Dispose()
        {

            buffer = null;

            foreach (var item in memoryStreamPool1)
            {
                item.Dispose();
            }

            memoryStreamPool1.Dispose();
            senderThreadActive = false;
            DisposeUDPClient();
            instance = null;
            StopDataCounterTimer();
        }

        private void StopDataCounterTimer()
        {
            
        }

        /// <summary>
        /// Frequency ID, dictionary
        /// </summary>
        public ConcurrentDictionary<Guid, ATCFrequencyInfo> ActiveATCFrequencies { get; set; }
        /// <summary>
        /// Returns null when no ATC list has arrived yet or the ID is not currently active.
        /// </summary>
        public ATCFrequencyInfo GetFrequencyInfo(Guid frequencyID)
        {
            ATCFrequencyInfo info = null;
            if(ActiveATCFrequencies != null)
            {
                ActiveATCFrequencies.TryGetValue(frequencyID, out info);
            }
            return info;
        }

        /// <summary>
        /// Read by ProcessPacket on the TCP path and copied to the UDP client at connect time.
        /// </summary>
        public bool UseCompression { get; set; }
        public ConnectionProtocol Protocol { get; set; }
        /// <summary>
        /// Null until a WelcomePacket has been parsed.
        /// </summary>
        public Version ProtocolVersion { get; set; }

        /// <summary>
        /// The event is raised before CurrentFrequencies changes, so handlers see the old set both
        /// in the args and in the property. The request is then queued to the server, and
        /// confirmation arrives separately as an ATCFrequencyTuningConfirmation.
        /// </summary>
        public void TuneToFrequencies(AircraftFrequencyTuning msg)
        {
            this.CurrentFrequenciesChanged(this, new CurrentFrequenciesChangedEventArgs()
            {
                NewFrequencies = msg.Frequencies,
                PreviousFrequencies = this.CurrentFrequencies
            });
            CurrentFrequencies = msg.Frequencies;
            SendPacketAsync(msg);
        }

        /// <summary>
        /// Null until the first call to TuneToFrequencies.
        /// </summary>
        public FrequencyInfo[] CurrentFrequencies { get; set; }
    }
}
