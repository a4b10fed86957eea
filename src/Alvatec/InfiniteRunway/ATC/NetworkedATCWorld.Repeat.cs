/*
 * Client side of the ATC network link. Incoming data arrives either from a TCP stream read on a
 * background task, where each packet follows a four-byte length, or from the RUDP client's message
 * event. Both paths end in ReadBytes, which deserializes a PacketBase with protobuf-net and hands
 * it to ProcessMessage to raise the matching event. Outgoing packets reach SendPacket either from
 * SenderThread, which drains packetQueue while a connection is up, or from SendPacketAsync on a
 * pool task. Byte and packet counters are updated on both paths and turned into per-second rates
 * by UpdateCounters.
 */
using Lidgren.Network;
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Diagnostics;
using ProtoBuf;
using System.Linq;
using System.Threading;
using System.Net.Sockets;

namespace Alvatec.InfiniteRunway.ATC {
    public partial class NetworkedATCWorld : IDisposable {

	public int Index {
		set {
		}
	}

	/// <summary>
	/// Last message text seen per sender call sign, used to drop a repeated identical ATC message.
	/// </summary>
	private Dictionary<string, string> ATISReceived = new Dictionary<string, string>();

	public int TotalBytesSent { get => totalBytesSent; }
	public int TotalBytesReceived { get => totalBytesReceived; }
	public int TotalPacketsSent { get => totalPacketsSent; }
	public int TotalPacketsReceived { get => totalPacketsReceived; }
	public int BytesSentPerSec { get => bytesSentPerSec; }
	public int BytesReceivedPerSec { get => bytesReceivedPerSec; }
	public int TempReceivedBytes { get => tempReceivedBytes; }
	public int TempSentBytes { get => tempSentBytes; }
	public int TotalReceptionErrors { get => totalReceptionErrors; }
	/// <summary>
	/// The temp counters collect amounts since the last UpdateCounters call, while the total
	/// counters only grow.
	/// </summary>
	private int tempReceptionErrors = 0;

	private int totalBytesSent = 0;
	private int totalBytesReceived = 0;
	private int totalPacketsSent = 0;
	private int totalPacketsReceived = 0;
	private int bytesSentPerSec = 0;
	private int bytesReceivedPerSec = 0;
	private int tempReceivedBytes = 0;
	private int tempSentBytes = 0;
	private int totalReceptionErrors = 0;

	private Stopwatch dataCountStopwatch = new Stopwatch();

	/// <summary>
	/// Each event starts with an empty handler, so raising it never finds it null.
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
	public event EventHandler<AircraftStateUpdateListEventArgs> AircraftStateUpdateListReceived = delegate { };

	public event EventHandler<ActiveATCListEventArgs> ActiveATCListReceived = delegate { };
	public event EventHandler<CurrentFrequenciesChangedEventArgs> CurrentFrequenciesChanged = delegate { };
	public event EventHandler<ATCFrequencyTuningConfirmationEventArgs> ATCFrequencyTuningConfirmationReceived = delegate { };

	public event EventHandler<DisconnectedEntitiesListEventArgs> DisconnectedEntitiesListReceived = delegate { };
	public event EventHandler<EntityInfoUpdateListEventArgs> EntityInfoUpdateListReceived = delegate { };
	public event EventHandler<PongReceivedEventArgs> PongReceived = delegate { };
	public event EventHandler<LiveStatisticsReceivedEventArgs> LiveStatisticsReceived = delegate { };
	public event EventHandler<TextMessageReceivedEventArgs> TextMessageReceived = delegate { };
	public event EventHandler<SystemBroadcastMessageReceivedEventArgs> SystemBroadcastMessageReceived = delegate { };
	public event EventHandler<FlightStripsUpdateReceivedEventArgs> FlightStripsUpdateReceived = delegate { };
	public event EventHandler<ServerStatisticsReceivedEventArgs> ServerStatisticsReceived = delegate { };
	public event EventHandler<DisciplinaryActionNotificationEventArgs> DisciplinaryActionNotificationReceived = delegate { };

