/*
 * Declares managed mirrors of FMOD native enums, structs, flag constants and callback delegates
 * used when calling into the FMOD library through interop. Enum values are written out explicitly
 * because the native side reads the raw integers. Several enums are bit flags meant to be OR-ed
 * together, while others are plain ordinal selectors, some ending in a MAX member one past the
 * last real value. The delegates are signatures the native library calls back through, so their
 * parameters and marshaling attributes must keep matching the native declarations.
 */
using System;
using System.Runtime.InteropServices;

namespace FMOD {
    /// <summary>
    /// Flag values: each nonzero member is its own bit, and DEFAULT means none set.
    /// </summary>
    public enum EVENT_MODE : int {
        DEFAULT = 0,
        NONBLOCKING = 1,
        ERROR_ON_DISKACCESS = 2,
        INFOONLY = 4,
        USERDSP = 8,
    }
    public enum EVENT_PITCHUNITS : int {
        RAW = 0,
        OCTAVES = 1,
        SEMITONES = 2,
        TONES = 3,
    }
    public enum EVENT_RESOURCE : int {
        STREAMS_AND_SAMPLES = 0,
        STREAMS = 1,
        SAMPLES = 2,
    }
    /// <summary>
    /// Bit flags, so one state can carry several, for example READY with PLAYING gives 9; test
    /// members with a bitwise AND rather than equality.
    /// </summary>
    public enum EVENT_STATE : int {
        READY = 1,
        LOADING = 2,
        ERROR = 4,
        PLAYING = 8,
        CHANNELSACTIVE = 16,
        INFOONLY = 32,
        STARVING = 64,
    }
    /// <summary>
    /// Default sequential layout makes field order the memory layout, so reordering fields would
    /// break marshaling.
    /// </summary>
    public struct EVENT_SYSTEMINFO {
        public int numevents;
        public int numinstances;
        public int maxwavebanks;
        public System.IntPtr wavebankinfo;
        public int numplayingevents;
        public System.IntPtr playingevents;
    }
    public delegate FMOD.RESULT FILE_ASYNCCANCELCALLBACK(System.IntPtr handle, System.IntPtr userdata);
    public delegate FMOD.RESULT FILE_ASYNCREADCALLBACK(System.IntPtr handle, System.IntPtr info, System.IntPtr userdata);
    public delegate FMOD.RESULT FILE_CLOSECALLBACK(System.IntPtr handle, System.IntPtr userdata);
    /// <summary>
    /// The name arrives as a UTF-16 wide string, and the callback writes filesize, handle and
    /// userdata back through the ref parameters.
    /// </summary>
    public delegate FMOD.RESULT FILE_OPENCALLBACK([MarshalAs(UnmanagedType.LPWStr)] string name, int unicode, ref uint filesize, ref System.IntPtr handle, ref System.IntPtr userdata);
    /// <summary>
    /// The callback reports how much it actually read by writing bytesread.
    /// </summary>
    public delegate FMOD.RESULT FILE_READCALLBACK(System.IntPtr handle, System.IntPtr buffer, uint sizebytes, ref uint bytesread, System.IntPtr userdata);
    public delegate FMOD.RESULT FILE_SEEKCALLBACK(System.IntPtr handle, int pos, System.IntPtr userdata);
    public struct FMOD_IPHONE_EXTRADRIVERDATA {
        public FMOD.FMOD_IPHONE_SESSIONCATEGORY sessionCategory;
        /// <summary>
        /// Without a MarshalAs attribute, bool fields in a struct marshal as 4-byte Win32 BOOL
        /// values.
        /// </summary>
        public bool forceSpeakerOutput;
        public bool forceMixWithOthers;
    }
    public enum FMOD_IPHONE_SESSIONCATEGORY : int {
        FMOD_IPHONE_SESSIONCATEGORY_DEFAULT = 0,
        FMOD_IPHONE_SESSIONCATEGORY_AMBIENTSOUND = 1,
        FMOD_IPHONE_SESSIONCATEGORY_SOLOAMBIENTSOUND = 2,
        FMOD_IPHONE_SESSIONCATEGORY_MEDIAPLAYBACK = 3,
        FMOD_IPHONE_SESSIONCATEGORY_PLAYANDRECORD = 4,
        FMOD_IPHONE_SESSIONCATEGORY_FORCEINT = 65536,
    }
    /// <summary>
    /// Bit flags, declared out of ascending order (512 comes before 64). DISABLEDOLBY and
    /// WII_DISABLEDOLBY are the same bit, so Enum.ToString may show either name.
    /// </summary>
    public enum INITFLAGS : int {
        NORMAL = 0,
        STREAM_FROM_UPDATE = 1,
        _3D_RIGHTHANDED = 2,
        SOFTWARE_DISABLE = 4,
        OCCLUSION_LOWPASS = 8,
        HRTF_LOWPASS = 16,
        DISTANCE_FILTERING = 512,
        SOFTWARE_REVERB_LOWMEM = 64,
        ENABLE_PROFILE = 32,
        VOL0_BECOMES_VIRTUAL = 128,
        WASAPI_EXCLUSIVE = 256,
        DISABLEDOLBY = 0x100000,
        WII_DISABLEDOLBY = 0x100000,
        _360_MUSICMUTENOTPAUSE = 0x200000,
        SYNCMIXERWITHUPDATE = 0x400000,
        DTS_NEURALSURROUND = 0x2000000,
        GEOMETRY_USECLOSEST = 0x4000000,
        DISABLE_MYEARS_AUTODETECT = 0x8000000,
    }
    /// <summary>
    /// Bit flags, with NORMAL as the empty set.
    /// </summary>
    public enum MEMORY_TYPE : int {
        NORMAL = 0,
        STREAM_FILE = 1,
        STREAM_DECODE = 2,
        SAMPLEDATA = 4,
        DSP_OUTPUTBUFFER = 8,
        XBOX360_PHYSICAL = 0x100000,
        PERSISTENT = 0x200000,
        SECONDARY = 0x400000,
    }
    /// <summary>
    /// One delegate serves every music callback, and the type argument tells which event fired.
    /// </summary>
    public delegate FMOD.RESULT MUSIC_CALLBACK(FMOD.MUSIC_CALLBACKTYPE type, System.IntPtr param1, System.IntPtr param2, System.IntPtr userdata);
    public enum MUSIC_CALLBACKTYPE : int {
        SEGMENT_START = 0,
        SEGMENT_END = 1,
        RESET = 2,
        BEAT = 3,
    }
    public struct MUSIC_ENTITY {
        public string name;
        public uint id;
    }
    public struct MUSIC_INFO {
        public uint starving;
    }
    public struct MUSIC_ITERATOR {
        public System.IntPtr value;
        public string filter;
    }
    public enum OPENSTATE : int {
        READY = 0,
        LOADING = 1,
        ERROR = 2,
        CONNECTING = 3,
        BUFFERING = 4,
        SEEKING = 5,
        PLAYING = 6,
        SETPOSITION = 7,
    }
    public enum PLUGINTYPE : int {
        OUTPUT = 0,
        CODEC = 1,
        DSP = 2,
    }
    /// <summary>
    /// Holds constants only: four consecutive bits, 0x10 to 0x80, combined with OR, for example
    /// INSTANCE0 and INSTANCE2 give 0x50. DEFAULT is the same value as INSTANCE0.
    /// </summary>
    public struct REVERB_CHANNELFLAGS {
        public const uint INSTANCE0 = 0x00000010;
        public const uint INSTANCE1 = 0x00000020;
        public const uint INSTANCE2 = 0x00000040;
        public const uint INSTANCE3 = 0x00000080;
        public const uint DEFAULT = REVERB_CHANNELFLAGS.INSTANCE0;
    }
    public struct REVERB_CHANNELPROPERTIES {
        public int Direct;
        public int Room;
        public uint Flags;
        public System.IntPtr ConnectionPoint;
    }
    /// <summary>
    /// DEFAULT is zero, meaning neither high-quality bit is set.
    /// </summary>
    public struct REVERB_FLAGS {
        public const uint HIGHQUALITYREVERB = 0x00000400;
        public const uint HIGHQUALITYDPL2REVERB = 0x00000800;
        public const uint DEFAULT = 0x00000000;
    }
    public enum SOUNDGROUP_BEHAVIOR : int {
        BEHAVIOR_FAIL = 0,
        BEHAVIOR_MUTE = 1,
        BEHAVIOR_STEALLOWEST = 2,
    }
    public delegate FMOD.RESULT SOUND_NONBLOCKCALLBACK(System.IntPtr soundraw, FMOD.RESULT result);
    public delegate FMOD.RESULT SOUND_PCMREADCALLBACK(System.IntPtr soundraw, System.IntPtr data, uint datalen);
    public delegate FMOD.RESULT SOUND_PCMSETPOSCALLBACK(System.IntPtr soundraw, int subsound, uint position, FMOD.TIMEUNIT postype);
    /// <summary>
    /// Several names share a value: MONO with FRONT_LEFT, NULL with MAX (8), and SBL and SBR with
    /// SIDE_LEFT and SIDE_RIGHT. A switch cannot list two names of one value as separate cases. MAX
    /// equals the count of the real speakers 0 to 7.
    /// </summary>
    public enum SPEAKER : int {
        FRONT_LEFT = 0,
        FRONT_RIGHT = 1,
        FRONT_CENTER = 2,
        LOW_FREQUENCY = 3,
        BACK_LEFT = 4,
        BACK_RIGHT = 5,
        SIDE_LEFT = 6,
        SIDE_RIGHT = 7,
        MAX = 8,
        MONO = 0,
        NULL = 8,
        SBL = SIDE_LEFT,
        SBR = SIDE_RIGHT,
    }
    public enum SPEAKERMAPTYPE : int {
        DEFAULT = 0,
        ALLMONO = 1,
        ALLSTEREO = 2,
        _51_PROTOOLS = 3,
    }
    public enum SPEAKERMODE : int {
        RAW = 0,
        MONO = 1,
        STEREO = 2,
        QUAD = 3,
        SURROUND = 4,
        _5POINT1 = 5,
        _7POINT1 = 6,
        SRS5_1_MATRIX = 7,
        MYEARS = 8,
        /// <summary>
        /// MAX is one past the last mode, so it can serve as a count.
        /// </summary>
        MAX = 9,
    }
    /// <summary>
    /// One delegate receives every system callback, distinguished by the type argument.
    /// </summary>
    public delegate FMOD.RESULT SYSTEM_CALLBACK(System.IntPtr systemraw, FMOD.SYSTEM_CALLBACKTYPE type, System.IntPtr commanddata1, System.IntPtr commanddata2);
    public enum SYSTEM_CALLBACKTYPE : int {
        DEVICELISTCHANGED = 0,
        DEVICELOST = 1,
        MEMORYALLOCATIONFAILED = 2,
        THREADCREATED = 3,
        BADDSPCONNECTION = 4,
        BADDSPLEVEL = 5,
        /// <summary>
        /// MAX is one past the last callback type.
        /// </summary>
        MAX = 6,
    }
}
