/*
 * Managed mirrors of FMOD event-system declarations: event property indices and their value-type
 * tags, the event callback signature and its callback kinds, and an init flag set. It also holds
 * two structs describing event runtime info and load options for interop. There is no logic, and
 * every value crosses to native code as an int, so values must match the native definitions
 * exactly. Structs holding IntPtr fields carry native addresses that can only be read through
 * marshaling calls.
 */
using System;

namespace FMOD
{
    /// <summary>
    /// Values run consecutively from 0 to 48. Inserting or reordering a member shifts every index
    /// after it and breaks agreement with native code.
    /// </summary>
    public enum EVENTPROPERTY : int
    {
        NAME                         = 0,
        VOLUME                       = 1,
        VOLUMERANDOMIZATION          = 2,
        PITCH                        = 3,
        PITCH_OCTAVES                = 4,
        PITCH_SEMITONES              = 5,
        PITCH_TONES                  = 6,
        PITCHRANDOMIZATION           = 7,
        PITCHRANDOMIZATION_OCTAVES   = 8,
        PITCHRANDOMIZATION_SEMITONES = 9,
        PITCHRANDOMIZATION_TONES     = 10,
        PRIORITY                     = 11,
        MAX_PLAYBACKS                = 12,
        MAX_PLAYBACKS_BEHAVIOR       = 13,
        MODE                         = 14,
        /// <summary>
        /// The leading underscore is there because a C# identifier cannot start with a digit.
        /// </summary>
        _3D_IGNORE_GEOMETRY          = 15,
        _3D_ROLLOFF                  = 16,
        _3D_MINDISTANCE              = 17,
        _3D_MAXDISTANCE              = 18,
        _3D_POSITION                 = 19,
        _3D_CONEINSIDEANGLE          = 20,
        _3D_CONEOUTSIDEANGLE         = 21,
        _3D_CONEOUTSIDEVOLUME        = 22,
        _3D_DOPPLERSCALE             = 23,
        _3D_SPEAKERSPREAD            = 24,
        _3D_PANLEVEL                 = 25,
        SPEAKER_L                    = 26,
        SPEAKER_C                    = 27,
        SPEAKER_R                    = 28,
        SPEAKER_LS                   = 29,
        SPEAKER_RS                   = 30,
        SPEAKER_LR                   = 31,
        SPEAKER_RR                   = 32,
        SPEAKER_LFE                  = 33,
        REVERBWETLEVEL               = 34,
        ONESHOT                      = 35,
        FADEIN                       = 36,
        FADEOUT                      = 37,
        REVERBDRYLEVEL               = 38,
        TIMEOFFSET                   = 39,
        SPAWNINTENSITY               = 40,
        SPAWNINTENSITY_RANDOMIZATION = 41,
        WII_CONTROLLERSPEAKER        = 42,
        _3D_POSRANDOMIZATION         = 43,
        EVENTTYPE                    = 44,
        STEAL_PRIORITY               = 45,
        EFFECTS_AFFECT_REVERB        = 46,
        WILL_TERMINATE               = 47,
        /// <summary>
        /// USER_BASE is the highest value listed, one past WILL_TERMINATE.
        /// </summary>
        USER_BASE                    = 48,
    }

    /// <summary>
    /// This tag says how to read a property's value: 0 as int, 1 as float, 2 as string.
    /// </summary>
    public enum EVENTPROPERTY_TYPE : int
    {
        FMOD_EVENTPROPERTY_TYPE_INT    = 0,
        FMOD_EVENTPROPERTY_TYPE_FLOAT  = 1,
        FMOD_EVENTPROPERTY_TYPE_STRING = 2,
    }

    /// <summary>
    /// userdata is passed back unchanged alongside the raw event pointer. The meaning of param1 and
    /// param2 depends on the callback type.
    /// </summary>
    public delegate RESULT EVENT_CALLBACK(IntPtr eventraw, EVENT_CALLBACKTYPE type, IntPtr param1, IntPtr param2, IntPtr userdata);

    public enum EVENT_CALLBACKTYPE : int
    {
        SYNCPOINT            = 0,
        SOUNDDEF_START       = 1,
        SOUNDDEF_END         = 2,
        STOLEN               = 3,
        EVENTFINISHED        = 4,
        NET_MODIFIED         = 5,
        SOUNDDEF_CREATE      = 6,
        SOUNDDEF_RELEASE     = 7,
        SOUNDDEF_INFO        = 8,
        EVENTSTARTED         = 9,
        SOUNDDEF_SELECTINDEX = 10,
        OCCLUSION            = 11,
    }

    /// <summary>
    /// wavebankinfo, instances and guid are native addresses, and numinstances pairs with instances
    /// as its element count.
    /// </summary>
    public struct EVENT_INFO
    {
        public int    memoryused;
        public int    positionms;
        public int    lengthms;
        public int    channelsplaying;
        public int    instancesactive;
        public int    maxwavebanks;
        public IntPtr wavebankinfo;
        public uint   projectid;
        public uint   systemid;
        public float  audibility;
        public int    numinstances;
        public IntPtr instances;
        public IntPtr guid;
    }

    /// <summary>
    /// These are bit flags combined with |. NORMAL, being 0, sets no flag and is the starting
    /// value.
    /// </summary>
    public enum EVENT_INIT : int
    {
        NORMAL              = 0x00000000,
        USER_ASSETMANAGER   = 0x00000001,
        FAIL_ON_MAXSTREAMS  = 0x00000002,
        DONTUSENAMES        = 0x00000004,
        UPPERCASE_FILENAMES = 0x00000008,
        SEARCH_PLUGINS      = 0x00000010,
        NO_GUIDTABLE        = 0x00000020,
    }

    /// <summary>
    /// By default a bool field in a marshaled struct becomes a 4-byte Win32 BOOL, and a string
    /// field is marshaled as a pointer to a native copy.
    /// </summary>
    public struct EVENT_LOADINFO
    {
        public uint   size;
        public string encryptionkey;
        public float  sounddefentrylimit;
        public uint   loadfrommemory_length;
        public bool   override_category_vals;
        public uint   sizeof_instancepool_simple;
    }
}