	private readonly bool enableRecording;

	public bool EnableRecording {
		get => enableRecording;
	}

	private static NetworkedATCWorld instance = null;

	private ConnectionState connectionState = ConnectionState.Disconnected;

	private WorldEntity entity;
	private TcpClient client;

	private NetworkStream networkStream;
	private byte[] buffer;

	private Thread senderThread;
	private bool senderThreadActive;

	protected BlockingCollection<MemoryStream> memoryStreamPool1;

	/// <summary>
	/// A value of zero means ReadBytes applies no upper size limit.
	/// </summary>
	protected int MaxDataBufferSizeRequested;
	
	private readonly int MaxBufferSize;

	private float totalTime = 0;

	private RUDPClientBase udpClient;

	/// <summary>
	/// Drained in order by SenderThread; packets sent through SendPacketAsync skip this queue.
	/// </summary>
	private ConcurrentQueue<PacketBase> packetQueue;
	
	private bool sendingInProgress;

	private ReaderWriterLockSlim networkLock;

	private string hostname = "<none>";
	private ConcurrentDictionary<Guid, ATCFrequencyInfo> activeATCFrequencies = null;

	private bool isConnecting;

	private ConnectionProtocol protocol = ConnectionProtocol.TCP;
	private Version protocolVersion;
	private FrequencyInfo[] currentFrequencies = null;

	/// <summary>
	/// The sender thread is created but not started, and senderThreadActive starts false, so
	/// SenderThread would return at once unless the flag is set first.
	/// </summary>
	public NetworkedATCWorld(bool enableRecording = false) {
		packetQueue = new ConcurrentQueue<PacketBase>();
		senderThread = new Thread(new ThreadStart(SenderThread));
		networkLock = new ReaderWriterLockSlim();

		this.enableRecording = enableRecording;
	}

	/// <summary>
	/// Handlers are removed before Dispose so nothing raised by the old client reaches this
	/// instance, and the field is cleared so a second call does nothing.
	/// </summary>
	private void DisposeUDPClient() {
		if (udpClient != null) {
			udpClient.Disconnected -= udpClient_Disconnected;
			udpClient.MessageReceived -= udpClient_MessageReceived;

			udpClient.Dispose();
			udpClient = null;
		}
	}

	/// <summary>
	/// Any UDP disconnection is reported as RemoteEnded; the reason in e is not passed on.
	/// </summary>
	private void udpClient_Disconnected(object sender, DisconnectionEventArgs e) {
		var args = new DisconnectionEventArgs(ConnectionClosedReason.RemoteEnded);
		
		if (Disconnected != null)
			Disconnected(this, args);
	}

	/// <summary>
	/// The received length is counted, then ReadBytes takes the bytes from udpClient itself, which
	/// is why no stream is passed.
	/// </summary>
	private void udpClient_MessageReceived(object sender, RUDPMessageReceivedEventArgs e) {
		CountReceivedData(e.Length);
		ReadBytes(null, e.Length);
	}

