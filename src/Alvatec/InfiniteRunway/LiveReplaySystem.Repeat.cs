/*
 * Records multiplayer packet traffic to a track file and later replays it as per-entity timelines.
 * During recording, StartRecording writes a JSON manifest beside the track file and starts a
 * writer thread. PushMessage and PushData then copy payloads into pooled buffers on a queue, and
 * the thread appends each one as a timestamped, length-prefixed record every half second until
 * StopRecording clears the active flag. For replay, OpenFile loads the manifest, scans every
 * record once to fill Offsets, TimeList and AircraftStories, then rewinds. After that, ReadPacket
 * streams packets, and SetCurrentTime seeks and raises TimeReset with the entities and states in
 * effect at the new time. Because all of this lives in static fields, one recording or replay is
 * handled at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using RenleLix.Cloud.Multiplayer.Shared;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Resources;

namespace Alvatec.InfiniteRunway
{
	public class LiveReplaySystem
	{
		/// <summary>
		/// Fixed-layout binary block that GetFileInformation reads straight from a stream and
		/// getBytes turns back into bytes. Pack = 1 keeps the fields free of alignment gaps, so the
		/// marshaled size equals the number of bytes read or written.
		/// </summary>
		[ObsoleteAttribute]
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
		public struct RecorderFileHeader
		{
			public ushort Version;
			RecordingType RecordingType;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
			public string UserID;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
			public string FlightID;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
			public string AircraftID;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
			public string LiveryID;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
			public string StartAirport;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
			public string EndAirport;
			public double StartLatitude;
			public double StartLongitude;
			public long StartTime;
			public long EndTime;
			public double EndLatitude;
			public double EndLongitude;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 496)]
			public byte[] Padding;
		}

		public enum LiveReplayMode
		{
			Unknown = 0,
			Recording = 1,
			Replaying = 2
		}

		[System.Runtime.Serialization.DataContract]
		public enum RecordingType : byte
		{
			[System.Runtime.Serialization.EnumMember]
			Multiplayer,
			[System.Runtime.Serialization.EnumMember]
			ATC,
			[System.Runtime.Serialization.EnumMember]
			Solo
		}

		/// <summary>
		/// The story events share one convention. StartTime is when the item took effect, and
		/// EndTime stays DateTime.MaxValue while the item is still current, so SetCurrentTime can
		/// test a time against the half-open range [StartTime, EndTime). Terminated marks an event
		/// that later packets must not extend.
		/// </summary>
		public class StoryEvent
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public object Item { get; set; }
			public bool Terminated { get; internal set; }
		}

		public class ATCMessageEvent
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public MessageBase Item { get; set; }
			public bool IsWarning { get; internal set; }
		}


		public class FrequencyChangedEvent
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public FrequencyInfo Item { get; set; }
			public string Name { get; internal set; }
		}

		public class GhostingStoryEvent
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public PacketBase Item { get; set; }
			public string Name { get; internal set; }
		}

		public class ReplayStoryEvent
		{
			public DateTime StartTime { get; internal set; }
			public ReplayEventType Type { get; internal set; }
			public string Message { get; internal set; }
			public ReplayEvent Item { get; internal set; }
		}


		public class WarningMessageStoryEvent
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public ReplayWarningMessage Item { get; set; }
			public string Name { get; internal set; }
			public int MessageType { get; internal set; }
			public string Message { get; internal set; }
		}

		/// <summary>
		/// Each instance is a full snapshot of an entity's state values, not a delta. AddToStory
		/// builds it from the previous snapshot plus the new updates.
		/// </summary>
		public class StateStoryEvent
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public List<AircraftStateInfo> States { get; set; }

			public StateStoryEvent()
			{
				States = new List<AircraftStateInfo>();
			}
		}

		public class GroundStateStoryEvent
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public bool OnGround { get; set; }
		}

		public class AltitudeStoryEvent
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public int Altitude { get; set; }
		}

		public class SpeedStoryEvent
		{
			public DateTime StartTime { get; set; }
			public DateTime EndTime { get; set; }
			public int Speed { get; set; }
		}

		/// <summary>
		/// Timeline of one entity, built while OpenFile scans a recording and keyed in
		/// AircraftStories by the entity's Guid. Only the replayed user's story gets ground,
		/// altitude and speed events, because AddToStory fills those only for position reports from
		/// UserID.
		/// </summary>
		public class AircraftStory
		{
			public Guid ID { get; set; }

			public List<GhostingStoryEvent> GhostingEvents { get; set; }
			public List<WarningMessageStoryEvent> WarningMessages { get; set; }
			public List<ReplayStoryEvent> ReplayEvents { get; set; }
			public List<ATCMessageEvent> ATCMessages { get; set; }
			public List<FrequencyChangedEvent> FrequencyChanges { get; set; }

			public List<StoryEvent> EntityInfoEvents { get; set; }
			public List<StoryEvent> AircraftConnection { get; set; }
			public List<StateStoryEvent> StateUpdateEvents { get; set; }
			public List<GroundStateStoryEvent> GroundStateEvents { get; set; }
			public List<AltitudeStoryEvent> AltitudeEvents { get; set; }
			public List<SpeedStoryEvent> SpeedEvents { get; set; }
			/// <summary>
			/// Both start at 1 and are raised with Math.Max, so they never drop below 1, even for
			/// an entity that never reports.
			/// </summary>
			public int MaxAltitude { get; internal set; }
			public int MaxSpeed { get; internal set; }
			/// <summary>
			/// These stay null until the entity's first PositionReport. After that the three lists
			/// grow together, one entry per kept track point, so equal indexes describe the same
			/// point.
			/// </summary>
			public List<float> Latitudes { get; internal set; }
			public List<float> Longitudes { get; internal set; }
			public List<float> Altitudes { get; internal set; }

			public string Name { get; internal set; }





			public AircraftStory()
			{
				EntityInfoEvents = new List<StoryEvent>();
				StateUpdateEvents = new List<StateStoryEvent>();
				GroundStateEvents = new List<GroundStateStoryEvent>();
				AltitudeEvents = new List<AltitudeStoryEvent>();
				SpeedEvents = new List<SpeedStoryEvent>();
				AircraftConnection = new List<StoryEvent>();
				GhostingEvents = new List<GhostingStoryEvent>();
				ATCMessages = new List<ATCMessageEvent>();
				FrequencyChanges = new List<FrequencyChangedEvent>();
				WarningMessages = new List<WarningMessageStoryEvent>();
				ReplayEvents = new List<ReplayStoryEvent>();
				MaxAltitude = 1;
				MaxSpeed = 1;

			}
		}

		/// <summary>
		/// JSON sidecar for a track file, stored at the same path with "trk" replaced by "json".
		/// Times are DateTime.ToFileTimeUtc ticks, which OpenFile turns back into DateTime values.
		/// </summary>
		[DataContract]
		public class RecorderFileManifest
		{
			[DataMember]
			public ushort Version { get; set; }
			[DataMember]
			public RecordingType RecordingType { get; set; }
			[DataMember]
			public string UserID { get; set; }
			[DataMember]
			public string FlightID { get; set; }
			[DataMember]
			public string AircraftID { get; set; }
			[DataMember]
			public string LiveryID { get; set; }
			[DataMember]
			public string StartAirport { get; set; }
			[DataMember]
			public string EndAirport { get; set; }
			[DataMember]
			public double StartLatitude { get; set; }
			[DataMember]
			public double StartLongitude { get; set; }
			[DataMember]
			public long StartTime { get; set; }
			[DataMember]
			public long EndTime { get; set; }
			[DataMember]
			public double EndLatitude { get; set; }
			[DataMember]
			public double EndLongitude { get; set; }
			[DataMember]
			public bool Favorite { get; set; }
			[DataMember]
			public string Comments { get; set; }
			[DataMember]
			public string UserName { get; internal set; }
		}

		public enum PacketDirection
		{
			Received,
			Sent
		}

		public static LiveReplayMode Mode { get; set; }

		public static event EventHandler<ReplayTimeResetEventArgs> TimeReset = delegate { };

		/// <summary>
		/// OpenFile fills TimeList and Offsets in parallel. For record index i, Offsets[i] is the
		/// stream position where its header starts and TimeList[i] is its timestamp. SetCurrentTime
		/// relies on this pairing to seek.
		/// </summary>
		public static List<DateTime> TimeList { get; } = new List<DateTime>();
		public static List<long> Offsets { get; } = new List<long>();

		public static Dictionary<Guid, AircraftStory> AircraftStories { get; set; } = new Dictionary<Guid, AircraftStory>();

		public static double TimeScale { get; set; } = 1d;

		/// <summary>
		/// Shared between recording and replay: StartRecording creates it, OpenFile loads it from
		/// the sidecar file, and Destroy clears it.
		/// </summary>
		static RecorderFileManifest manifest;
		static string manifestFilePath;

		/// <summary>
		/// The writer thread loops while active is true and does all writing to currentStream
		/// during a recording. In replay, currentStream is the file opened by OpenFile, and it is
		/// also the lock object for ReadPacket and SetCurrentTime.
		/// </summary>
		static Thread writeThread = null;
		static bool active = false;
		static FileStream currentStream = null;
		/// <summary>
		/// Recycled 64 KiB buffers. PushData takes one, and the writer thread hands it back after
		/// writing, so steady traffic needs no new allocations.
		/// </summary>
		protected static BlockingCollection<BufferInfo> bufferInfoPool;
		static ConcurrentQueue<BufferInfo> messageQueue = new ConcurrentQueue<BufferInfo>();

		/// <summary>
		/// Scratch buffers that GetBytes and WriteInt use on the writer thread to encode one
		/// record-header field at a time.
		/// </summary>
		static byte[] longData = new byte[8];
		static byte[] integerData = new byte[4];

		/// <summary>
		/// Collects every ATC message event added while OpenFile scans. The same event objects also
		/// sit in the sending entity's story.
		/// </summary>
		public static List<ATCMessageEvent> ATCMessages = new List<ATCMessageEvent>();

		public static List<ATCMessageEvent> EmittedATCMessages = new List<ATCMessageEvent>();


		/// <summary>
		/// Holds the latest ATCFrequencyTuningConfirmation seen so far in file order. Each flight
		/// strip read during the scan is checked against whichever confirmation came before it.
		/// </summary>
		static ATCFrequencyTuningConfirmation atcFrequencyTuningConfirmation;

		public static string ReplayStorageDirectory { get; }

		/// <summary>
		/// The path points at a Recordings folder under the user's Documents folder. The trailing
		/// separator lets callers append a file name directly.
		/// </summary>
		static LiveReplaySystem()
		{
			ReplayStorageDirectory = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
				"RenleLix",
				"Recordings"
				) + Path.DirectorySeparatorChar;

		}

		public static void ImportFile(string importedFile)
		{
		}


		/// <summary>
		/// One queued record. data holds the payload in its first length bytes, and time is the
		/// DateTime.ToFileTimeUtc value taken when PushData queued it.
		/// </summary>
		protected class BufferInfo
		{
			public byte[] data;
			public int length;
			public long time;
		}

		/// <summary>
		/// Marshals the header into unmanaged memory, then copies those bytes into a managed array
		/// of the same size. The result is the header's binary image in the layout
		/// GetFileInformation reads.
		/// </summary>
		static byte[] getBytes(RecorderFileHeader aux)
		{
			var size = Marshal.SizeOf(aux);
			var ptr = Marshal.AllocHGlobal(size);
			var bytearray = new byte[size];

			Marshal.StructureToPtr(aux, ptr, true);
			Marshal.Copy(ptr, bytearray, 0, size);
			Marshal.FreeHGlobal(ptr);

			return bytearray;
		}


		/// <summary>
		/// fileStream must be open for writing. It becomes currentStream, and the writer thread
		/// closes it once StopRecording ends the loop. The manifest is written here with EndTime
		/// equal to the start time; StopRecording writes it again with the real end.
		/// </summary>
		public static void StartRecording(Guid userID, Guid sessionID, string userName, double latitude, double longitude, RecordingType recordingType, Guid aircraftID, Guid liveryID, FileStream fileStream)
		{
			Mode = LiveReplayMode.Recording;
			// A writer thread from a stopped recording must finish closing its stream first.
			if (writeThread != null && !active)
				writeThread.Join();
			currentStream = fileStream;

			manifest = new RecorderFileManifest()
			{
				Version = 1,
				UserID = userID.ToString().ToLower(),
				FlightID = sessionID.ToString().ToLower(),
				AircraftID = aircraftID.ToString().ToLower(),
				LiveryID = liveryID.ToString().ToLower(),
				StartTime = DateTime.UtcNow.ToFileTimeUtc(),
				EndTime = DateTime.UtcNow.ToFileTimeUtc(),
				RecordingType = recordingType,
				StartLatitude = latitude,
				StartLongitude = longitude,
				UserName = userName
			};

			// Replace changes every "trk" in the full path, so "flight.trk" becomes "flight.json".
			// OpenFile uses the same rule to find the sidecar.
			manifestFilePath = fileStream.Name.Replace("trk", "json");
			SaveManifest();
			// The pool starts with 100 buffers, and PushData adds more when it runs dry.
			bufferInfoPool = new BlockingCollection<BufferInfo>();

			for (int i = 0; i < 100; i++)
			{
				bufferInfoPool.Add(new BufferInfo { data = new byte[65536], length = 0, time = 0 });
			}

			// A fresh queue drops any buffers left from an earlier session before the new writer
			// thread starts reading.
			lock (messageQueue)
			{
				messageQueue = new ConcurrentQueue<BufferInfo>();
			}
			// active must be true before the thread starts, or WritingThread's loop would exit at
			// once.
			active = true;
			writeThread = new Thread(WritingThread);
			writeThread.Start();
		}

		static void SaveManifest()
		{
			var manifestData = Alvatec.Framework.Serializer.SerializeJson(manifest);
			using (StreamWriter sw = new StreamWriter(File.OpenWrite(manifestFilePath)))
			{
				sw.Write(manifestData);
			}
		}

		/// <summary>
		/// Does nothing unless a manifest exists. Clearing active makes the writer thread leave its
		/// loop after its current pause, close currentStream and end. StartRecording joins that
		/// thread before reusing the field.
		/// </summary>
		public static void StopRecording(double latitude, double longitude)
		{
			if (manifest != null)
			{
				manifest.EndLatitude = latitude;
				manifest.EndLongitude = longitude;
				manifest.EndTime = DateTime.UtcNow.ToFileTimeUtc();
				SaveManifest();
				active = false;
				// Swapping in an empty queue drops any buffers not yet written instead of writing
				// them after the stop.
				lock (messageQueue)
				{
					messageQueue = new ConcurrentQueue<BufferInfo>();
				}
			}
		}


		/// <summary>
		/// Serializes the packet into a new byte array and queues it. An empty serialization
		/// returns early, so no zero-length record comes from this path.
		/// </summary>
		public static void PushMessage(PacketBase msg)
		{
			byte[] data = null;
			MemoryStream ms = new MemoryStream();
			Alvatec.Framework.Serializer.Serialize(ms, msg);
			ms.Seek(0, SeekOrigin.Begin);
			if (ms.Length == 0)
				return;
			data = new byte[ms.Length];
			ms.Read(data, 0, data.Length);
			PushData(true, data, data.Length);
		}



		/// <summary>
		/// Ignored unless a recording is active. inputData.CopyTo copies the whole array, so
		/// inputData must be no longer than the 65536-byte buffer; length says how many of those
		/// bytes form the record.
		/// </summary>
		public static void PushData(bool sent, byte[] inputData, int length)
		{
			if (!active)
			{
				return;
			}

			// Refilling the pool before Take keeps Take from waiting on an empty pool.
			if (bufferInfoPool.Count == 0)
			{
				bufferInfoPool.Add(new BufferInfo { data = new byte[65536], length = 0, time = 0 });
			}

			var b = bufferInfoPool.Take();
			inputData.CopyTo(b.data, 0);
			b.length = length;
			// The timestamp marks when the data was queued, not when it is written, which can be
			// up to half a second later.
			b.time = DateTime.UtcNow.ToFileTimeUtc();
			lock (messageQueue)
			{
				messageQueue.Enqueue(b);
			}
		}

		/// <summary>
		/// Each pass drains the queue, flushes, then sleeps 500 ms. A record is a 4-byte
		/// little-endian 8, the 8-byte timestamp, a 4-byte payload length, then the payload. A
		/// 100-byte payload therefore takes 4 + 8 + 4 + 100 = 116 bytes, and ReadHeader reads the
		/// same layout.
		/// </summary>
		static void WritingThread()
		{
			while (active)
			{
				try
				{
					// Count is read once, so a pass writes only the items queued when it began;
					// later items wait for the next pass.
					int l = messageQueue.Count;
					for (int i = 0; i < l; i++)
					{
						BufferInfo item = null;
						try
						{
							messageQueue.TryDequeue(out item);
							if (item != null)
							{
								GetBytes(item.time, longData);
								WriteInt(longData.Length);
								currentStream.Write(longData, 0, longData.Length);
								WriteInt(item.length);
								currentStream.Write(item.data, 0, item.length);
							}
						}
						catch (Exception)
						{

						}
						finally
						{
							// The buffer goes back to the pool in finally, so a failed write still
							// returns it.
							if (item != null)
								bufferInfoPool.Add(item);
						}
					}
					currentStream.Flush();
				}
				catch (Exception)
				{
				}
				Thread.Sleep(500);
			}
			// Runs only after StopRecording clears active. The thread, not the caller, closes the
			// recording stream.
			currentStream.Close();
			currentStream.Dispose();
		}

		static void WriteInt(int p)
		{
			GetBytes(p, integerData);
			currentStream.Write(integerData, 0, integerData.Length);
		}

		/// <summary>
		/// Writes the value least significant byte first, so 0x01020304 becomes 04 03 02 01. The
		/// long overload below does the same over eight bytes, matching BitConverter on
		/// little-endian machines.
		/// </summary>
		static void GetBytes(int value, byte[] bytes)
		{
			bytes[0] = (byte)(value & 0xFF);
			bytes[1] = (byte)((value >> 8) & 0xFF);
			bytes[2] = (byte)((value >> 16) & 0xFF);
			bytes[3] = (byte)((value >> 24) & 0xFF);
		}


		static void GetBytes(long value, byte[] bytes)
		{
			bytes[7] = (byte)((value >> 56) & 0xFF);
			bytes[6] = (byte)((value >> 48) & 0xFF);
			bytes[5] = (byte)((value >> 40) & 0xFF);
			bytes[4] = (byte)((value >> 32) & 0xFF);
			bytes[3] = (byte)((value >> 24) & 0xFF);
			bytes[2] = (byte)((value >> 16) & 0xFF);
			bytes[1] = (byte)((value >> 8) & 0xFF);
			bytes[0] = (byte)(value & 0xFF);
		}


		public static bool IsReady
		{
			get;
			set;
		}


		static bool paused = false;
		public static bool Paused
		{
			get { return paused; }
			set
			{
				paused = value;
			}
		}
		public static Coordinate CurrentLocation { get; set; }

		public static Guid UserID { get; private set; }
		/// <summary>
		/// OpenFile overwrites this with the UserID of the opened recording.
		/// </summary>
		public static Guid loggingUserID = new Guid("6b643652-13b2-451a-a3da-274064335c57");

		public static DateTime StartTime { get; set; }
		public static DateTime EndTime { get; set; }

		public static AircraftStory UserAircraftStory { get; set; }

		/// <summary>
		/// ReadHeader reuses these for every record, so reading a header allocates nothing.
		/// </summary>
		static readonly byte[] dataSizeBuffer = new byte[4];
		static readonly byte[] timeStampBuffer = new byte[8];

		public static DateTime CurrentTime { get; internal set; }




		public static string CurrentFile { get; set; }

		/// <summary>
		/// Reads one RecorderFileHeader-sized block from the stream's current position and marshals
		/// it into the struct. The array is pinned so its address stays fixed while PtrToStructure
		/// copies from it.
		/// </summary>
		public static void GetFileInformation(FileStream stream, out RecorderFileHeader header, bool getEndTime = false)
		{
			RecorderFileHeader recorderFileHeader;
			int num = Marshal.SizeOf(typeof(RecorderFileHeader));
			byte[] array = new byte[num];
			stream.Read(array, 0, num);
			System.Runtime.InteropServices.GCHandle gchandle = System.Runtime.InteropServices.GCHandle.Alloc(array, System.Runtime.InteropServices.GCHandleType.Pinned);
			recorderFileHeader = (RecorderFileHeader)Marshal.PtrToStructure(gchandle.AddrOfPinnedObject(), typeof(RecorderFileHeader));
			gchandle.Free();
			header = recorderFileHeader;
		}

		/// <summary>
		/// Walks the records from the current position, adding each header position to Offsets, and
		/// reports the timestamp of the last header read. endTime stays DateTime.MaxValue if the
		/// stream is already at its end. A negative length, or one that runs past the end, stops
		/// the walk.
		/// </summary>
		public static void GetFileStats(FileStream stream, out DateTime endTime)
		{
			long position = stream.Position;
			endTime = DateTime.MaxValue;
			while (stream.Position < stream.Length)
			{
				Offsets.Add(stream.Position);
				DateTime t;
				int num = ReadHeader(stream, out t);
				endTime = t;
				if (num < 0 || num > stream.Length - stream.Position)
					break;
				byte[] array = new byte[num];
				stream.Read(array, 0, array.Length);
			}
		}

		public static RecorderFileManifest Manifest
		{
			get { return manifest; }
			set { manifest = value; }
		}

		public static float CurrentLoadingPercentage { get; private set; }

		public static DateTime LastSeekTime { get; private set; }

		/// <summary>
		/// Builds the whole replay index in one pass, leaving IsReady false until it finishes. It
		/// opens the track file and its sidecar, clears earlier results, and skips the leading
		/// binary header on older recordings. It then reads each record and routes its packet by
		/// type to AddToAircraftStories, and finally rewinds to the first record. EndTime is raised
		/// to the latest record time found.
		/// </summary>
		public static void OpenFile(string file)
		{
			IsReady = false;
			Mode = LiveReplayMode.Replaying;
			currentStream = File.OpenRead(file);


			// The sidecar manifest must exist next to the track file, since its path comes from
			// the same "trk" to "json" replacement.
			using (FileStream fs2 = File.OpenRead(file.Replace("trk", "json")))
			{
				manifest = Alvatec.Framework.Serializer.DeserializeJsonFromStreamDataContract<RecorderFileManifest>(fs2);
			}
			messageQueue = new ConcurrentQueue<BufferInfo>();


			AircraftStories.Clear();
			Offsets.Clear();
			TimeList.Clear();
			ATCMessages.Clear();
			EmittedATCMessages.Clear();

			StartTime = DateTime.FromFileTimeUtc(manifest.StartTime);
			EndTime = DateTime.FromFileTimeUtc(manifest.EndTime);
			CurrentLocation = new Coordinate(manifest.StartLongitude, manifest.StartLatitude);
			UserID = new Guid(manifest.UserID);
			loggingUserID = UserID;


			// Recordings whose manifest start time is before a fixed cutoff begin with a
			// RecorderFileHeader-sized block, so reading starts after it. Later recordings start
			// with records directly.
			if (manifest.StartTime < new DateTime(2018, 12, 19).ToFileTimeUtc())
			{
				int headerSize = Marshal.SizeOf(typeof(RecorderFileHeader));
				currentStream.Seek(headerSize, SeekOrigin.Begin);
			}

			// start is the first record's position. The stream is sent back here at the end so
			// that ReadPacket begins with the first packet.
			var start = currentStream.Position;
			int dataSize = 0;
			int conncectedCount = 0;
			DateTime lastPacketTime = DateTime.MinValue;
			while (currentStream.Position < currentStream.Length)
			{
				var pos1 = currentStream.Position;
				Offsets.Add(currentStream.Position);

				int dataLength = 0;
				var time = DateTime.MinValue;
				// A record of length 0 has no payload, so headers are read on until a non-empty
				// one or the end of the file. The Offsets entry just added then points at the
				// first header of that run.
				do
				{
					dataLength = ReadHeader(currentStream, out time);
					if (dataLength == 0 && currentStream.Position == currentStream.Length)
						break;
				}
				while(dataLength == 0);

				// Reaching the end right after a header means no payload follows, so the scan
				// stops. That last Offsets entry then has no matching TimeList entry.
				if (currentStream.Position == currentStream.Length)
					break;

				// A negative length, or one longer than the bytes left, ends the scan.
				if (dataLength < 0 || dataLength > currentStream.Length - currentStream.Position)
					break;

				dataSize = Math.Max(dataLength, dataSize);


				if (time > EndTime)
				{
					EndTime = time;
				}

				// For multiplayer recordings, a gap of more than 10 seconds between consecutive
				// records adds a bookmark to the user's story. A gap of 12.6 s is reported as 13
				// seconds.
				if (lastPacketTime != DateTime.MinValue)
				{
					if ((time - lastPacketTime).TotalSeconds > 10 && manifest.RecordingType == RecordingType.Multiplayer)
					{
						AddToAircraftStories(UserID, time, new ReplayEvent() { TimeStamp = time.ToFileTimeUtc(), Message = $"Discontinuity detected, app was deactivated/disconnected for {Math.Round((time - lastPacketTime).TotalSeconds)} seconds" }, true);
					}
				}
				lastPacketTime = time;




				// Deserialize is given exactly dataLength bytes, which leaves the stream at the
				// next record's header.
				var item = RenleLix.Cloud.Multiplayer.Shared.Serializer.Deserialize<PacketBase>(currentStream, dataLength);
				CurrentLoadingPercentage = (float)currentStream.Position / (float)currentStream.Length * 100.0f;

				// Each WelcomePacket after the first counts as a reconnection and gets a bookmark.
				if (item is WelcomePacket)
				{
					conncectedCount++;
					if (conncectedCount > 1)
					{
						AddToAircraftStories(UserID, time, new ReplayEvent() { Message = "Reconnected to Server - Possible Connection Issue Detected", Type = ReplayEventType.Bookmark }, true);
					}
				}
				else if (item is AircraftFrequencyTuning)
				{
					var afc = item as AircraftFrequencyTuning;
					if (afc.Frequencies.Length != 0)
					{
						for (int i = 0; i < afc.Frequencies.Length; i++)
						{
							var frequency = afc.Frequencies[i];
							// An integer frequency of 0 means tuned out. Otherwise the value is in
							// hundredths, so 12150 is shown as "121.500Mhz".
							if (frequency.IntegerFrequency == 0)
							{
								AddToAircraftStories(UserID, time, new ReplayEvent() { Message = $"Tuned out of all frequencies.", Type = ReplayEventType.Bookmark }, true);
							}
							else
							{
								AddToAircraftStories(UserID, time, new ReplayEvent() { Message = $"Tuned to {frequency.FacilityCode} {frequency.Type} {frequency.IntegerFrequency / 100F:#0.000}Mhz", Type = ReplayEventType.Bookmark }, true);
							}
						}
					}
				}
				else if (item is AircraftStateUpdateList)
				{
					// pl[0] is read, so each list must hold at least one update. Updates are
					// grouped by emitter so that each entity's story receives one array per
					// packet.
					var pl = (item as AircraftStateUpdateList).StateUpdates;
					bool userPackets = pl[0].EmitterID == UserID;
					foreach (var i in pl.GroupBy(x => x.EmitterID).ToArray())
					{
						AddToAircraftStories(i.Key, time, i.ToArray(), userPackets);
					}
				}
				else if (item is FlightStripsUpdate)
				{

					foreach (var i in (item as FlightStripsUpdate).FlightStrips)
					{
						bool isOwnAircraft = i.EntityID == UserID;
						AddToAircraftStories(i.EntityID, time, i, isOwnAircraft);
					}
				}
				else if (item is ATCFrequencyTuningConfirmation)
				{
					atcFrequencyTuningConfirmation = item as ATCFrequencyTuningConfirmation;
				}
				else if (item is MessageBase)
				{
					WorldEntity emmiter = (item as MessageBase).Emitter;
					bool own = emmiter.ID == UserID;
					AddToAircraftStories(emmiter.ID, time, item, own);
				}
				else if (item is EntityInfoUpdateList)
				{
					var eup = item as EntityInfoUpdateList;
					if (eup.Entities != null)
					{
						foreach (var i in eup.Entities)
						{
							bool own = i.ID == UserID;
							AddToAircraftStories(i.ID, time, i, false);
						}
					}
				}
				else if (item is RawPositionReportList)
				{
					// Each raw report is a separately serialized PositionReport, and one that
					// fails to deserialize is skipped. The user's reports are left out here
					// because the user's track comes from standalone PositionReport packets, which
					// the next branch keeps only for the user.
					var rpr = item as RawPositionReportList;
					var prs = new List<PositionReport>();
					foreach (var i in rpr.Reports)
					{
						using (MemoryStream ms = new MemoryStream())
						{
							ms.Write(i, 0, i.Length);
							ms.Seek(0, SeekOrigin.Begin);
							try
							{
								var pos = Alvatec.Framework.Serializer.Deserialize<PositionReport>(ms);
								if (pos.EmitterID != UserID)
									AddToAircraftStories(pos.EmitterID, time, pos, true);
							}
							catch (Exception)
							{

							}
						}
					}

				}
				else if (item is PositionReport)
				{
					//discard this if it's not our packet
					var pos = item as PositionReport;
					if (pos.EmitterID == UserID)
					{
						AddToAircraftStories(pos.EmitterID, time, pos, true);
					}
				}
				else if (item is DisconnectedEntitiesList)
				{
					// Each ID is wrapped in its own single-entry list because AddToStory reads
					// only IDs[0].
					foreach (var id in (item as DisconnectedEntitiesList).IDs)
					{
						AddToAircraftStories(id, time, new DisconnectedEntitiesList { IDs = new[] { id } }, false);
					}
				}
				else if (item is ReplayWarningMessage)
				{
					AddToAircraftStories(UserID, time, item as ReplayWarningMessage, true);
				}
				else if (item is ReplayEvent)
				{
					AddToAircraftStories(UserID, time, item as ReplayEvent, true);
				}
				else if (item is UserReportingMessage)
				{
					AddToAircraftStories((item as UserReportingMessage).ReportedUserID, time, item, true);
				}
				else if (item is DisciplinaryActionNotification)
				{
					AddToAircraftStories(UserID, time, item, true);
				}

				TimeList.Add(time);
			}

			// The user's story is kept in UserAircraftStory even when an ATC recording removes it
			// from AircraftStories. It drops out of the per-entity collection but stays reachable.
			UserAircraftStory = AircraftStories.Where(x => x.Key == UserID).FirstOrDefault().Value;
			if (manifest.RecordingType == RecordingType.ATC && UserAircraftStory != null)
				AircraftStories.Remove(UserAircraftStory.ID);
			if (UserAircraftStory != null)
			{
				StateStoryEvent lastState = null;
				foreach (var i in UserAircraftStory.StateUpdateEvents)
				{
					foreach (var j in i.States)
					{
						bool changed = false;
						bool exists = false;
						if (lastState != null)
						{
							for (int u = 0; u < lastState.States.Count; u++)
							{
								var jj = lastState.States[u];
								if (jj.ID == j.ID)
								{
									exists = true;
									if (string.Compare(jj.Value, j.Value, true) != 0)
									{
										changed = true;
									}
								}
							}
						}
						var name = AircraftStateInfo.GetName(j.ID);
					}
					lastState = i;
				}
			}

			currentStream.Seek(start, SeekOrigin.Begin);

			LastSeekTime = DateTime.UtcNow;

			IsReady = true;
			Paused = false;

		}

		/// <summary>
		/// Clears the manifest and replay results and marks the system not ready. Offsets and
		/// TimeList are left for the next OpenFile to clear.
		/// </summary>
		public static void Destroy()
		{
			IsReady = false;
			manifest = null;
			CurrentTime = DateTime.MinValue;
			AircraftStories.Clear();
			ATCMessages.Clear();
			EmittedATCMessages.Clear();
		}

		static void ShowAircraftStory(Guid guid)
		{
			if (manifest.RecordingType == RecordingType.ATC)
				return;
			if (!AircraftStories.ContainsKey(guid))
				return;
			var story = AircraftStories[guid];
			foreach (var i in story.EntityInfoEvents)
			{
				var ent = i.Item;
			}
			foreach (var i in story.StateUpdateEvents)
			{
				foreach (var s in i.States)
				{
				}
			}
			foreach (var i in story.AircraftConnection)
			{

			}
			foreach (var i in story.AltitudeEvents)
			{

			}
		}

		/// <summary>
		/// Gets the story for entityID, creating it on the entity's first packet, and adds the
		/// packet to it.
		/// </summary>
		static void AddToAircraftStories(Guid entityID, DateTime time, object packet, bool isUserAircraft)
		{
			AircraftStory story = null;
			if (!AircraftStories.TryGetValue(entityID, out story))
			{
				story = new AircraftStory() { ID = entityID };
				AircraftStories[entityID] = story;
			}
			AddToStory(time, packet, story);
		}

		/// <summary>
		/// Dispatches on the packet's runtime type, trying branches in order, so a packet matches
		/// the first type it fits. A packet of an unhandled type changes nothing.
		/// </summary>
		static void AddToStory(DateTime time, object packet, AircraftStory story)
		{
			// A new entity event starts when the story has none yet, when the last one was
			// terminated, or when the airplane's FlightID or the ATC entity's ATCSessionID differs
			// from the last one. Otherwise the packet is dropped and the current event keeps its
			// earlier entity data.
			if (packet is WorldEntity)
			{
				if (story.EntityInfoEvents.Any())
				{
					var last = story.EntityInfoEvents.Last();
					if (last.Terminated)
					{
						story.EntityInfoEvents.Add(new StoryEvent { StartTime = time, Item = packet, EndTime = DateTime.MaxValue });
						return;
					}

					if (last.Item is AirplaneEntity)
					{
						var li = last.Item as AirplaneEntity;
						var ent = packet as AirplaneEntity;
						if (li.FlightID != ent.FlightID)
						{
							last.EndTime = time;
							last.Terminated = true;
							story.EntityInfoEvents.Add(new StoryEvent { StartTime = time, Item = packet, EndTime = DateTime.MaxValue });
							return;
						}
					}
					else if (last.Item is ATCEntity)
					{
						var li = last.Item as ATCEntity;
						var ent = packet as ATCEntity;
						if (li.ATCSessionID != ent.ATCSessionID)
						{
							last.EndTime = time;
							last.Terminated = true;
							story.EntityInfoEvents.Add(new StoryEvent { StartTime = time, Item = packet, EndTime = DateTime.MaxValue });
							return;
						}
					}
				}
				else
				{
					story.EntityInfoEvents.Add(new StoryEvent { StartTime = time, Item = packet, EndTime = DateTime.MaxValue });
					return;
				}
			}
			else if (packet is UserReportingMessage || packet is DisciplinaryActionNotification)
			{
				// The display name comes from the entity's latest info event when that event holds
				// an AirplaneEntity; otherwise the localized unknown text is used.
				var last = story.EntityInfoEvents.LastOrDefault();
				AirplaneEntity ent = null;
				if (last != null)
				{
					ent = last.Item as AirplaneEntity;
				}
				var ghosting = new GhostingStoryEvent { StartTime = time, Name = ent != null ? ent.Name : AppResources.Global_Unknown, Item = packet as PacketBase, EndTime = DateTime.MaxValue };
				story.GhostingEvents.Add(ghosting);
				AircraftStory ownStory;
				// User reports are also added to the user's own story as the same event object, so
				// they appear in both timelines.
				if (packet is UserReportingMessage && AircraftStories.TryGetValue(UserID, out ownStory))
				{
					ownStory.GhostingEvents.Add(ghosting);
				}
			}
			else if (packet is MessageBase)
			{
				var msg = packet as MessageBase;
				bool shouldAdd = true;
				//Hide ATIS messages for ATC Recordings
				if (msg.FrequencyEntity.Type == ATCEntityType.ATIS && manifest.RecordingType == RecordingType.ATC)
				{
					shouldAdd = false;
				}
				if (shouldAdd)
				{
					// Each kept message is a single ATCMessageEvent object shared by the emitter's
					// story and the global ATCMessages list.
					var item = new ATCMessageEvent { StartTime = time, Item = msg, EndTime = DateTime.MaxValue };
					story.ATCMessages.Add(item);
					ATCMessages.Add(item);
				}
			}
			else if (packet is ATCFlightStrip)
			{
				// Flight strips are used only in ATC recordings and change nothing otherwise.
				if (manifest.RecordingType == RecordingType.ATC)
				{
					var str = packet as ATCFlightStrip;
					if (str.TunedFrequencies != null)
					{
						// A tuned frequency is recorded only if all four conditions hold. It must
						// differ from the story's last recorded FrequencyID, must not be ATIS, and
						// must appear in the latest tuning confirmation read so far. The entity
						// must also already have an info event to take its name from.
						foreach (var frequency in str.TunedFrequencies)
						{
							bool add = true;
							if (story.FrequencyChanges.Any())
							{
								add = false;
								if (story.FrequencyChanges.Last().Item.FrequencyID != frequency.FrequencyID)
								{
									add = true;
								}
							}
							if (!add)
								continue;
							if (frequency.Type == ATCEntityType.ATIS)
								continue;
							if (atcFrequencyTuningConfirmation == null)
							{
								continue;
							}

							if (!atcFrequencyTuningConfirmation.Frequencies.Where(x => x.FrequencyID == frequency.FrequencyID).Any())
							{
								continue;
							}

							var last = story.EntityInfoEvents.LastOrDefault();
							if (last == null)
							{
								continue;
							}
							var ent = last.Item as AirplaneEntity;
							story.Name = ent.Name;
							var item = new FrequencyChangedEvent { StartTime = time, Name = ent != null ? ent.Name : AppResources.Global_Unknown, Item = frequency, EndTime = DateTime.MaxValue };
							story.FrequencyChanges.Add(item);
						}
						return;
					}
				}
			}
			else if (packet is PositionReport)
			{
				var pr = packet as PositionReport;
				Vector3D pos = new Vector3D(pr.XPosition, pr.YPosition, pr.ZPosition);
				double lat = 0, lon = 0, alt = 0;
				Geodesy.WorldToLatLon(Ellipsoid.Default, ref pos, ref lat, ref lon, ref alt);

				if (story.Longitudes == null)
				{
					story.Latitudes = new List<float>();
					story.Longitudes = new List<float>();
					story.Altitudes = new List<float>();
				}

				// Track points are thinned: a point is kept only when Coordinate.Distance from the
				// last kept point exceeds 100, and the first point is always kept.
				bool add = false;
				float rlat = (float)MathHelperD.ToDegrees((float)lat), rlon = (float)MathHelperD.ToDegrees((float)lon);
				if (story.Latitudes.Count > 0)
				{
					float lastLat = story.Latitudes[story.Latitudes.Count - 1];
					float lastLon = story.Longitudes[story.Longitudes.Count - 1];
					var dis = Coordinate.Distance(lastLat, lastLon, rlat, rlon);
					if (dis > 100)
					{
						add = true;
					}
				}
				else
				{
					add = true;
				}
				if (add)
				{
					story.Latitudes.Add(rlat);
					story.Longitudes.Add(rlon);
					story.Altitudes.Add((float)alt);
				}
				// Ground, altitude and speed timelines are built only for the replayed user.
				if (pr.EmitterID == UserID)
				{
					bool isOnGround = (packet as PositionReport).IsOnGround;

					GroundStateStoryEvent lastEvent = null;
					if (story.GroundStateEvents.Any())
					{
						lastEvent = story.GroundStateEvents.Last();
					}
					// A ground event is added only when OnGround flips, which closes the previous
					// event at time. The first report always opens one.
					if (lastEvent == null || lastEvent.OnGround != isOnGround)
					{
						if (lastEvent != null)
							lastEvent.EndTime = time;
						story.GroundStateEvents.Add(new GroundStateStoryEvent { StartTime = time, OnGround = (packet as PositionReport).IsOnGround, EndTime = DateTime.MaxValue });
					}


					var vec = new Vector3D(pr.XPosition, pr.YPosition, pr.ZPosition);
					double alat = 0, alon = 0, aalt = 0;
					Geodesy.WorldToLatLon(Ellipsoid.Default, ref vec, ref alat, ref alon, ref aalt);

					double lastAltitude = 0;
					AltitudeStoryEvent lastAlt = null;
					if (story.AltitudeEvents.Any())
					{
						lastAlt = story.AltitudeEvents.Last();
						lastAltitude = lastAlt.Altitude;
					}
					// A new altitude event starts once the altitude moves more than 100 from the
					// last stored value, which is 0 when there are no events yet. Reports at 50
					// and then 150 open a single event at 150.
					if (Math.Abs(lastAltitude - aalt) > 100)
					{
						if (lastAlt != null)
							lastAlt.EndTime = time;
						story.AltitudeEvents.Add(new AltitudeStoryEvent { StartTime = time, Altitude = (int)aalt, EndTime = DateTime.MaxValue });
					}
					// MaxAltitude follows every report, while MaxSpeed below changes only when a
					// speed event is added.
					story.MaxAltitude = (int)Math.Max(aalt, story.MaxAltitude);

					float speed = ATCUtilities.GetVelocityInMetersPerSec((float)pr.XVelocity, (float)pr.YVelocity, (float)pr.ZVelocity);
					double lastSpeed = 0;
					SpeedStoryEvent lastSpeedEvent = null;
					if (story.SpeedEvents.Any())
					{
						lastSpeedEvent = story.SpeedEvents.Last();
						lastSpeed = lastSpeedEvent.Speed;
					}
					// Speed follows the same scheme with a threshold of 10, and values are stored
					// truncated to int.
					if (Math.Abs(lastSpeed - speed) > 10)
					{
						if (lastSpeedEvent != null)
							lastSpeedEvent.EndTime = time;
						story.SpeedEvents.Add(new SpeedStoryEvent { StartTime = time, Speed = (int)speed, EndTime = DateTime.MaxValue });
						story.MaxSpeed = (int)Math.Max(speed, story.MaxSpeed);
					}
				}
				var position = packet as PositionReport;
				// Position reports also build connection segments. The first report opens a
				// segment whose StartTime and EndTime equal time. A later report within 40 seconds
				// of the segment's EndTime extends it; a longer gap terminates it, opens a new
				// segment and ends the current entity event. Reports at 0, 30 and 100 s give
				// segments 0–30 and 100–100.
				StoryEvent lastConnection = null;
				if (story.AircraftConnection.Any())
				{
					lastConnection = story.AircraftConnection.Last();
					if (lastConnection.Terminated)
						lastConnection = null;
				}
				if (lastConnection == null)
				{
					lastConnection = new StoryEvent { StartTime = time, EndTime = time, Item = position };
					story.AircraftConnection.Add(lastConnection);
					return;
				}
				else
				{
					if ((time - lastConnection.EndTime).TotalSeconds > 40)
					{
						lastConnection.Terminated = true;
						lastConnection = new StoryEvent { StartTime = time, EndTime = time, Item = position };
						story.AircraftConnection.Add(lastConnection);
						if (story.EntityInfoEvents.Any())
						{
							story.EntityInfoEvents.Last().EndTime = time;
						}
					}
					else
					{
						if (lastConnection != null)
							lastConnection.EndTime = time;
						return;
					}
				}
			}
			else if (packet is DisconnectedEntitiesList)
			{
				// A disconnect terminates the entity's open connection segment, or adds a
				// zero-length terminated one if none is open. Terminating the last entity event
				// makes the next WorldEntity start a fresh event.
				var id = (packet as DisconnectedEntitiesList).IDs[0];
				StoryEvent lastConnection = null;
				if (story.AircraftConnection.Any())
				{
					lastConnection = story.AircraftConnection.Last();
					if (!lastConnection.Terminated)
					{
						lastConnection.EndTime = time;
						lastConnection.Terminated = true;
					}
					else
					{
						lastConnection = new StoryEvent { StartTime = time, EndTime = time };
						lastConnection.Terminated = true;
						story.AircraftConnection.Add(lastConnection);
					}
				}
				else
				{
					lastConnection = new StoryEvent { StartTime = time, EndTime = time };
					lastConnection.Terminated = true;
					story.AircraftConnection.Add(lastConnection);
				}
				if (story.EntityInfoEvents.Any())
				{
					var last = story.EntityInfoEvents.Last();
					last.Terminated = true;
					last.EndTime = time;
				}
			}
			else if (packet is AircraftStateInfo[])
			{
				// Builds a new full snapshot. It copies the previous snapshot's entries, overlays
				// the incoming values by ID and appends IDs not seen before. For example, {A=1,
				// B=2} plus {B=3, C=4} gives {A=1, B=3, C=4}, and the previous snapshot's EndTime
				// becomes time.
				var packets = packet as AircraftStateInfo[];
				StateStoryEvent lastStateEvent = new StateStoryEvent { StartTime = time, EndTime = DateTime.MaxValue };
				if (story.StateUpdateEvents.Any())
				{
					var lastStateUpdateEvent = story.StateUpdateEvents.Last();
					lastStateUpdateEvent.EndTime = time;

					for (int i = 0; i < lastStateUpdateEvent.States.Count; i++)
					{
						lastStateEvent.States.Add(new AircraftStateInfo(lastStateUpdateEvent.States[i]));
					}
				}
				for (int i = 0; i < packets.Length; i++)
				{
					var packet2 = packets[i];
					bool found = false;
					foreach (var storyStateItem in lastStateEvent.States)
					{
						if (storyStateItem.ID == packet2.ID)
						{
							storyStateItem.Value = packet2.Value;
							storyStateItem.Force = packet2.Force;
							found = true;
						}
					}
					if (!found)
					{
						// An incoming entry with no match is added as the incoming object itself.
						lastStateEvent.States.Add(packet2);
					}
				}
				story.StateUpdateEvents.Add(lastStateEvent);
				return;
			}
			else if (packet is ReplayWarningMessage)
			{
				var message = packet as ReplayWarningMessage;
				story.WarningMessages.Add(new WarningMessageStoryEvent { StartTime = time, MessageType = message.MessageType, Message = message.Message, Item = message, EndTime = DateTime.MaxValue });
			}
			else if (packet is ReplayEvent)
			{
				var item = packet as ReplayEvent;
				story.ReplayEvents.Add(new ReplayStoryEvent { StartTime = time, Type = item.Type, Message = item.Message, Item = item });
			}
		}

		/// <summary>
		/// Needs a file opened by OpenFile with at least one record, since TimeList[0] is read, and
		/// times before that record are clamped to it. The stream moves to the first record whose
		/// time is at or after the target; if there is none, the position stays unchanged. It then
		/// gathers every entity info event and state snapshot whose range contains time and raises
		/// TimeReset with them and the new time.
		/// </summary>
		public static void SetCurrentTime(DateTime time)
		{
			// Locking currentStream keeps this seek from interleaving with a ReadPacket running on
			// another thread.
			lock (currentStream)
			{
				if (time < LiveReplaySystem.TimeList[0])
				{
					time = LiveReplaySystem.TimeList[0];
				}

				for (int i = 0; i < TimeList.Count; i++)
				{
					if (TimeList[i] >= time)
					{
						var offset = Offsets[i];
						LiveReplaySystem.LastSeekTime = DateTime.UtcNow;
						currentStream.Seek(offset, SeekOrigin.Begin);
						break;
					}
				}

				var entities = new List<WorldEntity>();
				var states = new List<AircraftStateInfo>();
				foreach (var i in AircraftStories)
				{
					foreach (var j in i.Value.EntityInfoEvents)
					{
						// EndTime is exclusive, so a time that falls exactly on a boundary belongs
						// to the later event.
						if (time >= j.StartTime && time < j.EndTime)
						{
							entities.Add((WorldEntity)j.Item);
						}
					}
					foreach (var j in i.Value.StateUpdateEvents)
					{
						if (time >= j.StartTime && time < j.EndTime)
						{
							states.AddRange(j.States.ToArray());
						}
					}
				}
				foreach (var i in states)
				{
					if (i.EmitterID == UserID)
					{
						var name = AircraftStateInfo.GetName(i.ID);
					}
				}
				var packet = new EntityInfoUpdateList();
				packet.Entities = entities.ToArray();
				var packetState = new AircraftStateUpdateList();
				packetState.StateUpdates = states.ToArray();
				TimeReset.Invoke(null, new ReplayTimeResetEventArgs { EntityInfoUpdateList = packet, AircraftStateUpdateList = packetState, NewTime = time });
			}
		}


		/// <summary>
		/// Reads one record header at the stream position: a 4-byte field that is overwritten
		/// unused, the 8-byte file-time timestamp, then the 4-byte payload length, which is
		/// returned. The stream is left at the start of the payload.
		/// </summary>
		static int ReadHeader(FileStream stream, out DateTime timestamp)
		{
			stream.Read(dataSizeBuffer, 0, 4);
			stream.Read(timeStampBuffer, 0, 8);
			long val = BitConverter.ToInt64(timeStampBuffer, 0);
			try
			{

				timestamp = DateTime.FromFileTimeUtc(val);
			}
			catch
			{
				// On an unreadable timestamp before a fixed absolute offset, reading restarts at
				// that offset. Later in the file the position is kept and the time is MinValue.
				if (stream.Position - 12 < 863)
				{
					stream.Seek(863, SeekOrigin.Begin);
					stream.Read(dataSizeBuffer, 0, 4);
					stream.Read(timeStampBuffer, 0, 8);
					val = BitConverter.ToInt64(timeStampBuffer, 0);
					timestamp = DateTime.FromFileTimeUtc(val);
				}
				else
				{
					timestamp = DateTime.MinValue;
				}
			}
			long position = stream.Position;
			stream.Read(dataSizeBuffer, 0, 4);

			return BitConverter.ToInt32(dataSizeBuffer, 0);
		}

		/// <summary>
		/// Reads the next record from the shared stream under the same lock as SetCurrentTime. It
		/// returns null when the length is negative or longer than the bytes left, or when
		/// deserializing fails. The timestamp is set from the header in every case.
		/// </summary>
		public static PacketBase ReadPacket(out DateTime timestamp)
		{
			lock (currentStream)
			{
				int dataLength = ReadHeader(currentStream, out timestamp);

				if (dataLength < 0 || dataLength > currentStream.Length - currentStream.Position)
					return null;

				try
				{
					var item = RenleLix.Cloud.Multiplayer.Shared.Serializer.Deserialize<PacketBase>(currentStream, dataLength);
					return item;
				}
				catch
				{
					return null;
				}
			}

		}
	}
}
