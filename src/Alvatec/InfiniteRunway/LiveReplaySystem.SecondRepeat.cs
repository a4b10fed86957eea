using Alvatec.InfiniteRunway.ATC;
using Lidgren.Network;
using ProtoBuf;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;

namespace Alvatec.InfiniteRunway {
  /// <summary>
  /// RenleLix live replay system.
  /// </summary>
  public class LiveReplaySystem {
    /// <summary>
    /// Static, so there is at most one writer thread per process for all recordings.
    /// </summary>
    private static Thread writeThread;
    private static bool active = false;
    private static FileStream currentStream = null;
    private static RecorderFileManifest manifest = null;
    private static string manifestFilePath = null;
    private static LiveReplayMode mode;
    /// <summary>
    /// A concurrent queue because pushes and the static writing thread can run on different threads
    /// without a shared lock.
    /// </summary>
    private static readonly ConcurrentQueue<BufferInfo> messageQueue = new ConcurrentQueue<BufferInfo>();
    /// <summary>
    /// Bounded to 64 entries. Adding to a full pool blocks the caller until another buffer is taken
    /// out, so the pool never holds more than 64 spare buffers.
    /// </summary>
    protected static BlockingCollection<BufferInfo> bufferInfoPool = new BlockingCollection<BufferInfo>(64);

    /// <summary>
    /// Pooled holder for one queued payload. Only the first length bytes of data are meaningful,
    /// since a reused array can be longer than the current payload.
    /// </summary>
    protected class BufferInfo {
      public byte[] data = null;
      public int length;
      public long time;
    }

    /// <summary>
    /// Replaying recording direction.
    /// </summary>
    public enum PacketDirection : int {
      /// <summary>
      /// The underlying type is int, so Received is 0 and Sent is 1. Reordering these members
      /// changes the numbers the direction maps to.
      /// </summary>
      Received,
      Sent
    }

    /// <summary>
    /// Buffer used for saving long values.
    /// </summary>
    static byte[] longData = new byte[8];

    /// <summary>
    /// Buffer used for saving integer values.
    /// </summary>
    static byte[] integerData = new byte[4];
    /// <summary>
    /// One entry per message entry, exposed read-only through Offsets. Callers get the live list,
    /// not a snapshot.
    /// </summary>
    private static readonly List<long> offsets = new List<long>();

    /// <summary>
    /// List of loaded ATC messages from the recorded file
    /// </summary>
    public static List<ATCMessageEvent> ATCMessages;