	private void ReadBytes(NetworkStream networkStream, int incomingDataSize) {
		// A negative size, or one above MaxDataBufferSizeRequested when that limit is set, drops
		// the packet with no error; with a limit of 4096, a size of 5000 is ignored.
		if (incomingDataSize < 0 || MaxDataBufferSizeRequested != 0 && incomingDataSize > MaxDataBufferSizeRequested) {
			// requested size was invalid (negative or too big)
			
			return;
		}

		if (udpClient != null) {
			udpClient.ErrorReceptionTolerance = MaxDataBufferSizeRequested != 0 ? MaxDataBufferSizeRequested : MaxBufferSize;

			// The message's first two bytes are not copied into buffer; the rest becomes a new
			// buffer sized to fit, so a 102-byte message gives a 100-byte buffer.
			var bytes = udpClient.GetMessage();
			
			buffer = new byte[bytes.Length - 2];
			
			Buffer.BlockCopy(bytes, 2, buffer, 0, buffer.Length);

			// A declared size larger than the copied payload drops the packet.
			if (incomingDataSize > buffer.Length)
				return;
		} else {
			// On TCP the buffer must already exist and be large enough; it is reused across
			// packets, not reallocated.
			if (buffer == null || incomingDataSize > buffer.Length)
				return;

			var bytesRead = 0;
			// Read may return fewer bytes than asked, so this loops until the whole payload is in;
			// a read of 0 means the stream ended and the partial packet is dropped.
			while (bytesRead < incomingDataSize) {
				var read = networkStream.Read(buffer, bytesRead, incomingDataSize - bytesRead);
				if (read == 0)
					return;
				bytesRead += read;
			}
		}
		
		using (var stream = new MemoryStream(buffer, 0, incomingDataSize)) {
			// RUDP data starts at 0 because its leading bytes were removed during the copy; on TCP
			// the first four bytes of the buffer are skipped.
			if (protocol == ConnectionProtocol.RUDP)
				stream.Position = 0;
			else
				stream.Position = 4;

			// An exception from deserializing or handling propagates; on the TCP read task it is
			// caught and reported as a disconnection.
			var packet = Serializer.Deserialize<PacketBase>(stream);

			ProcessMessage(packet);
		}
	}

	private void ReadNetworkData(NetworkStream networkStream) {
		// The loop runs on a pool task so the caller returns at once; any exception ends reading
		// and raises Disconnected with RemoteEnded.
		Task.Run(async () => {
			try {
			bool readingCompleted = false;
			var packetSizeBytes = new byte[4];

			while (!readingCompleted) {
				var totalBytesRead = 0;
				int headerRead;
				// ReadAsync may return part of the header, so this keeps reading until all four
				// length bytes arrive or the stream returns 0.
				while (totalBytesRead < 4 && (headerRead = await networkStream.ReadAsync(packetSizeBytes, totalBytesRead, 4 - totalBytesRead)) > 0)
					totalBytesRead += headerRead;

				// Zero header bytes means the stream ended, which ends the loop.
				if (totalBytesRead == 0) {
					readingCompleted = true;
					continue;
				}
				
				totalBytesReceived += 4;
				
				// A header cut short by the end of the stream is skipped; the next pass reads 0
				// and ends the loop.
				if (totalBytesRead < 4) {
					continue;
				}

				// BitConverter uses the machine's byte order; on a little-endian machine the bytes
				// 64 00 00 00 give a size of 100.
				var totalSize = BitConverter.ToInt32(packetSizeBytes, 0);

				totalPacketsReceived++;

				ReadBytes(networkStream, totalSize);
			}
			} catch (Exception) {
				if (Disconnected != null)
					Disconnected(this, new DisconnectionEventArgs(ConnectionClosedReason.RemoteEnded));
			}
		});
	}

	private void ProcessPacket(int totalSize) {
	}

