// Stand-in for the FMOD audio engine's result codes, flags and small structs, as Sound, SoundEffect and fModSoundSystem use them.
using System;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE
    }

    [Flags]
    public enum MODE : uint
    {
        DEFAULT = 0,
        LOOP_OFF = 0x1,
        LOOP_NORMAL = 0x2,
        _3D = 0x10,
        HARDWARE = 0x20,
        OPENMEMORY = 0x800
    }

    public enum INITFLAGS
    {
        NORMAL = 0
    }

    public enum CHANNELINDEX
    {
        FREE = -1,
        REUSE = -2
    }

    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }

    public struct CREATESOUNDEXINFO
    {
        public int cbsize;
        public uint length;
    }
}