    /// <summary>
    /// List of emitted ATC messages so far.
    /// </summary>
    public static List<ATCMessageEvent> EmittedATCMessages;
    /// <summary>
    /// Gate flag. Actions should wait until it is set.
    /// </summary>
    private static bool isReady = false;
    private static bool paused;
    /// <summary>
    /// Starts at 0, 0, 0 until CurrentLocation is set.
    /// </summary>
    private static Coordinate currentLocation = new Coordinate(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Set to a fresh Guid when the type initialises, so UserID is never Guid.Empty before a
    /// recording assigns one.
    /// </summary>
    private static Guid userID = Guid.NewGuid();
    private static ATCFrequencyTuningConfirmation atcFrequencyTuningConfirmation;

    /// <summary>
    /// Keyed by entity Guid, so each aircraft has one story. A second entry with the same key would
    /// need to replace the first, not add beside it.
    /// </summary>
    private static Dictionary<Guid, AircraftStory> aircraftStories = new Dictionary<Guid, AircraftStory>();
    /// <summary>
    /// Kept apart from aircraftStories so the user's own aircraft has its own story.
    /// </summary>
    private static AircraftStory userAircraftStory = null;

    /// <summary>
    /// ID of user if the recorder file has sensitive info.
    /// </summary>
    public static Guid loggingUserID;

    /// <summary>
    /// Scratch buffers sized for one int (4 bytes) and one long (8 bytes). They are static and
    /// shared, so two threads reading at once would overwrite each other's bytes.
    /// </summary>
    private static readonly byte[] dataSizeBuffer = new byte[4];
    private static readonly byte[] timeStampBuffer = new byte[8];

    private static string currentFile;
    private static readonly string storageDirectory;

    /// <summary>
    /// 1.0 is the default scale, before TimeScale is assigned.
    /// </summary>
    private static double timeScale = 1.0;

    /// <summary>
    /// Event fired when the replay time has been reset.
    /// </summary>
    public static event EventHandler<ReplayTimeResetEventArgs> TimeReset;

    /// <summary>
    /// Backs CurrentLoadingPercentage, which is read by loading screens while a file is opened.
    /// </summary>
    private static float loadingPercentage;

    static LiveReplaySystem() {
    }

    /// <summary>
    /// Import an RenleLix replay file, but does not play it.
    /// </summary>
    /// <param name="importedFile">File to import.</param>
    public static void ImportFile(String importedFile) {
    }

    /// <summary>
    /// Live replay system mode.
    /// </summary>
    public static LiveReplayMode Mode {
      set {
      }
    }

    /// <summary>
    /// Start recording.
    /// </summary>
    public static void StartRecording(Guid userID, Guid sessionID, String userName, double latitude, double longitude, RecordingType recordingType, Guid aircraftID, Guid liveryID, FileStream fileStream) {
    }

    private static void SaveManifest() {
    }

    /// <summary>
    /// Stop recording.
    /// </summary>
    public static void StopRecording(double latitude, double longitude) {
    }

    /// <summary>
    /// Push a packet to be saved.
    /// Note that this can actually be of any data type!
    /// </summary>
    /// <param name="msg">Packet to push.</param>
    public static void PushMessage(PacketBase msg) {
    }

    /// <summary>
    /// Push some data data with it's direction.
    /// The packet id and timestamp are found from the data
    /// itself.
    /// </summary>
    /// <param name="sent">Is it sent packet?</param>
    /// <param name="inputData">Buffer holder of the data.</param>
    /// <param name="length">Data size.</param>
    public static void PushData(bool sent, byte[] inputData, int length) {
    }

    /// <summary>
    /// Replay recorder writing thread.
    /// </summary>
    private static void WritingThread() {
    }

    /// <summary>
    /// Write an integer value into the current cached buffer.
    /// </summary>
    /// <param name="p">Integer to write.</param>
    private static void WriteInt(int p) {
    }

    /// <summary>
    /// <para>Conversion int -> byte[].</para>
    /// <para>Takes a 32-bit value and stores it in the given byte array in little-endian.</para>
    /// </summary>
    /// <param name="value"></param>
    /// <param name="bytes"></param>
    private static void GetBytes(int value, byte[] bytes) {
    }

    /// <summary>
    /// <para>Conversion long -> byte[].</para>
    /// <para>Takes a 64-bit value and stores it in the given byte array in little-endian.</para>
    /// </summary>
    /// <param name="value"></param>
    /// <param name="bytes"></param>
    private static void GetBytes(long value, byte[] bytes) {
    }

    /// <summary>
    /// File time offset of each message entry.
    /// </summary>
    public static List<long> Offsets => offsets;

    /// <summary>
    /// Is the system ready for performing actions?
    /// </summary>
    public static bool IsReady {
      set {
      }
    }

    /// <summary>
    /// Is system paused?
    /// </summary>
    public static bool Paused {
      set {
      }
    }

    /// <summary>
    /// Set the current location.
    /// </summary>
    public static Coordinate CurrentLocation {
      set {
      }
    }

    /// <summary>
    /// Get the current user ID.
    /// </summary>
    public static Guid UserID {
      get {
        return userID;
      }
      private set {
      }
    }

    /// <summary>
    /// Recording start time.
    /// </summary>
    public static DateTime StartTime {
      set {
      }
    }

    /// <summary>
    /// Recording end time.
    /// </summary>
    public static DateTime EndTime {
      set {
      }
    }

    /// <summary>
    /// Aircraft stories for the flight which are additional aircraft.
    /// </summary>
    public static Dictionary<Guid, AircraftStory> AircraftStories {
      set {
      }
    }

    /// <summary>
    /// Aircraft story for the user's own aircraft.
    /// </summary>
    public static AircraftStory UserAircraftStory {
      set {
      }
    }

    /// <summary>
    /// Get the recorded file information.
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="header"></param>
    /// <param name="getEndTime"></param>
    public static void GetFileInformation(FileStream stream, out RecorderFileHeader header, bool getEndTime = false) {
    }

    /// <summary>
    /// <para>Get the recorded file stats.</para>
    /// <para>This function modifies the stream position.</para>
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="endTime"></param>
    public static void GetFileStats(FileStream stream, out DateTime endTime) {
    }

    /// <summary>
    /// Open a rec.gz file, with a flat event list output.
    /// </summary>
    /// <param name="file">File to open.</param>
    public static void OpenFile(string file) {
    }

    private static void ShowAircraftStory(Guid guid) {
    }

    private static void AddToAircraftStories(Guid entityID, DateTime time, object packet, bool isUserAircraft) {
    }

    private static void AddToStory(DateTime time, object packet, AircraftStory story) {
    }

    /// <summary>
    /// Set the current time.
    /// </summary>
    /// <param name="time">Time to go to.</param>
    public static void SetCurrentTime(DateTime time) {
    }

    /// <summary>
    /// Get/Set the current replaying time.
    /// </summary>
    public static DateTime CurrentTime {
      // Only this assembly can move the replay clock. Other callers read it.
      get;
      internal set;
    }


    /// <summary>
    /// Current recorded file.
    /// </summary>
    public static string CurrentFile {
      set {
      }
    }

    /// <summary>
    /// Directory where replays are stored.
    /// </summary>
    public static string ReplayStorageDirectory {
      get;
    }

    /// <summary>
    /// Current replaying time scale.
    /// </summary>
    public static double TimeScale {
      set {
        // Stored exactly as given. This setter does not clamp or check the range.
        timeScale = value;
      }
    }

    /// <summary>
    /// Time of the last seek operation.
    /// </summary>
    public static DateTime LastSeekTime {
      get;
      private set;
    }
    /// <summary>
    /// Percentage of file loaded.
    /// Used for loading screens.
    /// </summary>
    public static float CurrentLoadingPercentage {
      get {
        return loadingPercentage;
      }
      private set {
      }
    }

    /// <summary>
    /// Manifest data for the current file.
    /// </summary>
    public static RecorderFileManifest Manifest {
      set
      {
        // Keeps the reference that was passed in, not a copy, so later edits to that object show
        // through Manifest.
        manifest = value;
      }
    }

    /// <summary>
    /// Destroy the system.
    /// </summary>
    public static void Destroy() {
    }

    /// <summary>
    /// Live replay modes.
    /// </summary>
    public enum LiveReplayMode {
      /// <summary>
      /// Unknown mode.
      /// </summary>
      Unknown = 0,

      /// <summary>
      /// Recording mdoe.
      /// </summary>
      Recording = 1,

      /// <summary>
      /// Replaying mode.
      /// </summary>
      Replaying = 2
    }

    /// <summary>
    /// <para>File header for the file format.</para>
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
    [Obsolete]
    public struct RecorderFileHeader {
      /// <summary>
      /// File format version.
      /// </summary>
      public ushort Version;
      /// <summary>
      /// Type of recording.
      /// </summary>
      private RecordingType RecordingType;
      /// <summary>
      /// ID of the user who created recording.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
      public string UserID;
      /// <summary>
      /// Session ID of the flight.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
      public string FlightID;
      /// <summary>
      /// Aircraft ID of the aircraft used.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
      public string AircraftID;
      /// <summary>
      /// Livery ID of the livery used.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 37)]
      public string LiveryID;
      /// <summary>
      /// First 4-letter start airport.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
      public string StartAirport;
      /// <summary>
      /// First 4-letter end airport.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
      public string EndAirport;
      /// <summary>
      /// Start latitude.
      /// </summary>
      public double StartLatitude;
      /// <summary>
      /// Start longitude.
      /// </summary>
      public double StartLongitude;
      /// <summary>
      /// Record start time.
      /// </summary>
      public long StartTime;
      /// <summary>
      /// Record end time.
      /// </summary>
      public long EndTime;
      /// <summary>
      /// End latitude.
      /// </summary>
      public double EndLatitude;
      /// <summary>
      /// End longitude.
      /// </summary>
      public double EndLongitude;
      /// <summary>
      /// Padding to file header.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 496)]
      public byte[] Padding;
    }

    /// <summary>
    /// Modern object that contains all the replay file's header
    /// and manifest data.
    /// </summary>
    [DataContract]
    public class RecorderFileManifest {
      /// <summary>
      /// 16-bit, the same width as the ushort Version in RecorderFileHeader, so a header version
      /// fits here unchanged.
      /// </summary>
      private UInt16 version;
      /// <summary>
      /// A manifest built through its constructor starts as Solo until RecordingType is assigned.
      /// </summary>
      private RecordingType recordingType = RecordingType.Solo;
      private string userID;
      private string flightID;
      private string aircraftID;
      private string liveryID;
      private string startAirport;
      private string endAirport;
      private double startLatitude;
      private double startLongitude;
      /// <summary>
      /// Kept as a long Unix timestamp rather than a DateTime, matching the long StartTime and
      /// EndTime of the header.
      /// </summary>
      private long startTime;
      private long endTime;
      private double endLatitude;
      private double endLongitude;
      private bool favorite;
      private string comments;
      private string userName;

      /// <summary>
      /// File manifest version (corresponds to file header version for recordings
      /// made with version 6 and later.)
      /// </summary>
      [DataMember]
      public UInt16 Version {
        set {
        }
      }

      /// <summary>
      /// The type of recording this represents.
      /// </summary>
      [DataMember]
      public RecordingType RecordingType {
        set {
        }
      }

      /// <summary>
      /// ID of the user who created recording.
      /// </summary>
      [DataMember]
      public string UserID {
        set {
        }
      }

      /// <summary>
      /// Session ID of the flight.
      /// </summary>
      [DataMember]
      public string FlightID {
        set {
        }
      }

      /// <summary>
      /// Aircraft ID of the aircraft used.
      /// </summary>
      [DataMember]
      public string AircraftID {
        set {
        }
      }

      /// <summary>
      /// Livery ID of the livery used.
      /// </summary>
      [DataMember]
      public string LiveryID {
        set {
        }
      }

      /// <summary>
      ///First 4-letter start airport.
      /// </summary>
      [DataMember]
      public string StartAirport {
        set {
        }
      }

      /// <summary>
      /// First 4-letter end airport.
      /// </summary>
      [DataMember]
      public string EndAirport {
        set {
        }
      }

      /// <summary>
      /// Start latitude.
      /// </summary>
      [DataMember]
      public double StartLatitude {
        set {
        }
      }

      /// <summary>
      /// Start longitude.
      /// </summary>
      [DataMember]
      public double StartLongitude {
        set {
        }
      }

      /// <summary>
      /// Record start time, as a Unix timestamp.
      /// </summary>
      [DataMember]
      public long StartTime {
        set {
        }
      }

      /// <summary>
      /// Record end time, as a Unix timestamp.
      /// </summary>
      [DataMember]
      public long EndTime {
        set {
        }
      }

      /// <summary>
      /// End latitude.
      /// </summary>
      [DataMember]
      public double EndLatitude {
        set {
        }
      }

      /// <summary>
      /// End longitude.
      /// </summary>
      [DataMember]
      public double EndLongitude {
        set {
        }
      }

      /// <summary>
      /// Working set to true if recording is considered a "favorite"
      /// used in the Gallery
      /// </summary>
      [DataMember]
      public bool Favorite {
        set {
        }
      }

      /// <summary>
      /// Comments added by the creator of the file.
      /// </summary>
      [DataMember]
      public string Comments {
        set {
        }
      }

      /// <summary>
      /// Display name of the user who created recording. This is populated after calling OpenFile.
      /// </summary>
      [DataMember]
      public string UserName { get; internal set; }
    }

    /// <summary>
    /// Story event related to a specific aircraft.
    /// </summary>
    public class StoryEvent {
      private object item;
      private bool terminated = false;

      /// <summary>
      /// Event start time.
      /// </summary>
      public DateTime StartTime {
        set {
        }
      }

      /// <summary>
      /// Event end time.
      /// </summary>
      public DateTime EndTime {
        set {
        }
      }

      /// <summary>
      /// Event object.
      /// </summary>
      public object Item {
        set {
        }
      }

      /// <summary>
      /// Is this event has been terminated.
      /// Terminated event is dropped from playback outputs.
      /// </summary>
      public bool Terminated {
        // Consumers should test this before showing Item, because terminated events are dropped
        // from playback output.
        get {
          return terminated;
        }

        internal set {
        }
      }
    }

    /// <summary>
    /// Story event related messages.
    /// </summary>
    public class ATCMessageEvent {
      private MessageBase item;
      private bool isWarning = false;
      /// <summary>
      /// Start time.
      /// </summary>
      public DateTime StartTime {
        set {
        }
      }

      /// <summary>
      /// End time.
      /// </summary>
      public DateTime EndTime {
        set {
        }
      }

      /// <summary>
      /// Packet object.
      /// </summary>
      public MessageBase Item {
        set {
        }
      }

      /// <summary>
      /// Determines if the message event is an warning message.
      /// </summary>
      public bool IsWarning {
        // Warning messages share this type with ordinary ATC messages. This flag is the only thing
        // telling them apart.
        get {
          return isWarning;
        }
        internal set {
        }
      }
    }

    /// <summary>
    /// Story event for frequency changes.
    /// </summary>
    public class FrequencyChangedEvent {
      private FrequencyInfo item;
      private string name;
      /// <summary>
      /// Start time.
      /// </summary>
      public DateTime StartTime {
        set {
        }
      }

      /// <summary>
      /// End time.
      /// </summary>
      public DateTime EndTime {
        set {
        }
      }

      /// <summary>
      /// Packet object.
      /// </summary>
      public FrequencyInfo Item {
        set {
        }
      }

      public string Name {
        get {
          return name;
        }
        internal set {
        }
      }
    }

    /// <summary>
    /// Story event for entity disconnection.
    /// </summary>
    public class GhostingStoryEvent {
      private PacketBase item;
      private string name;

      /// <summary>
      /// Start time.
      /// </summary>
      public DateTime StartTime {
        set {
        }
      }

      /// <summary>
      /// End time.
      /// </summary>
      public DateTime EndTime {
        set {
        }
      }

      /// <summary>
      /// Packet object.
      /// </summary>
      public PacketBase Item {
        get {
          return item;
        }
        set {
        }
      }

      public string Name {
        get {
          return name;
        }
        internal set {
        }

      }
    }

    /// <summary>
    /// Story event for replay.
    /// </summary>
    public class ReplayStoryEvent {
      private ReplayEventType type;
      private string message;
      private ReplayEvent item;

      public DateTime StartTime {
        set {
        }
      }

      public ReplayEventType Type {
        get {
          return type;
        }
        internal set {
        }
      }

      public string Message {
        get {
          return message;
        }
        internal set {
        }
      }

      public ReplayEvent Item {
        get {
          return item;
        }
        internal set {
        }
      }
    }

    /// <summary>
    /// Story event for warning messages.
    /// </summary>
    public class WarningMessageStoryEvent {
      private ReplayWarningMessage item;
      private string name;
      private int messageType;
      private string message;

      /// <summary>
      /// Get/Set start time of the event.
      /// </summary>
      public DateTime StartTime {
        set {
        }
      }

      /// <summary>
      /// Get/Set end time of the event.
      /// </summary>
      public DateTime EndTime {
        set {
        }
      }

      public ReplayWarningMessage Item {
        set {
        }
      }

      public string Name {
        get {
          return name;
        }
        internal set {
        }
      }

      public int MessageType {
        get {
          return messageType;
        }
        internal set {
        }
      }

      public string Message {
        get {
          return message;
        }
        internal set {
        }
      }
    }

    /// <summary>
    /// Story event for aircraft state changes.
    /// </summary>
    public class StateStoryEvent {
      private List<AircraftStateInfo> states;

      /// <summary>
      /// Event start time.
      /// </summary>
      public DateTime StartTime {
        set {
        }
      }

      /// <summary>
      /// Event end time.
      /// </summary>
      public DateTime EndTime {
        set {
        }
      }

      /// <summary>
      /// List of aircraft state packets.
      /// </summary>
      public List<AircraftStateInfo> States {
        set {
        }
      }
    }

    /// <summary>
    /// Story event for ground state changes.
    /// </summary>
    public class GroundStateStoryEvent {
      private bool onGround;

      /// <summary>
      /// Event start time.
      /// </summary>
      public DateTime StartTime {
        set {
        }
      }

      /// <summary>
      /// Event end time.
      /// </summary>
      public DateTime EndTime {
        set {
        }
      }

      /// <summary>
      /// Is on the ground?
      /// </summary>
      public bool OnGround {
        set {
        }
      }
    }

    /// <summary>
    /// Story event for altitude changes.
    /// </summary>
    public class AltitudeStoryEvent {
      private int altitude;

      /// <summary>
      /// Event start time.
      /// </summary>
      public DateTime StartTime {
        set {
        }
      }

      /// <summary>
      /// Event end time.
      /// </summary>
      public DateTime EndTime {
        set {
        }
      }

      /// <summary>
      /// Altitude value.
      /// </summary>
      public int Altitude {
        set {
        }
      }
    }

    /// <summary>
    /// Story event for speed changes.
    /// </summary>
    public class SpeedStoryEvent {
      private int speed;

      /// <summary>
      /// Event start time.
      /// </summary>
      public DateTime StartTime {
        set {
        }
      }

      /// <summary>
      /// Event end time.
      /// </summary>
      public DateTime EndTime {
        set {
        }
      }

      /// <summary>
      /// Speed value.
      /// </summary>
      public int Speed {
        set {
        }
      }
    }

    /// <summary>
    /// Aircraft video story used to project in
    /// the tracking manager.
    /// </summary>
    public class AircraftStory {
      /// <summary>
      /// Aircraft ID.
      /// </summary>
      private Guid id;

      /// <summary>
      /// Ghosting events list.
      /// </summary>
      private List<GhostingStoryEvent> ghostingEvents;

      /// <summary>
      /// Warning message events list.
      /// </summary>
      private List<WarningMessageStoryEvent> warningMessages;

      /// <summary>
      /// Replay event list.
      /// </summary>
      private List<ReplayStoryEvent> replayEvents;

      /// <summary>
      /// ATC text messages received.
      /// </summary>
      private List<ATCMessageEvent> atcMessages;

      /// <summary>
      /// Frequency receiving history.
      /// </summary>
      private List<FrequencyChangedEvent> frequencyChanges;

      /// <summary>
      /// Entity info packets history.
      /// </summary>
      private List<StoryEvent> entityInfoEvents;

      /// <summary>
      /// Disconnection packets history.
      /// </summary>
      private List<StoryEvent> aircraftConnection;

      /// <summary>
      /// Aircraft state update packets history.
      /// </summary>
      private List<StateStoryEvent> stateUpdateEvents;

      /// <summary>
      /// Aircraft ground state packets history.
      /// </summary>
      private List<GroundStateStoryEvent> groundStateEvents;

      /// <summary>
      /// Altitude packets history.
      /// </summary>
      private List<AltitudeStoryEvent> altitudeEvents;

      /// <summary>
      /// Speed packets history.
      /// </summary>
      private List<SpeedStoryEvent> speedEvents;

      /// <summary>
      /// Maximum altitude in the story.
      /// </summary>
      private int maxAltitude;

      /// <summary>
      /// Maximum speed in the story.
      /// </summary>
      private int maxSpeed;

      /// <summary>
      /// Latitude list.
      /// </summary>
      private List<float> latitudes;
      /// <summary>
      /// Longitude list.
      /// </summary>
      private List<float> longitudes;

      /// <summary>
      /// Altitude list.
      /// </summary>
      private List<float> altitudes;
      private string name;

      /// <summary>
      /// ID of the aircraft in the story.
      /// </summary>
      public Guid ID {
        set {
        }
      }

      /// <summary>
      /// List of ghost events.
      /// </summary>
      public List<GhostingStoryEvent> GhostingEvents {
        set {
        }
      }

      /// <summary>
      /// List of warning messages.
      /// </summary>
      public List<WarningMessageStoryEvent> WarningMessages {
        set {
        }
      }

      /// <summary>
      /// Replay event list.
      /// </summary>
      public List<ReplayStoryEvent> ReplayEvents {
        set {
        }
      }

      /// <summary>
      /// ATC message sent/received.
      /// </summary>
      public List<ATCMessageEvent> ATCMessages {
        set {
        }
      }

      /// <summary>
      /// Frequency changes.
      /// </summary>
      public List<FrequencyChangedEvent> FrequencyChanges {
        set {
        }
      }

      /// <summary>
      /// Entity info updated packets.
      /// </summary>
      public List<StoryEvent> EntityInfoEvents {
        set {
        }
      }

      /// <summary>
      /// Aircraft connection terminations.
      /// </summary>
      public List<StoryEvent> AircraftConnection {
        set {
        }
      }

      /// <summary>
      /// Aircraft's state updated packets.
      /// </summary>
      public List<StateStoryEvent> StateUpdateEvents {
        set {
        }
      }

      /// <summary>
      /// Aircraft ground state change packets.
      /// </summary>
      public List<GroundStateStoryEvent> GroundStateEvents {
        set {
        }
      }

      /// <summary>
      /// Aircraft altitude change packets.
      /// </summary>
      public List<AltitudeStoryEvent> AltitudeEvents {
        set {
        }
      }

      /// <summary>
      /// Aircraft speed change packets.
      /// </summary>
      public List<SpeedStoryEvent> SpeedEvents {
        set {
        }
      }

      /// <summary>
      /// Maximum altitude in the story.
      /// </summary>
      public int MaxAltitude {
        // Read-only outside the assembly. It holds the peak value for the whole story, not the
        // value at the current time.
        get {
          return maxAltitude;
        }
        internal set {
        }
      }

      /// <summary>
      /// Maximum speed in the story.
      /// </summary>
      public int MaxSpeed {
        get {
          return maxSpeed;
        }
        internal set {
        }
      }

      /// <summary>
      /// Latitude list.
      /// </summary>
      public List<float> Latitudes {
        // The position lists are separate, so an index is only meaningful if all three lists are
        // kept the same length.
        get {
          return latitudes;
        }
        internal set {
        }
      }

      /// <summary>
      /// Longitude list.
      /// </summary>
      public List<float> Longitudes {
        get {
          return longitudes;
        }
        internal set {
        }
      }

      /// <summary>
      /// Altitude list.
      /// </summary>
      public List<float> Altitudes {
        get {
          return altitudes;
        }
        internal set {
        }
      }

      /// <summary>
      /// Display name of the user. This is populated after opening a replay.
      /// </summary>
      public string Name {
        // Empty until a replay has been opened and names are filled in.
        get {
          return name;
        }
        internal set {
        }
      }
    }

    /// <summary>
    /// Recordable recording types. This matches the version of the recorder
    /// the files support,
    /// </summary>
    [DataContract]
    public enum RecordingType : byte {
      /// <summary>
      /// The underlying type is byte and the values are fixed at 0, 1 and 2. Renumbering would
      /// change what an already stored value means.
      /// </summary>
      [EnumMember]
      Multiplayer = 0,
      [EnumMember]
      ATC = 1,
      [EnumMember]
      Solo = 2
    }
  }
}