	private void ProcessMessage(PacketBase message) {
		// Each case casts to the packet type expected for its code, so a packet whose type does
		// not match throws InvalidCastException.
		switch (message.Code) {
		case OpCode.COMMON_WELCOME_PACKET:
		{
			var packet = (WelcomePacket)message;
					
			if (WelcomePacketReceived != null)
				WelcomePacketReceived(this, new WelcomePacketReceivedEventArgs(packet));

			break;
		}

		case OpCode.CONNECTION_FROM_SERVER_TEST:
		{
			Console.WriteLine("OpCode.CONNECTION_FROM_SERVER_TEST");
			break;
		}

		case OpCode.CONNECTION_FROM_SERVER_DISCONNECT:
		{
			Console.WriteLine("OpCode.Disconnect");

			var packet = (DisconnectionPacket)message;

			var args = new DisconnectionEventArgs(packet.Reason);

			if (Disconnected != null)
				Disconnected(this, args);

			break;
		}

		case OpCode.COMMON_ATC_MESSAGE:
		{
			var msg = (ATCMessagePacket)message;

			Console.WriteLine("ATC message received: " + msg.ATCFromCallSign+": " + msg.Message);

			// Messages on frequencies not in activeATCFrequencies, or when it is unset, raise no
			// event.
			if (activeATCFrequencies != null && activeATCFrequencies.ContainsKey(msg.Frequency)) {
				// A null entity makes this comparison false, so every message is treated as
				// received from someone else.
				var sentByEntity = msg.SenderId == this.entity?.Guid;
				
				if (!sentByEntity) {
					// Worked case: two identical messages from the same call sign in a row raise
					// MessageReceived once, while a different text in between lets the repeat
					// through again. Messages from this entity raise MessageSent without that
					// check.
					if (!ATISReceived.ContainsKey(msg.ATCFromCallSign) || ATISReceived[msg.ATCFromCallSign] != msg.Message) {
						ATISReceived[msg.ATCFromCallSign] = msg.Message;

						if (MessageReceived != null)
							MessageReceived(this, new ATCMessageReceivedEventArgs(msg));
					}
				} else {
					if (MessageSent != null)
						MessageSent(this, new ATCMessageReceivedEventArgs(msg));
				}
			}

			break;
		}
		
		case OpCode.COMMON_POSITION_REPORT:
		{
			var msg = (PositionReport)message;

			if (PositionReportReceived != null) {
				PositionReportReceived(this, new PositionReportEventArgs(msg));
			}
			
			break;
		}
		
		case OpCode.COMMON_POSITION_REPORT_BULK:
		{
			var msg = (PositionReportBulk)message;

			if (PositionReportListReceived != null) {
				PositionReportListReceived(this, new PositionReportListEventArgs(msg.Reports));
			}
			
			break;
		}

		case OpCode.COMMON_PING:
		{
			var msg = (PingPacket)message;

			if (PongReceived != null)
				PongReceived(this, new PongReceivedEventArgs(msg));

			break;
		}

		case OpCode.CONNECTION_FROM_SERVER_CALLSIGN_UPDATE:
		{
			var callsignUpdate = (ServerCallSignUpdatePacket)message;
			
			if (CallSignUpdateReceived != null)
				CallSignUpdateReceived(this, new CallSignUpdateEventArgs(callsignUpdate));

			break;
		}

		case OpCode.CONNECTION_AIRCRAFT_FREQUENCY_UPDATE:
		{
			var clientFrequencyUpdates = (ServerAircraftFrequencyUpdates)message;

			if (CurrentFrequenciesChanged != null)
				CurrentFrequenciesChanged(this, new CurrentFrequenciesChangedEventArgs(clientFrequencyUpdates));

			break;
		}

		case OpCode.CONNECTION_FLIGHTSTRIP_DATA:
		{
			var flightStrips = (FlightStripsPacket)message;

			if (FlightStripsUpdateReceived != null)
				FlightStripsUpdateReceived(this, new FlightStripsUpdateReceivedEventArgs(flightStrips));

			break;
		}

		case OpCode.CONNECTION_AIRCRAFT_FREQUENCY_UPDATE_SINGLE:
		{
			var clientFrequencyUpdate = (ServerAircraftSingleFrequencyUpdate)message;
			
			if (ATCFrequencyTuningConfirmationReceived != null) {
				ATCFrequencyTuningConfirmationReceived(this, new ATCFrequencyTuningConfirmationEventArgs(clientFrequencyUpdate));
			}

			break;
		}

		// This case, like the disconnected-entities and info-update cases, only casts the packet
		// and raises no event.
		case OpCode.CONNECTION_AIRCRAFT_FREQUENCY_CHANGE:
		{
			var clientFrequencyUpdates = (ClientAircraftFrequencyUpdate)message;

			break;
		}

		case OpCode.COMMON_ACTIVE_ATC_LIST:
		{
			var activeFrequenciesPacket = (ActiveATCListPacket)message;

			Console.WriteLine("ATC list received: " + (activeFrequenciesPacket.Frequencies != null ? activeFrequenciesPacket.Frequencies.Count : 0));

			if (ActiveATCListReceived != null)
				ActiveATCListReceived(this, new ActiveATCListEventArgs(activeFrequenciesPacket));

			break;
		}

		case OpCode.COMMON_DISCONNECTED_ENTITIES_LIST:
		{
			var disconnectedEntitiesListPacket = (DisconnectedEntitiesListPacket)message;

			break;
		}

		case OpCode.COMMON_INFO_UPDATE_LIST:
		{
			var infoUpdateListPacket = (InfoUpdateListPacket)message;

			break;
		}

		case OpCode.COMMON_LIVE_STATISTICS:
		{
			var liveStatisticsPacket = (LiveStatisticsPacket)message;
			
			if (LiveStatisticsReceived != null)
				LiveStatisticsReceived(this, new LiveStatisticsReceivedEventArgs(liveStatisticsPacket));

			break;
		}

		case OpCode.SERVER_TEXT_MESSAGE:
		{
			var textMessage = (TextMessagePacket)message;

			if (TextMessageReceived != null)
				TextMessageReceived(this, new TextMessageReceivedEventArgs(textMessage));

			break;
		}

		// Server statistics arrive as the same LiveStatisticsPacket type but raise
		// ServerStatisticsReceived instead.
		case OpCode.CONNECTION_SERVER_STATISTICS:
		{
			var statsPacket = (LiveStatisticsPacket)message;
			
			if (ServerStatisticsReceived != null)
				ServerStatisticsReceived(this, new ServerStatisticsReceivedEventArgs(statsPacket));

			break;
		}

		case OpCode.CONNECTION_SYSTEM_BROADCAST_MESSAGE:
		{
			var serverBroadcastMessage = (ClientboundBroadcastMessagePacket)message;
			Console.WriteLine("OpCode.CONNECTION_SYSTEM_BROADCAST_MESSAGE " + serverBroadcastMessage.Message);

			if (SystemBroadcastMessageReceived != null)
				SystemBroadcastMessageReceived(this, new SystemBroadcastMessageReceivedEventArgs(serverBroadcastMessage));

			break;
		}

		case OpCode.CONNECTION_DISCIPLINARY_ACTION_NOTIFICATION:
		{
				Console.WriteLine("OpCode.CONNECTION_DISCIPLINARY_ACTION_NOTIFICATION received");
				var packet = (DisciplinaryActionNotificationPacket)message;

			if (DisciplinaryActionNotificationReceived != null)
				DisciplinaryActionNotificationReceived(this, new DisciplinaryActionNotificationEventArgs(packet));

			break;
		}

		default:
		{
			// Unknown codes are logged and otherwise ignored.
			Console.WriteLine("UNKNOWN PACKET RECEIVED FROM SERVER. Code: " + message.Code);
			break;
		}
		}
	}

