/*
 * Records a session's network packets to a binary track file with a JSON manifest beside it, and
 * later loads such a file for replay. While recording, PushMessage and PushData copy each packet
 * into a pooled 64 KB buffer and queue it. A background thread started by StartRecording writes
 * the queue every half second, each record being a length-prefixed timestamp followed by a
 * length-prefixed payload, until StopRecording clears the active flag. OpenFile scans a whole
 * recording once, building the parallel TimeList and Offsets index and per-entity AircraftStory
 * timelines, then rewinds to the first record. During playback ReadPacket reads records in order,
 * and SetCurrentTime seeks by time and raises TimeReset with the entity and state snapshot for
 * that moment; both use the shared stream under a lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Linq;
using System.Threading;
using Alvatec.InfiniteRunway.ATC;
using Alvatec.InfiniteRunway.ATC.Logging;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// This class is used for both recording and replaying of Live ATC packets.
    /// Be sure to call SetupLiveReplaySystem when the server has connected
    /// </summary>
    public class LiveReplaySystem
    {
        /// <summary>
        /// Starts with an empty handler so SetCurrentTime can raise it without a null check;
        /// subscribers receive the entity and state snapshot for the new playback time.
        /// </summary>
        public static event EventHandler<ReplayTimeResetEventArgs> TimeReset = (e, p) => { };

        /// <summary>
        /// Shared by both modes: StartRecording builds it, StopRecording completes it and OpenFile
        /// loads it from the JSON sidecar; Destroy sets it back to null.
        /// </summary>
        private static LiveReplaySystem.RecorderFileManifest manifest;
        /// <summary>
        /// Path of the JSON sidecar that SaveManifest writes; derived from the track file name in
        /// StartRecording.
        /// </summary>
        private static string manifestFilePath;

        #region public enums

        public enum LiveReplayMode
        {
            Unknown,
            Recording,
            Replaying
        }

        public enum PacketDirection
        {
            Received,
            Sent
        }

        #endregion public enums

        #region Private Vars

        /// <summary>
        /// Thread that writes queued packets to the replay file
        /// </summary>
        private static Thread writeThread = null;

        /// <summary>
        /// Are we writing this file
        /// </summary>
        private static bool active = false;

        /// <summary>
        /// Current File Handle
        /// </summary>
        private static FileStream currentStream = null;

        /// <summary>
        /// Used for buffer
        /// </summary>
        protected static BlockingCollection<BufferInfo> bufferInfoPool;

        /// <summary>
        /// List of messages that need to be written
        /// </summary>
        private static ConcurrentQueue<BufferInfo> messageQueue = new ConcurrentQueue<BufferInfo>();

        /// <summary>
        /// Buffer for timestamps when writing data.
        /// </summary>
        private static byte[] longData = new byte[8];

        /// <summary>
        /// Buffer for integers when writing data.
        /// </summary>
        private static byte[] integerData = new byte[4];

        /// <summary>
        /// List of packets during the recording, used for indexing.
        /// </summary>
        public static List<DateTime> TimeList { get; } = new List<DateTime>();

        /// <summary>
        /// Stores the offsets of every packet in the file
        /// </summary>
        public static List<Int64> Offsets { get; } = new List<Int64>();

        /// <summary>
        /// List of ATC messages that have been transmitted
        /// </summary>
        public static List<ATCMessageEvent> ATCMessages = new List<ATCMessageEvent>();
		/// <summary>
		/// Cleared by OpenFile together with ATCMessages before each load.
		/// </summary>
		public static List<ATCMessageEvent> EmittedATCMessages = new List<ATCMessageEvent>();
		/// <summary>
		/// Most recent tuning confirmation met while OpenFile scans the file; AddToStory checks
		/// flight-strip frequencies against it, so the result depends on the order of packets in
		/// the recording.
		/// </summary>
		static ATCFrequencyTuningConfirmation atcFrequencyTuningConfirmation;

		/// <summary>
		/// List of aircrafts with their events.
		/// </summary>
		public static Dictionary<Guid, AircraftStory> AircraftStories { get; set; } = new Dictionary<Guid, AircraftStory>();

		#endregion Private Vars

		#region Public Vars

		/// <summary>
		/// Are we recording or playing back.
		/// </summary>
		public static LiveReplayMode Mode { get; set; }

		/// <summary>
		/// True if the live replay system is ready to playback our recording
		/// </summary>
		public static bool IsReady { get; set; }

        /// <summary>
        /// If we are playing back a recording is it paused
        /// </summary>
        static bool paused = false;

        /// <summary>
        /// If we are playing back a recording, return the current state.        /// 
        /// </summary>
        public static bool Paused
        {
            get { return paused; }

            set
            {
                paused = value;
            }
        }

        /// <summary>
        /// If we are playing back do we scale the timestamps
        /// </summary>
        public static double TimeScale { get; set; } = 1;

		/// <summary>
		/// If we are playing back, return the current time.
		/// </summary>
		public static DateTime CurrentTime { get; internal set; }

		/// <summary>
		/// If we are playing back, return the current file.
		/// </summary>
		public static string CurrentFile { get; set; }

		/// <summary>
		/// Current location of the user. Only used when playing back.
		/// </summary>
		public static Coordinate CurrentLocation { get; set; }

        /// <summary>
        /// The user GUID that we are loading from
        /// </summary>
        public static Guid UserID { get; private set; }

        /// <summary>
        /// The base directory for Replay files.
        /// </summary>
        public static string ReplayStorageDirectory { get; }

        /// <summary>
        /// When was the last seek completed
        /// </summary>
        public static DateTime LastSeekTime { get; private set; }

        /// <summary>
        /// The time that this recording started. 
        /// </summary>
        public static DateTime StartTime { get; set; }

        /// <summary>
        /// The time this recording ended.
        /// </summary>
        public static DateTime EndTime { get; set; }

        /// <summary>
        /// The story of the users aircraft.
        /// </summary>
        public static AircraftStory UserAircraftStory { get; set; }

        /// <summary>
        /// When we are playing back, this is set to our loading progress.
        /// </summary>
        public static float CurrentLoadingPercentage { get; private set; }

		/// <summary>
		/// Get and Set the Replay file manifest.
		/// </summary>
		public static RecorderFileManifest Manifest
		{
			get
			{
				return manifest;
			}

			set
			{
				manifest = value;
			}
		}

		/// <summary>
		/// If we are recording, then this GUID is equal to our current GUID so we log our packets.
		/// If we are not, we don't care.
		/// </summary>
		public static Guid loggingUserID = new Guid("6b643652-13b2-451a-a3da-274064335c57");

        /// <summary>
        /// Buffer for the size of each packet
        /// </summary>
        static readonly byte[] dataSizeBuffer = new byte[4];

        /// <summary>
        /// Buffer for the timestamp of each packet
        /// </summary>
        static readonly byte[] timeStampBuffer = new byte[8];

		#endregion Public Vars

		/// <summary>
		/// Create a live replay system instance.
		/// </summary>
		public LiveReplaySystem()
        {
        }

        static LiveReplaySystem()
        {
            // Ends with a directory separator so a recording file name can be appended directly;
            // computed once, when the class is first used.
            ReplayStorageDirectory = Alvatec.Framework.FileSystem.AppDataRoot + "RenleLix" + Path.DirectorySeparatorChar + "Recordings" + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Resets the replay state.
        /// </summary>
        public static void Destroy()
        {
            // Only the ready flag, the manifest and the current time are reset; stories, offsets
            // and the time index remain until the next OpenFile clears them.
            IsReady = false;
            manifest = null;
            CurrentTime = DateTime.MinValue;
        }

        #region Import Replay

        /// <summary>
        /// Import a Replay file.
        /// </summary>
        /// <param name="importedFile"></param>
        public static void ImportFile(string importedFile)
        {

        }
        /// <summary>
        /// Fixed binary layout read raw from the start of a track file by GetFileInformation, and
        /// whose size OpenFile skips for recordings started before a cutoff; Pack = 1 removes
        /// alignment gaps, so Marshal.SizeOf gives the exact number of bytes to read or skip.
        /// </summary>
        [ObsoleteAttribute]
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        public struct RecorderFileHeader
        {
            public UInt16 Version;

            /// <summary>
            /// Private, so it cannot be read from outside, but it still occupies its byte-sized
            /// slot in the marshalled layout.
            /// </summary>
            private RecordingType RecordingType;

            /// <summary>
            /// A ByValTStr field holds at most SizeConst - 1 characters plus a terminator, and with
            /// CharSet.Unicode each character takes two bytes, so this field uses 74 bytes; a GUID
            /// string in its usual 36-character form fits exactly.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
            public string UserID;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
            public string FlightID;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
            public string AircraftID;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
            public string LiveryID;

            /// <summary>
            /// Five characters including the terminator, so at most four characters of text, taking
            /// 10 bytes in the Unicode layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string StartAirport;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
            public string EndAirport;

            public double StartLatitude;

            public double StartLongitude;

            public Int64 StartTime;

            public Int64 EndTime;

            public double EndLatitude;

            public double EndLongitude;

            /// <summary>
            /// Extends the layout to its fixed size; nothing here reads its contents.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 368 + 128)]
            public byte[] Padding;
        }

        /// <summary>
        /// Marshals the struct into a temporary unmanaged block of Marshal.SizeOf bytes and copies
        /// that block into a new managed array, giving the same byte layout that GetFileInformation
        /// reads back with PtrToStructure; the unmanaged block is freed before returning.
        /// </summary>
        private static byte[] getBytes(RecorderFileHeader aux)
        {
            int size = Marshal.SizeOf(aux);
            IntPtr ptr = Marshal.AllocHGlobal(size);
            byte[] bytes = new byte[size];
            Marshal.StructureToPtr(aux, ptr, true);
            Marshal.Copy(ptr, bytes, 0, size);
            Marshal.FreeHGlobal(ptr);
            return bytes;
        }

        #endregion Import Replay

        #region Recording

        /// <summary>
        /// Starts recording Live Packets
        /// </summary>
        public static void StartRecording(Guid userID, Guid sessionID, string userName, double latitude, double longitude, RecordingType recordingType, Guid aircraftID, Guid liveryID, FileStream fileStream)
		{
			// The caller opens fileStream; from here the writer thread writes to it and is the one
			// that closes it once recording stops.
			Mode = LiveReplayMode.Recording;
			// A writer thread from a stopped recording must finish closing its stream first.
			if (writeThread != null && !active)
				writeThread.Join();
			// Assigned before the writer thread starts, because that thread writes only through
			// this field.
			currentStream = fileStream;

            // Version is 1, and both start and end times are set to now as UTC file-time ticks
            // (100-nanosecond units); StopRecording later overwrites the end time and end
            // position. GUIDs are stored as lowercase strings, which OpenFile parses back with new
            // Guid.
            manifest = new RecorderFileManifest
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

            // String.Replace swaps every occurrence of trk in the full path, so for a file named
            // flight.trk the manifest becomes flight.json in the same folder; OpenFile derives the
            // sidecar name by the same rule.
            manifestFilePath = fileStream.Name.Replace("trk", "json");

            // Written at once, so a recording that never reaches StopRecording still has a sidecar
            // holding its start data.
            SaveManifest();

			// A fresh pool of 100 buffers of 65,536 bytes, about 6.5 MB, is created for each
			// recording; PushData adds further buffers only when the pool runs dry.
			bufferInfoPool = new BlockingCollection<BufferInfo>();
			for (int i = 0; i < 100; i++)
				bufferInfoPool.Add(new BufferInfo { data = new byte[1024 * 64], length = 0, time = 0 });

			// Replacing the queue discards anything left from a previous recording; PushData
			// enqueues under the same lock, so it never adds to a queue while the field is being
			// swapped.
			lock (messageQueue)
				messageQueue = new ConcurrentQueue<BufferInfo>();

			// Set before the thread starts so its loop condition already holds and PushData begins
			// accepting packets.
			active = true;

			// A new foreground thread is created for each recording; it runs WritingThread until
			// active is cleared and then closes currentStream.
			writeThread = new Thread(WritingThread);
			writeThread.Start();
        }

        /// <summary>
        /// Serializes the whole manifest to JSON and writes it to manifestFilePath; called once
        /// when recording starts and again when it stops.
        /// </summary>
        private static void SaveManifest()
        {
            var manifestJson = Serializer.SerializeJson(manifest);

            using (var manifestStream = new StreamWriter(File.OpenWrite(manifestFilePath)))
            {
                manifestStream.Write(manifestJson);
            }
        }

        /// <summary>
        /// Stops recording live packets
        /// </summary>
        public static void StopRecording(double latitude, double longitude)
        {
            // Has no effect unless a manifest exists, so calling it without a prior
            // StartRecording, or after Destroy, does nothing.
            if (manifest != null)
            {
                manifest.EndLatitude = latitude;
                manifest.EndLongitude = longitude;
                manifest.EndTime = DateTime.UtcNow.ToFileTimeUtc();

                // The sidecar is rewritten with the end position and time before the writer thread
                // is told to stop.
                SaveManifest();

                // PushData drops packets as soon as this is false; the writer thread notices it
                // only after its current pass and half-second sleep, then closes the stream.
                active = false;

                lock (messageQueue)
                    messageQueue = new ConcurrentQueue<BufferInfo>();
            }
        }

        /// <summary>
        /// Serializes a packet and pushes it into the TCP queue
        /// </summary>
        /// <param name="msg">The packet to record</param>
        public static void PushMessage(PacketBase msg)
        {
            // Serializes into memory first so the exact byte length is known, then queues the copy
            // through PushData like a raw packet.
            byte[] msgData = null;

			using (MemoryStream s = new MemoryStream())
			{
				Serializer.Serialize(s, msg);
				// Rewinds the MemoryStream so the Read below starts at the first serialized byte
				// instead of the end.
				s.Seek(0, SeekOrigin.Begin);

				// A packet that serializes to no bytes is not recorded.
				if (s.Length == 0) return;

				msgData = new byte[s.Length];
				s.Read(msgData, 0, msgData.Length);
			}

			PushData(true, msgData, msgData.Length);
        }

        /// <summary>
        /// When receiving a new byte[] from the server (that is warranted to make a valid packet) - push it into the TCP queue
        /// </summary>
        /// <param name="sent">If its a received packet, true (if its a send packet, false)</param>
        /// <param name="inputData">Data to put into the TCP queue</param>
        /// <param name="length">The length of the input data</param>
        public static void PushData(bool sent, byte[] inputData, int length)
        {
            // Packets pushed before StartRecording or after StopRecording are ignored.
            if (!active) return;

            // Grows the pool by one buffer when all are in use, so Take below normally gets a
            // buffer instead of waiting for the writer to return one.
            if (bufferInfoPool.Count == 0)
                bufferInfoPool.Add(new BufferInfo { data = new byte[1024 * 64], length = 0, time = 0 });

            var d = bufferInfoPool.Take();

            // Copies all of inputData; Array.CopyTo throws when it is longer than 65,536 bytes, so
            // callers must keep each packet within one buffer.
            inputData.CopyTo(d.data, 0);
            d.length = length;
            // Stamped when queued rather than when written, as UTC file-time ticks; OpenFile later
            // turns this value back into a DateTime.
            d.time = DateTime.UtcNow.ToFileTimeUtc();

            // The lock keeps StartRecording or StopRecording from swapping the queue field between
            // reading it and enqueuing into it.
            lock (messageQueue)
                messageQueue.Enqueue(d);
        }

        /// <summary>
        /// Continuously write out packets that are in the TCP queue.
        /// </summary>
        private static void WritingThread()
        {
            // Each pass drains the queue, flushes, then sleeps, so records reach the file in
            // batches. A record is a 4-byte length (always 8), the 8-byte timestamp, a 4-byte
            // payload length and the payload: a 300-byte packet takes 4 + 8 + 4 + 300 = 316 bytes.
            // ReadHeader reads this same layout back.
            while (active)
            {
                try
                {
                    // The count is taken once so the pass ends even while PushData keeps adding;
                    // newer packets wait for the next pass.
                    int c = messageQueue.Count;
                    for (int i = 0; i < c; i++)
					{
                        BufferInfo d = null;

                        try
						{
							messageQueue.TryDequeue(out d);

                            if (d != null)
							{
								// The timestamp is preceded by its own length, and those four
								// bytes are the first ones ReadHeader reads and then overwrites.
								GetBytes(d.time, longData);
								WriteInt(longData.Length);
								currentStream.Write(longData, 0, longData.Length);
								WriteInt(d.length);
								// Only the first d.length bytes are written; the rest of the 64 KB
								// buffer still holds bytes from earlier packets.
								currentStream.Write(d.data, 0, d.length);
                            }
						}
                        catch (Exception)
                        { }
						finally
						{
                            // The buffer goes back to the pool whether or not the write succeeded,
                            // so a failed write does not shrink the pool.
                            if (d != null)
							    bufferInfoPool.Add(d);
						}
					}
					// Flushed once per pass rather than after every record.
					currentStream.Flush();
				}
				catch (Exception)
				{ }

                // Sets the batching interval; it is also roughly how long the stream stays open
                // after StopRecording clears active.
                Thread.Sleep(500);
            }
            // Closed by the writer thread itself; StartRecording joins this thread before
            // assigning a new stream.
            currentStream.Close();
            currentStream.Dispose();
        }

        /// <summary>
        /// Writes p as four little-endian bytes through the shared integerData buffer; only the
        /// writer thread calls it.
        /// </summary>
        private static void WriteInt(int p)
        {
            GetBytes(p, integerData);
            currentStream.Write(integerData, 0, integerData.Length);
        }

        /// <summary>
        /// Least significant byte first: 300 (0x12C) becomes 2C 01 00 00.
        /// </summary>
        private static void GetBytes(int value, byte[] bytes)
        {
            bytes[0] = (byte)((value >> (0 * 8)) & 0xff);
            bytes[1] = (byte)((value >> (1 * 8)) & 0xff);
            bytes[2] = (byte)((value >> (2 * 8)) & 0xff);
            bytes[3] = (byte)((value >> (3 * 8)) & 0xff);
        }

        /// <summary>
        /// Same least-significant-first order for 64-bit values, filling positions 7 down to 0 of
        /// the given buffer, which must hold at least eight bytes.
        /// </summary>
        private static void GetBytes(Int64 value, byte[] bytes)
        {
            bytes[7] = (byte)((value >> (7 * 8)) & 0xff);
            bytes[6] = (byte)((value >> (6 * 8)) & 0xff);
            bytes[5] = (byte)((value >> (5 * 8)) & 0xff);
            bytes[4] = (byte)((value >> (4 * 8)) & 0xff);
            bytes[3] = (byte)((value >> (3 * 8)) & 0xff);
            bytes[2] = (byte)((value >> (2 * 8)) & 0xff);
            bytes[1] = (byte)((value >> (1 * 8)) & 0xff);
            bytes[0] = (byte)((value >> (0 * 8)) & 0xff);
        }


        #endregion Recording

        #region Replaying

        /// <summary>
        /// Helper functions to get directly the information of a file header
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="header"></param>
		/// <param name="getEndTime"></param>
        public static void GetFileInformation(FileStream stream, out RecorderFileHeader header, bool getEndTime = false)
        {

            // Reads Marshal.SizeOf bytes from the current position, so the stream must sit at the
            // start of the header, and leaves it just past the header.
            int headerSize = Marshal.SizeOf(typeof(RecorderFileHeader));
            byte[] headerData = new byte[headerSize];
            stream.Read(headerData, 0, headerSize);

            // Pinning stops the array from moving while PtrToStructure reads it through a raw
            // address; the handle is freed as soon as the struct is built.
            GCHandle handle = GCHandle.Alloc(headerData, GCHandleType.Pinned);
            RecorderFileHeader fileHeader = (RecorderFileHeader)Marshal.PtrToStructure(
                handle.AddrOfPinnedObject(),
                typeof(RecorderFileHeader));
            handle.Free();
            header = fileHeader;
        }

        /// <summary>
        /// Used for getting offsets of file etc.
        /// </summary>
        /// <param name="stream"></param>
        public static void GetFileStats(FileStream stream, out DateTime endTime)
        {

            // Appends one offset per record to the shared Offsets list, which is not cleared here;
            // endTime ends as the timestamp of the last header read, or MaxValue when the stream
            // is already at its end.
            long currentOffset = stream.Position;
			endTime = DateTime.MaxValue;

            while (stream.Position < stream.Length)
            {
                Offsets.Add(stream.Position);
                var size = ReadHeader(stream, out endTime);
                // Stops at the first size that would run past the end of the stream; that record's
                // offset has already been added.
                if (!IsValidPacketSize(stream, size))
                    break;
                // The payload is read only to move the stream past it.
                byte[] tmp = new byte[size];
                stream.Read(tmp, 0, tmp.Length);
            }
        }

        /// <summary>
        /// Opens a recording file to be replayed.
        /// </summary>
        /// <param name="file">The absolute path of the recording file.</param>
        public static void OpenFile(string file)
        {
            // Cleared first so playback code treats the system as not ready while the whole file
            // is scanned; set again at the end.
            IsReady = false;

            Mode = LiveReplayMode.Replaying;

            Log.DisableConsoleOutput = true;

			// Stays open as the playback stream for ReadPacket and SetCurrentTime; the scan below
			// reads through it and then rewinds.
			currentStream = File.OpenRead(file);

			// The manifest comes from the sidecar whose name swaps trk for json, the same rule
			// StartRecording uses when writing it.
			using (FileStream fs = File.OpenRead(file.Replace("trk", "json")))
			{
				manifest = Serializer.DeserializeJsonFromStream<RecorderFileManifest>(fs);
			}

			messageQueue = new ConcurrentQueue<BufferInfo>();

			// Every index and timeline is emptied so a second OpenFile does not mix data from the
			// previous recording.
			AircraftStories.Clear();
			Offsets.Clear();
			TimeList.Clear();
			ATCMessages.Clear();
			EmittedATCMessages.Clear();

			// Manifest times are file-time ticks; EndTime is only a starting value that the scan
			// raises to the latest packet time found.
			StartTime = DateTime.FromFileTimeUtc(manifest.StartTime);

			EndTime = DateTime.FromFileTimeUtc(manifest.EndTime);

			CurrentLocation = new Coordinate(manifest.StartLongitude, manifest.StartLatitude);

            // Parses the lowercase GUID string from the manifest; a malformed string throws here
            // and loading stops.
            UserID = new Guid(manifest.UserID);
			// Keeps loggingUserID equal to the ID of the user being replayed.
			loggingUserID = UserID;

			// Recordings whose manifest start time is before a fixed cutoff begin with a raw
			// RecorderFileHeader, which is skipped; later ones start directly with records.
			if (manifest.StartTime < new DateTime(2018, 12, 19).ToFileTimeUtc())
            {

                // back then we just saved the struct contents to disk - so skip ahead to the start of the actual data
                int skipAhead2 = Marshal.SizeOf(typeof(RecorderFileHeader));
                currentStream.Seek(skipAhead2, SeekOrigin.Begin);
			}
            // Position of the first record, restored after the scan so playback starts from the
            // beginning.
            long currentOffset = currentStream.Position;

            int sizeTemp = 0;
            // Counts WelcomePackets; the first is the initial connection, so only later ones are
            // bookmarked as reconnects.
            int reconnects = 0;
			// MinValue means no packet has been seen yet, so the first packet never triggers the
			// gap check.
			DateTime lastTime = DateTime.MinValue;

			while (currentStream.Position < currentStream.Length)
            {
                var originalPosition = currentStream.Position;

                // Taken before the header is read, so Offsets[i] points at the start of record i;
                // TimeList gets its matching entry at the end of the iteration, keeping both lists
                // index-aligned for SetCurrentTime.
                Offsets.Add(currentStream.Position);

                int size = 0;
                DateTime time = DateTime.MinValue;

                // Records with a zero payload size are passed over by reading the next header; the
                // offset added above still points at the first of them.
                do
                {
                    size = ReadHeader(currentStream, out time);

                    if (size == 0 && currentStream.Position == currentStream.Length)
						break;

                } while (size == 0);

				// A header that ends exactly at the end of the file has no payload to read, so the
				// scan stops there.
				if (currentStream.Position == currentStream.Length)
					break;

				// A negative size or one running past the end of the file ends the scan; Offsets
				// then holds one entry more than TimeList.
				if (!IsValidPacketSize(currentStream, size))
					break;

				sizeTemp = Math.Max(size, sizeTemp);

				// Raises EndTime to the latest packet time, so a manifest whose end time is too
				// early still covers the whole file.
				if ((time > EndTime))
				{
					EndTime = time;
				}

				if (lastTime != DateTime.MinValue)
				{
					// In multiplayer recordings a gap of more than 10 seconds between consecutive
					// packets becomes a user event: packets at t and t + 25 s produce a message
					// giving 25 seconds.
					if ((time - lastTime).TotalSeconds > 10
						&& manifest.RecordingType == RecordingType.Multiplayer)
					{
						AddToAircraftStories(UserID, time, new Alvatec.InfiniteRunway.ATC.ReplayEvent
						{
							TimeStamp = time.ToFileTimeUtc(),
							Message = string.Format("Discontinuity detected, app was deactivated/disconnected for {0} seconds", Math.Round((time - lastTime).TotalSeconds)),
						}, true);
					}
				}

				lastTime = time;

				var p = Serializer.Deserialize<PacketBase>(currentStream, size);

				// Share of the file scanned so far: at byte 5,000 of 20,000 it is 25.
				CurrentLoadingPercentage = (float)currentStream.Position / (float)currentStream.Length * 100;

				if (p is WelcomePacket)
				{
					++reconnects;

					if (reconnects > 1)
					{
						AddToAircraftStories(UserID, time, new Alvatec.InfiniteRunway.ATC.ReplayEvent
						{
							Message = "Reconnected to Server - Possible Connection Issue Detected",
							Type = ReplayEventType.Bookmark
						}, true);
					}
				}
				else if (p is AircraftFrequencyTuning)
				{
					AircraftFrequencyTuning tun = p as AircraftFrequencyTuning;
					// One bookmark per tuned frequency; an integer frequency of 0 means tuned out,
					// otherwise it is shown divided by 100 with three decimals, so 11850 appears
					// as 118.500.
					if (tun.Frequencies.Length > 0)
					{
						for (int i = 0; i < tun.Frequencies.Length; ++i)
						{
							FrequencyInfo frequency = tun.Frequencies[i];

							if (frequency.IntegerFrequency == 0)
							{
								AddToAircraftStories(UserID, time, new Alvatec.InfiniteRunway.ATC.ReplayEvent
								{
									Message = string.Format("Tuned out of all frequencies."),
									Type = ReplayEventType.Bookmark
								}, true);
							}
							else
							{
								AddToAircraftStories(UserID, time, new Alvatec.InfiniteRunway.ATC.ReplayEvent
								{
									Message = string.Format("Tuned to {0} {1} {2:#0.000}Mhz", frequency.FacilityCode, frequency.Type, frequency.IntegerFrequency / 100f),
									Type = ReplayEventType.Bookmark
								}, true);
							}
						}
					}
				}
				else if (p is AircraftStateUpdateList)
				{
					AircraftStateInfo[] infos = (p as AircraftStateUpdateList).StateUpdates;

					// Whether the list belongs to the user is judged from its first entry alone,
					// which needs the list to hold at least one update.
					bool isUserAircraft = infos[0].EmitterID == UserID;
					// Updates are grouped by emitter so each aircraft's story receives one array,
					// handled by the AircraftStateInfo[] branch of AddToStory.
					var infoByID = infos.GroupBy(x => x.EmitterID).ToArray();

					foreach (var i in infoByID)
					{
						AddToAircraftStories(i.Key, time, i.ToArray(), isUserAircraft);
					}
				}
				else if (p is FlightStripsUpdate)
				{
					foreach (ATCFlightStrip info in (p as FlightStripsUpdate).FlightStrips)
					{
						bool isUserAircraft = info.EntityID == UserID;
						AddToAircraftStories(info.EntityID, time, info, isUserAircraft);
					}
				}
				else if (p is ATCFrequencyTuningConfirmation)
				{
					// Only remembered here; flight strips read later in the file are matched
					// against it in AddToStory.
					atcFrequencyTuningConfirmation = p as ATCFrequencyTuningConfirmation;
				}
				else if (p is MessageBase)
				{
					// The message is filed under the story of the entity that emitted it.
					WorldEntity info = (p as MessageBase).Emitter;
					bool isUserAircraft = info.ID == UserID;
					AddToAircraftStories(info.ID, time, p, isUserAircraft);
				}
				else if (p is EntityInfoUpdateList)
				{
					EntityInfoUpdateList info = p as EntityInfoUpdateList;
					if (info.Entities != null)
					{
						foreach (WorldEntity entity in info.Entities)
						{
							bool isUserAircraft = entity.ID == UserID;
							// Entity info is filed under each entity's own story, the user's
							// included.
							AddToAircraftStories(entity.ID, time, entity, false);
						}
					}
				}
				else if (p is RawPositionReportList)
				{
					RawPositionReportList info = p as RawPositionReportList;

					List<PositionReport> reports = new List<PositionReport>();
					// Each raw report is deserialized on its own, so an unreadable one is skipped
					// without losing the rest; only other aircraft are kept here, while the user's
					// positions come from single PositionReport packets below.
					foreach (byte[] data in info.Reports)
					{
						using (MemoryStream ms = new MemoryStream())
						{
							ms.Write(data, 0, data.Length);
							ms.Seek(0, SeekOrigin.Begin);
							try
							{
								PositionReport report = Serializer.Deserialize<PositionReport>(ms, 0);
								if (report.EmitterID != UserID)
								{
									AddToAircraftStories(report.EmitterID, time, report, true);
								}
							}
							catch (Exception)
							{
							}
						}
					}
				}
				else if (p is PositionReport)
				{
					PositionReport report = p as PositionReport;
					// Single position reports are used only when they come from the user.
					if (report.EmitterID == UserID)
					{
						AddToAircraftStories(report.EmitterID, time, report, true);
					}
				}
				else if (p is DisconnectedEntitiesList)
				{
					// Each disconnected ID becomes its own one-entry list, because AddToStory
					// reads only the first ID of the list it is given.
					foreach (Guid entityID in (p as DisconnectedEntitiesList).IDs)
					{
						var entId = entityID;
						var ts = time;
						var aux = new DisconnectedEntitiesList();
						aux.IDs = new Guid[] { entityID };

						AddToAircraftStories(entId, ts, aux, false);
					}
				}
				else if (p is ReplayWarningMessage)
				{
					AddToAircraftStories(UserID, time, p as ReplayWarningMessage, true);
				}
				else if (p is ReplayEvent)
				{
					AddToAircraftStories(UserID, time, p as ReplayEvent, true);
				}
				else if (p is UserReportingMessage)
				{
					// Filed under the reported user's story; AddToStory also puts the same event
					// into the recording user's story.
					AddToAircraftStories((p as UserReportingMessage).ReportedUserID, time, p, true);
				}
				else if (p is DisciplinaryActionNotification)
				{
					AddToAircraftStories(UserID, time, p, true);
				}

				// One time per scanned record, in file order, matching the offset added at the top
				// of the loop.
				TimeList.Add(time);
			}

			// The user's story, or null when no packet was filed under the user's ID.
			UserAircraftStory = AircraftStories.Where(x => x.Key == UserID).FirstOrDefault().Value;

			// In ATC recordings the user's story is removed from the shared dictionary so it is
			// not listed with the aircraft; UserAircraftStory still refers to it.
			if (manifest.RecordingType == RecordingType.ATC && UserAircraftStory != null)
			{
				AircraftStories.Remove(UserAircraftStory.ID);
			}

			if (UserAircraftStory != null)
			{
				StateStoryEvent prevEvent = null;
				foreach (StateStoryEvent ev in UserAircraftStory.StateUpdateEvents)
				{
					foreach (AircraftStateInfo info in ev.States)
					{
						bool changed = false;
						bool seen = false;
						if (prevEvent != null)
						{
							foreach (var prev in prevEvent.States)
							{
								if (prev.ID == info.ID)
								{
									seen = true;
									if (string.Compare(prev.Value, info.Value, true) != 0)
									{
										changed = true;
									}
								}
							}
						}

						string name = AircraftStateInfo.GetName(info.ID);

						if (!changed)
						{
							continue;
						}
					}

					prevEvent = ev;
				}
			}

			ShowAircraftStory(UserID);

			// Rewinds to the first record so ReadPacket starts playback from the beginning.
			currentStream.Seek(currentOffset, SeekOrigin.Begin);

            // Loading counts as a seek, so LastSeekTime marks when the scan finished.
            LastSeekTime = DateTime.UtcNow;
            IsReady = true;
            Paused = false;
        }

        /// <summary>
        /// Returns at once for ATC recordings or when the ID has no story.
        /// </summary>
        private static void ShowAircraftStory(Guid guid)
        {
			if (manifest.RecordingType == RecordingType.ATC) return;
			if (!AircraftStories.ContainsKey(guid)) return;
			var story = AircraftStories[guid];

			foreach (StoryEvent entityEvent in story.EntityInfoEvents)
            {
                WorldEntity entityInfo = entityEvent.Item as WorldEntity;
            }

            foreach (StoryEvent aircraftConnection in story.AircraftConnection)
            {
            }

            foreach (AltitudeStoryEvent alt in story.AltitudeEvents)
            {
            }
        }

        #region Loading

        /// <summary>
        /// Looks up the entity's story, creating an empty one keyed by its ID on first use, then
        /// files the packet into it; every timeline built by OpenFile goes through here.
        /// </summary>
        private static void AddToAircraftStories(Guid entityID, DateTime time, object packet, bool isUserAircraft)
        {
            AircraftStory story = null;
            if (!AircraftStories.TryGetValue(entityID, out story))
            {
                story = new AircraftStory
                {
                    ID = entityID
                };
                AircraftStories[entityID] = story;
            }

			AddToStory(time, packet, story);
        }

        /// <summary>
        /// Dispatches on the runtime type of packet. Each branch keeps its own list of spans,
        /// closing the previous span by setting its EndTime and opening a new one whose EndTime is
        /// DateTime.MaxValue, meaning still open. A packet of any other type is ignored.
        /// </summary>
        private static void AddToStory(DateTime time, object packet, AircraftStory story)
        {
			if (packet is WorldEntity)
			{
				// One info span is kept per flight or controller session: a repeated update with
				// the same FlightID or ATCSessionID adds nothing, while a new ID closes the
				// current span and opens another.
				if (story.EntityInfoEvents.Any())
				{
					var last = story.EntityInfoEvents.Last();

					// After a disconnect, the next entity info always starts a new span.
					if (last.Terminated)
					{
						story.EntityInfoEvents.Add(new StoryEvent
						{
							StartTime = time,
							Item = packet,
							EndTime = DateTime.MaxValue,
						});
						return;
					}

					if (last.Item is AirplaneEntity)
					{
						var prev = last.Item as AirplaneEntity;
						var current = packet as AirplaneEntity;
						if (prev.FlightID != current.FlightID)
						{
							last.EndTime = time;
							last.Terminated = true;

							story.EntityInfoEvents.Add(new StoryEvent
							{
								StartTime = time,
								Item = packet,
								EndTime = DateTime.MaxValue,
							});
							return;
						}
					}
					else
					{
						if (last.Item is ATCEntity)
						{
							var prev = last.Item as ATCEntity;
							var current = packet as ATCEntity;
							if (prev.ATCSessionID != current.ATCSessionID)
							{
								last.EndTime = time;
								last.Terminated = true;

								story.EntityInfoEvents.Add(new StoryEvent
								{
									StartTime = time,
									Item = packet,
									EndTime = DateTime.MaxValue,
								});
								return;
							}
						}
					}

				}
				else
				{
					story.EntityInfoEvents.Add(new StoryEvent
					{
						StartTime = time,
						Item = packet,
						EndTime = DateTime.MaxValue,
					});

					return;
				}
			}
			else if (packet is UserReportingMessage || packet is DisciplinaryActionNotification)
			{
				// Names the event after the story's latest entity when it is an airplane,
				// otherwise Unknown.
				var entityEvent = story.EntityInfoEvents.LastOrDefault();
				AirplaneEntity entity = null;
				if (entityEvent != null)
				{
					entity = entityEvent.Item as AirplaneEntity;
				}

				var info = new GhostingStoryEvent
				{
					StartTime = time,
					Name = entity != null ? entity.Name : "Unknown",
					Item = packet as PacketBase,
					EndTime = DateTime.MaxValue,
				};
				story.GhostingEvents.Add(info);

				// Reports also go into the recording user's story, as the same event object in
				// both lists.
				if ((packet is UserReportingMessage) && (AircraftStories.TryGetValue(UserID, out AircraftStory userAircraft)))
				{
					userAircraft.GhostingEvents.Add(info);
				}
			}
			else if (packet is MessageBase)
			{
				var msg = packet as MessageBase;

				bool show = true;
				// ATIS broadcasts are left out of ATC recordings; in other recording types every
				// message is kept.
				if (msg.FrequencyEntity.Type == ATCEntityType.ATIS && manifest.RecordingType == RecordingType.ATC)
				{
					show = false;
				}

				if (show)
				{
					var @event = new ATCMessageEvent
					{
						StartTime = time,
						Item = msg,
						EndTime = DateTime.MaxValue,
					};

					// The same event object is added to the story and to the class-wide
					// ATCMessages list.
					story.ATCMessages.Add(@event);

					ATCMessages.Add(@event);
				}
			}
			else if (packet is ATCFlightStrip)
			{
				// Flight strips produce frequency changes only in ATC recordings.
				if (manifest.RecordingType == RecordingType.ATC)
				{
					var info = packet as ATCFlightStrip;
					if (info.TunedFrequencies != null)
					{
						foreach (FrequencyInfo frequency in info.TunedFrequencies)
						{
							// At most one frequency is handled per strip: reaching a frequency
							// equal to the story's last change, an ATIS frequency, or one absent
							// from the latest tuning confirmation ends the whole method, and the
							// first accepted frequency adds an event and breaks out.
							bool add = true;

							if (story.FrequencyChanges.Any())
							{
								add = false;
								var last = story.FrequencyChanges.Last() as FrequencyChangedEvent;

								if (last.Item.FrequencyID != frequency.FrequencyID)
								{
									add = true;
								}
							}

							if (!add)
								return;

							if (frequency.Type == ATCEntityType.ATIS)
								return;

							if (atcFrequencyTuningConfirmation == null)
								return;

							if (!atcFrequencyTuningConfirmation.Frequencies.Where(x => x.FrequencyID == frequency.FrequencyID).Any())
							{
								return;
							}

							// A frequency change needs an existing entity info span, which also
							// supplies the story name.
							var last2 = story.EntityInfoEvents.LastOrDefault();
							if (last2 == null)
							{
								return;
							}
							var lastEntity = last2.Item as AirplaneEntity;
							story.Name = lastEntity.Name;

							var @event = new FrequencyChangedEvent
							{
								StartTime = time,
								Name = lastEntity != null ? lastEntity.Name : "Unknown",
								Item = frequency,
								EndTime = DateTime.MaxValue,
							};

							story.FrequencyChanges.Add(@event);

							break;
						}
					}
				}
			}
            else if (packet is PositionReport)
            {
                var pos = packet as PositionReport;

                // Converts the report's world position to latitude, longitude and height on the
                // default ellipsoid; the angles are turned into degrees below before storing.
                Framework.Vector3D pos2 = new Framework.Vector3D(pos.XPosition, pos.YPosition, pos.ZPosition);
                Framework.Geodesy.WorldToLatLon(Framework.Ellipsoid.Default, ref pos2, out var lat, out var lng, out var msl);

                // The three path lists are created together on the first position report, so they
                // always have equal lengths.
                if (story.Longitudes == null)
                {
                    story.Latitudes = new List<float>();
                    story.Longitudes = new List<float>();
                    story.Altitudes = new List<float>();
                }

                bool addPath = false;

				float adjLat = (float)MathHelper.ToDegrees((float)lat);
				float adjLng = (float)MathHelper.ToDegrees((float)lng);

				// The first point is always stored; later points only when they pass the distance
				// check against the last stored point, which keeps the path short.
				if (story.Latitudes.Count > 0)
                {
                    var prevLat = story.Latitudes[story.Latitudes.Count - 1];
                    var prevLng = story.Longitudes[story.Longitudes.Count - 1];

                    if (Coordinate.Distance(prevLat, prevLng, adjLat, adjLng) > 100000) // greater than 100km apart
                    {
                        addPath = true;
                    }
                }
                else
                {
                    addPath = true;
                }

                if (addPath)
                {
                    story.Latitudes.Add(adjLat);
                    story.Longitudes.Add(adjLng);
                    story.Altitudes.Add((float)msl);
                }

                // Ground, altitude and speed timelines are built only for the user's aircraft.
                if (pos.EmitterID == UserID)
                {
                    bool pOnGround = (packet as PositionReport).IsOnGround;

                    var lastState = story.GroundStateEvents.Any() ? story.GroundStateEvents.Last() as GroundStateStoryEvent : null;
                    // A ground-state span opens only when the on-ground flag changes, closing the
                    // previous span at this time.
                    if (lastState == null || lastState.OnGround != pOnGround)
                    {
                        if (lastState != null)
                        {
                            lastState.EndTime = time;
                        }

                        var groundEvent = new GroundStateStoryEvent
                        {
                            StartTime = time,
                            OnGround = (packet as PositionReport).IsOnGround,
                            EndTime = DateTime.MaxValue,
                        };

                        story.GroundStateEvents.Add(groundEvent);

                    }

                    Framework.Vector3D pos1 = new Framework.Vector3D(pos.XPosition, pos.YPosition, pos.ZPosition);
                    Framework.Geodesy.WorldToLatLon(Framework.Ellipsoid.Default, ref pos1, out var clat, out var clng, out var cmsl);

                    double previousValue = 0;

                    AltitudeStoryEvent last = null;
                    if (story.AltitudeEvents.Any())
                    {
                        last = story.AltitudeEvents.Last() as AltitudeStoryEvent;
                        previousValue = last.Altitude;
                    }

                    // A new altitude step starts when the height moves more than 100 from the last
                    // step: from 1,000 a report of 1,150 opens one, 1,080 does not. With no step
                    // yet the reference is 0.
                    if (Math.Abs(previousValue - cmsl) > 100)
                    {
                        if (last != null)
                        {
                            last.EndTime = time;
                        }

                        var @event = new AltitudeStoryEvent
                        {
                            StartTime = time,
                            Altitude = (int)cmsl,
                            EndTime = DateTime.MaxValue
                        };

                        story.AltitudeEvents.Add(@event);
                    }

                    // Updated on every user report, from a starting value of 1.
                    story.MaxAltitude = (int)Math.Max(cmsl, story.MaxAltitude);

                    var vel = ATCUtilities.GetVelocityInMetersPerSec((float)pos.XVelocity, (float)pos.YVelocity, (float)pos.ZVelocity);

                    double previousSpeed = 0;

                    SpeedStoryEvent last2 = null;
                    if (story.SpeedEvents.Any())
                    {
                        last2 = story.SpeedEvents.Last() as SpeedStoryEvent;
                        previousSpeed = last2.Speed;
                    }

                    // Speed steps work the same way with a threshold of 10 m/s; MaxSpeed rises
                    // only when a new step is added.
                    if (Math.Abs(previousSpeed - vel) > 10)
                    {
                        if (last2 != null)
                        {
                            last2.EndTime = time;
                        }

                        var @event = new SpeedStoryEvent
                        {
                            StartTime = time,
                            Speed = (int)vel,
                            EndTime = DateTime.MaxValue
                        };

                        story.SpeedEvents.Add(@event);
                        story.MaxSpeed = (int)Math.Max(vel, story.MaxSpeed);
                    }
                }

                var posReport = packet as PositionReport;

                StoryEvent lastReport = null;
                // Connection spans track continuous position coverage: a span starts on the first
                // report or after a terminated one, and each later report extends its EndTime.
                if (story.AircraftConnection.Any())
                {
                    lastReport = story.AircraftConnection.Last() as StoryEvent;

                    if (lastReport.Terminated) // if the "connection" has been terminated - let a new one replace the pervious one
                    {
                        lastReport = null;
                    }
                }

                if (lastReport == null)
                {
                    lastReport = new StoryEvent
                    {
                        StartTime = time,
                        EndTime = time,
                        Item = posReport,
                    };

                    story.AircraftConnection.Add(lastReport);
                }
                else
                {
                    if ((time - lastReport.EndTime).TotalSeconds > 40) // if theres a > 40 second gap between positions - log a terminated connection and a start event
                    {
                        lastReport.Terminated = true;

                        lastReport = new StoryEvent
                        {
                            StartTime = time,
                            EndTime = time,
                            Item = posReport,
                        };

                        story.AircraftConnection.Add(lastReport);

                        // After such a gap the entity info span is also ended at this time, though
                        // it is not marked terminated.
                        if (story.EntityInfoEvents.Any())
                        {
                            story.EntityInfoEvents.Last().EndTime = time;
                        }
                    }
                    else if (lastReport != null) // update the latest position
                    {
                        lastReport.EndTime = time;
                    }
                }
            }
            else if (packet is DisconnectedEntitiesList)
            {
                var id = (packet as DisconnectedEntitiesList).IDs[0];

                StoryEvent lastReport = null;
                // A disconnect closes the open connection span; when none is open, a zero-length
                // terminated span records the disconnect time.
                if (story.AircraftConnection.Any())
                {
                    lastReport = story.AircraftConnection.Last() as StoryEvent;
                    if (!lastReport.Terminated)
                    {
                        lastReport.EndTime = time;
                        lastReport.Terminated = true;
                    }
                    else
                    {
                        lastReport = new StoryEvent
                        {
                            StartTime = time,
                            EndTime = time,
                        };

                        lastReport.Terminated = true;

                        story.AircraftConnection.Add(lastReport);
                    }
                }
                else
                {
                    lastReport = new StoryEvent
                    {
                        StartTime = time,
                        EndTime = time,
                    };

                    lastReport.Terminated = true;

                    story.AircraftConnection.Add(lastReport);
                }


                // Marking the entity info span terminated makes the next entity info open a new
                // span.
                if (story.EntityInfoEvents.Any())
                {
                    var last = story.EntityInfoEvents.Last() as StoryEvent;
                    last.Terminated = true;
                    last.EndTime = time;
                }
            }
            else if (packet is AircraftStateInfo[])
            {
                var states = packet as AircraftStateInfo[];

                // Each state event holds the aircraft's full accumulated state: the previous
                // event's states are carried over, entries with the same ID get the new Value and
                // Force, and new IDs are appended. Previous {A=1, B=2} with update {B=3, C=4}
                // gives {A=1, B=3, C=4}.
                var newEvent = new StateStoryEvent
                {
                    StartTime = time,
                    EndTime = DateTime.MaxValue,
                };

                if (story.StateUpdateEvents.Any())
                {
                    var last = story.StateUpdateEvents.Last() as StateStoryEvent;
                    // Closing the previous span at the new time keeps one open state span per
                    // story.
                    last.EndTime = time;

                    for (int i = 0; i < last.States.Count; ++i)
                    {
                        newEvent.States.Add(new AircraftStateInfo(last.States[i]));
                    }
                }

                for (int state = 0; state < states.Length; ++state)
                {
                    var s = states[state];
                    bool found = false;
                    foreach (var ns in newEvent.States)
                    {
                        if (ns.ID == s.ID)
                        {
                            ns.Value = s.Value;
                            ns.Force = s.Force;
                            found = true;
                        }
                    }

                    if (!found)
                        newEvent.States.Add(s);
                }

                story.StateUpdateEvents.Add(newEvent);
            }

            else if (packet is ReplayWarningMessage)
            {
                var warning = packet as ReplayWarningMessage;
                story.WarningMessages.Add(
                    new WarningMessageStoryEvent
                    {
                        StartTime = time,
                        MessageType = warning.MessageType,
                        Message = warning.Message,
                        Item = warning,
                        EndTime = DateTime.MaxValue,
                    });
            }
            else if (packet is ReplayEvent)
            {
                var replayEvent = packet as ReplayEvent;
                // Replay events have only a start time; they mark a moment rather than a span.
                story.ReplayEvents.Add(
                    new ReplayStoryEvent
                    {
                        StartTime = time,
                        Type = replayEvent.Type,
                        Message = replayEvent.Message,
                        Item = replayEvent,
                    });
            }
        }


        #endregion Loading


        /// <summary>
        /// Seek back in the replay to the timestamp.
        /// </summary>
        /// <param name="time"></param>
        public static void SetCurrentTime(DateTime time)
        {
            // Locks the stream shared with ReadPacket so a seek cannot land in the middle of a
            // record read. A recording must be loaded, since TimeList needs at least one entry.
            lock (currentStream)
            {
                // Times before the first packet are clamped to it; the clamped value is also the
                // NewTime reported to TimeReset.
                if (time < TimeList[0])
                {
                    time = TimeList[0];
                }

                // Seeks to the first packet at or after the time: with packets at 0 s, 5 s and 10
                // s, a seek to 7 s lands on the 10 s record. A time past the last packet matches
                // nothing and the stream position is left unchanged.
                for (int i = 0; i < TimeList.Count; ++i)
                {
                    if (TimeList[i] >= time)
                    {
                        var offset = Offsets[i];
                        LastSeekTime = DateTime.UtcNow;
                        currentStream.Seek(offset, SeekOrigin.Begin);
                        break;
                    }
                }

                var packets = new List<WorldEntity>();
                var states = new List<AircraftStateInfo>();

                // Gathers from every story the entity info and state spans containing the time,
                // using StartTime <= time < EndTime, so a span ending exactly at the time is left
                // out.
                foreach (var story in AircraftStories)
                {

                    foreach (var entity in story.Value.EntityInfoEvents)
                    {
                        if (time >= entity.StartTime && time < entity.EndTime)
                        {
                            packets.Add(entity.Item as WorldEntity);
                        }
                    }

                    foreach (var state in story.Value.StateUpdateEvents)
                    {
                        if (time >= state.StartTime && time < state.EndTime)
                        {
                            states.AddRange(state.States.ToArray());
                        }
                    }
                }

                foreach (var s in states)
                {
                    if (s.EmitterID == UserID)
                    {
                        string name = AircraftStateInfo.GetName(s.ID);
                    }
                }

                foreach (var p in packets)
                {
                    if (p is AirplaneEntity)
                    {

                    }
                }

                var packets2 = new EntityInfoUpdateList();
                packets2.Entities = packets.ToArray();
                var states2 = new AircraftStateUpdateList();
                states2.StateUpdates = states.ToArray();

                // Raised while the stream lock is still held, so ReadPacket calls from other
                // threads wait until the handlers return.
                TimeReset(null, new ReplayTimeResetEventArgs
                {
                    EntityInfoUpdateList = packets2,
                    AircraftStateUpdateList = states2,
                    NewTime = time
                });
            }
        }

        #endregion Replaying

        /// <summary>
        /// Reads the header from the current position of the stream
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private static int ReadHeader(FileStream stream, out DateTime timestamp)
        {
            // Reads the record prefix written by WritingThread: four bytes holding the timestamp
            // length, then the 8-byte timestamp; the first four bytes are not checked and are
            // overwritten by the size read below.
            stream.Read(dataSizeBuffer, 0, 4);
            stream.Read(timeStampBuffer, 0, 8);

			long uniTimestamp = BitConverter.ToInt64(timeStampBuffer, 0);
			// If the 8 bytes are not a valid file time, FromFileTimeUtc throws. Before a fixed
			// absolute offset the catch re-reads a header from that offset instead, and the
			// returned timestamp belongs to that record. Later in the file the position is kept
			// and the time is MinValue.
			try {
				timestamp = DateTime.FromFileTimeUtc(uniTimestamp);
			}
			catch {
				if (stream.Position - 12 < 863) {
					stream.Seek(863, SeekOrigin.Begin);
					stream.Read(dataSizeBuffer, 0, 4);
					stream.Read(timeStampBuffer, 0, 8);
					uniTimestamp = BitConverter.ToInt64(timeStampBuffer, 0);
					timestamp = DateTime.FromFileTimeUtc(uniTimestamp);
				}
				else
					timestamp = DateTime.MinValue;
			}
			var fileLoc = stream.Position;

            // The payload size following the timestamp is the return value, and the stream is left
            // at the first payload byte.
            stream.Read(dataSizeBuffer, 0, 4);

            return BitConverter.ToInt32(dataSizeBuffer, 0);
        }

        /// <summary>
        /// Checks that a packet size read from the stream fits in the remaining data.
        /// </summary>
        private static bool IsValidPacketSize(Stream stream, int size)
        {
            // Rejects negative sizes and sizes larger than what remains: at position 900 of a
            // 1,000-byte stream, 100 passes and 150 fails.
            return size >= 0 && size <= stream.Length - stream.Position;
        }

        /// <summary>
        /// Reads the packet at the current file position.
        /// </summary>
        /// <param name="timestamp">The timestamp of the packet.</param>
        /// <returns>Parsed Packet or null.</returns>
        public static PacketBase ReadPacket(out DateTime timestamp)
        {
            // Returns null when the size does not fit or the payload cannot be deserialized; the
            // header is consumed in either case, so the stream has moved past it.
            lock (currentStream)
            {
                var size = ReadHeader(currentStream, out timestamp);

                try
                {
                    if (!IsValidPacketSize(currentStream, size))
                        return null;

                    return Serializer.Deserialize<PacketBase>(currentStream, size);
                }
                catch { return null; }
            }
        }

        /// <summary>
        /// The current story being viewed. Only used for Replaying applications or OCB2++
        /// </summary>
        public class StoryEvent
        {
            public DateTime StartTime { get; set; }
            /// <summary>
            /// DateTime.MaxValue means the span is still open; AddToStory sets the real end when
            /// the next span starts or the entity disconnects.
            /// </summary>
            public DateTime EndTime { get; set; }

            public object Item { get; set; }

            /// <summary>
            /// Set when a disconnect or a position gap of more than 40 seconds ends the span; the
            /// next entity info or position report then opens a new span.
            /// </summary>
            public bool Terminated { get; internal set; } = false;
        }

        public class ATCMessageEvent
        {
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }

            public MessageBase Item { get; set; }

            public bool IsWarning { get; internal set; } = false;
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

        public class StateStoryEvent
        {
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }

            /// <summary>
            /// Full state of the aircraft during this span, not only the values that changed.
            /// </summary>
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

            /// <summary>
            /// Height truncated to a whole number, in the units of the converted ellipsoid height.
            /// </summary>
            public int Altitude { get; set; }
        }

        public class SpeedStoryEvent
        {
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }

            /// <summary>
            /// Speed in meters per second, truncated to an integer.
            /// </summary>
            public int Speed { get; set; }
        }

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
            /// MaxAltitude rises on every user position report and MaxSpeed only when a new speed
            /// step is added; both start at 1.
            /// </summary>
            public int MaxAltitude { get; internal set; }
            public int MaxSpeed { get; internal set; }
            /// <summary>
            /// Null until the first position report, then filled together with Longitudes and
            /// Altitudes with only the points that pass the distance check.
            /// </summary>
            public List<float> Latitudes { get; internal set; }
            public List<float> Longitudes { get; internal set; }
            public List<float> Altitudes { get; internal set; }
            /// <summary>
            /// Set from the latest airplane entity when a frequency change is recorded in an ATC
            /// recording.
            /// </summary>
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
        /// Pooled packet buffer: data is 65,536 bytes as created here, length counts the valid
        /// bytes at its start, and time is the UTC file-time tick count taken when the packet was
        /// queued.
        /// </summary>
        protected class BufferInfo
        {
            public byte[] data;
            public int length;
            public long time;
        }
        
        /// <summary>
        /// Values are fixed explicitly and marked for DataContract serialization, since manifests
        /// store the recording type.
        /// </summary>
        [DataContract]
        public enum RecordingType : byte
        {
            [EnumMember]
            Multiplayer = 0,

            [EnumMember]
            ATC = 1,

            [EnumMember]
            Solo = 2,
        }

        /// <summary>
        /// JSON sidecar of a track file; StartRecording and StopRecording fill it, and OpenFile
        /// reads it back from the file whose name swaps trk for json.
        /// </summary>
        [DataContract]
        public class RecorderFileManifest
        {
            [DataMember]
            public UInt16 Version { get; set; }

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

            /// <summary>
            /// Start and end times are UTC file-time ticks, turned back into DateTime values with
            /// DateTime.FromFileTimeUtc when loading.
            /// </summary>
            [DataMember]
            public Int64 StartTime { get; set; }

            [DataMember]
            public Int64 EndTime { get; set; }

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
    };
}