	/// <summary>
	/// PrepareDisconnection runs first, then the disconnection packet is sent on a pool task, so
	/// this returns before the packet is written.
	/// </summary>
	public void Disconnect(ConnectionClosedReason reason) {
		DisconnectionPacket disconnectionMessage = new DisconnectionPacket();
		
		disconnectionMessage.Reason = reason;

		PrepareDisconnection();
		
		SendPacketAsync(disconnectionMessage);
	}

	private void WriteInt(NetworkStream networkStream, int p) {
		var buffer = new byte[4];
		
		// Writes the most significant byte first: 0x01020304 goes out as 01 02 03 04.
		buffer[0] = (byte)((p & 0xff000000) >> 24);
		buffer[1] = (byte)((p & 0xff0000) >> 16);
		buffer[2] = (byte)((p & 0xff00) >> 8);
		buffer[3] = (byte)(p & 0xff);
		
		networkStream.Write(buffer, 0, 4);	
	}

	private void CountSentData(int p) {
		tempSentBytes += p;
		totalBytesSent += p;

		totalPacketsSent++;
	}
	
	private void CountReceivedData(int p) {
		tempReceivedBytes += p;
		totalBytesReceived += p;

		totalPacketsReceived++;
	}

	/// <summary>
	/// dt is the time the temp counts cover; 5000 bytes over a dt of 0.5 gives 10000 per second.
	/// Temp counts and reception errors are then reset so the next period starts from zero.
	/// </summary>
	public void UpdateCounters(float dt) {
		tempReceptionErrors = 0;
		
		bytesSentPerSec = (int)((float)tempSentBytes / dt);
		bytesReceivedPerSec = (int)((float)tempReceivedBytes / dt);

		tempSentBytes = 0;
		tempReceivedBytes = 0;
	}

	public RUDPClientBase UDPClient {
		set {
			// The previous client is disposed and unhooked before the new one is attached, so only
			// one client's events reach this instance.
			DisposeUDPClient();
			
			udpClient = value;

			udpClient.Disconnected += udpClient_Disconnected;
			udpClient.MessageReceived += udpClient_MessageReceived;
		}
	}

	private void SenderThread() {
		while (senderThreadActive) {
			// Packets are sent only while a TCP or UDP connection reports connected; otherwise the
			// outer loop keeps checking.
			while (!packetQueue.IsEmpty && (client != null && client.Connected || udpClient != null && udpClient.Connected)) {

				var dequeued = packetQueue.TryDequeue(out PacketBase packet);
				
				if (dequeued && !(packet is PingPacket))
					Console.WriteLine("dequeued packet: " + packet.Code);

				// Sends hold networkLock as readers, so they can overlap each other but not a
				// holder of the write lock.
				this.networkLock.EnterReadLock();

				try {
					SendPacket(packet);
				} finally {
					networkLock.ExitReadLock();
				}
			}
		}
	}

	public async void SendPacketAsync(PacketBase packet) {
		// The task is not awaited, so the caller gets no completion or error; this path uses
		// neither packetQueue nor networkLock.
		Task.Run(() => {
				SendPacket(packet);
			}
		);
	}

	public string Hostname {
		set {
			hostname = value;
		}
	}

	public void Dispose() {
		// Only the UDP client and the stopwatch are released here; client, networkStream and
		// senderThread are left as they are.
		DisposeUDPClient();

		StopDataCounterTimer();
	}
	
	public ConnectionState ConnectionState {
		set => connectionState = value;
	}

	public ConcurrentDictionary<Guid, ATCFrequencyInfo> ActiveATCFrequencies {
		set {
			activeATCFrequencies = value;
			
			Console.WriteLine("Updated active frequencies. Count: " + activeATCFrequencies.Count);
		}
	}

	public static NetworkedATCWorld Instance {
		get => instance;
	}
		
	private void StopDataCounterTimer() {
		if (dataCountStopwatch.IsRunning) {
			dataCountStopwatch.Stop();
		}
	}
		
	public WorldEntity Entity {
		set => entity = value;
	}

	public bool UseCompression {
		set {
		}
	}

	public ConnectionProtocol Protocol {
		set => protocol = value;
	}

	public Version ProtocolVersion {
		set => protocolVersion = value;
	}

	/// <summary>
	/// Tuning requests are sent straight away through SendPacketAsync, not queued.
	/// </summary>
	public void TuneToFrequencies(AircraftFrequencyTuning msg) {
		SendPacketAsync(msg);
	}

	public FrequencyInfo[] CurrentFrequencies {
		set {
			currentFrequencies = value;
		}
	}
}
}
