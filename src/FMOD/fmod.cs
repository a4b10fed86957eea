/*
 * Managed mirrors of native FMOD declarations: capability bit flags, special channel indices,
 * callback-type and delay-type codes, DSP parameter index enums, callback delegate signatures, and
 * structs marshaled across interop. Nothing here has logic. Every enum value is passed to native
 * code as a plain int, so values must match the native library exactly. Delegates handed to native
 * code must stay referenced on the managed side while native code can still call them, or the
 * garbage collector may reclaim them.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FMOD
{
    /// <summary>
    /// These are bit flags combined with | and tested with &amp;. HARDWARE | OUTPUT_MULTICHANNEL is
    /// 0x5. Bits 0x100 through 0x1000 are unused here.
    /// </summary>
    public enum CAPS : int
    {
        NONE                   = 0x00000000,
        HARDWARE               = 0x00000001,
        HARDWARE_EMULATED      = 0x00000002,
        OUTPUT_MULTICHANNEL    = 0x00000004,
        OUTPUT_FORMAT_PCM8     = 0x00000008,
        OUTPUT_FORMAT_PCM16    = 0x00000010,
        OUTPUT_FORMAT_PCM24    = 0x00000020,
        OUTPUT_FORMAT_PCM32    = 0x00000040,
        OUTPUT_FORMAT_PCMFLOAT = 0x00000080,
        REVERB_LIMITED         = 0x00002000,
    }

    /// <summary>
    /// The channel arrives as a raw native pointer and the distance as a float; the callback
    /// returns a float to native code.
    /// </summary>
    public delegate float CB_3D_ROLLOFFCALLBACK(IntPtr channelraw, float distance);

    /// <summary>
    /// Each ByValArray is marshaled inline as exactly 100 ints, so the struct occupies 4 + 3 × 400
    /// = 1204 bytes. A default-constructed instance has null arrays.
    /// </summary>
    public struct CDTOC
    {
        public int numtracks;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public int[] min;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public int[] sec;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
        public int[] frame;
    }

    /// <summary>
    /// Both values are negative, so they cannot collide with any non-negative index passed in the
    /// same int parameter.
    /// </summary>
    public enum CHANNELINDEX : int
    {
        FREE  = -1,
        REUSE = -2,
    }

    /// <summary>
    /// The meaning of commanddata1 and commanddata2 depends on the type argument; both are raw
    /// native pointers.
    /// </summary>
    public delegate RESULT CHANNEL_CALLBACK(IntPtr channelraw, CHANNEL_CALLBACKTYPE type, IntPtr commanddata1, IntPtr commanddata2);

    public enum CHANNEL_CALLBACKTYPE : int
    {
        END          = 0,
        VIRTUALVOICE = 1,
        SYNCPOINT    = 2,
        OCCLUSION    = 3,
        /// <summary>
        /// MAX equals the number of real values before it, 0 to 3, so it can serve as an exclusive
        /// upper bound.
        /// </summary>
        MAX          = 4,
    }

    public enum DELAYTYPE : int
    {
        END_MS         = 0,
        DSPCLOCK_START = 1,
        DSPCLOCK_END   = 2,
        DSPCLOCK_PAUSE = 3,
        MAX            = 4,
    }

    /// <summary>
    /// The DSP_* parameter enums are zero-based indices, the same int index that
    /// DSP_SETPARAMCALLBACK and DSP_GETPARAMCALLBACK receive.
    /// </summary>
    public enum DSP_CHORUS : int
    {
        DRYMIX   = 0,
        WETMIX1  = 1,
        WETMIX2  = 2,
        WETMIX3  = 3,
        DELAY    = 4,
        RATE     = 5,
        DEPTH    = 6,
        FEEDBACK = 7,
    }

    public enum DSP_COMPRESSOR : int
    {
        THRESHOLD  = 0,
        ATTACK     = 1,
        RELEASE    = 2,
        GAINMAKEUP = 3,
    }

    /// <summary>
    /// DSP_STATE is passed by ref, so the callee works on the native struct through a pointer
    /// rather than on a copy.
    /// </summary>
    public delegate RESULT DSP_CREATECALLBACK(ref DSP_STATE dsp_state);

    public delegate RESULT DSP_DIALOGCALLBACK(ref DSP_STATE dsp_state, IntPtr hwnd, bool show);

    public enum DSP_DISTORTION : int
    {
        LEVEL = 0,
    }

    public enum DSP_ECHO : int
    {
        DELAY       = 0,
        DECAYRATIO  = 1,
        MAXCHANNELS = 2,
        DRYMIX      = 3,
        WETMIX      = 4,
    }

    public enum DSP_FFT_WINDOW : int
    {
        RECT           = 0,
        TRIANGLE       = 1,
        HAMMING        = 2,
        HANNING        = 3,
        BLACKMAN       = 4,
        BLACKMANHARRIS = 5,
        MAX            = 6,
    }

    public enum DSP_FLANGE : int
    {
        DRYMIX = 0,
        WETMIX = 1,
        DEPTH  = 2,
        RATE   = 3,
    }

    /// <summary>
    /// valuestr is marshaled as a writable character buffer whose length is bounded by the
    /// StringBuilder's capacity.
    /// </summary>
    public delegate RESULT DSP_GETPARAMCALLBACK(ref DSP_STATE dsp_state, int index, ref float val, StringBuilder valuestr);

    public enum DSP_HIGHPASS : int
    {
        CUTOFF    = 0,
        RESONANCE = 1,
    }

    public enum DSP_ITECHO : int
    {
        WETDRYMIX  = 0,
        FEEDBACK   = 1,
        LEFTDELAY  = 2,
        RIGHTDELAY = 3,
        PANDELAY   = 4,
    }

    public enum DSP_ITLOWPASS : int
    {
        CUTOFF    = 0,
        RESONANCE = 1,
    }

    public enum DSP_LOWPASS : int
    {
        CUTOFF    = 0,
        RESONANCE = 1,
    }

    public enum DSP_LOWPASS_SIMPLE : int
    {
        CUTOFF = 0,
    }

    public enum DSP_NORMALIZE : int
    {
        FADETIME   = 0,
        THRESHHOLD = 1,
        MAXAMP     = 2,
    }

    public enum DSP_OSCILLATOR : int
    {
        TYPE = 0,
        RATE = 1,
    }

    public enum DSP_PARAMEQ : int
    {
        CENTER    = 0,
        BANDWIDTH = 1,
        GAIN      = 2,
    }

    public enum DSP_PITCHSHIFT : int
    {
        PITCH       = 0,
        FFTSIZE     = 1,
        OVERLAP     = 2,
        MAXCHANNELS = 3,
    }

    /// <summary>
    /// inbuffer and outbuffer are raw native sample buffers; length and the two channel counts
    /// describe their extent.
    /// </summary>
    public delegate RESULT DSP_READCALLBACK(ref DSP_STATE dsp_state, IntPtr inbuffer, IntPtr outbuffer, uint length, int inchannels, int outchannels);

    public delegate RESULT DSP_RELEASECALLBACK(ref DSP_STATE dsp_state);

    public enum DSP_RESAMPLER : int
    {
        NOINTERP = 0,
        LINEAR   = 1,
        CUBIC    = 2,
        SPLINE   = 3,
        MAX      = 4,
    }

    public delegate RESULT DSP_RESETCALLBACK(ref DSP_STATE dsp_state);

    public delegate RESULT DSP_SETPARAMCALLBACK(ref DSP_STATE dsp_state, int index, float val);

    public delegate RESULT DSP_SETPOSITIONCALLBACK(ref DSP_STATE dsp_state, uint seeklen);

    public enum DSP_SFXREVERB : int
    {
        DRYLEVEL          = 0,
        ROOM              = 1,
        ROOMHF            = 2,
        ROOMROLLOFFFACTOR = 3,
        DECAYTIME         = 4,
        DECAYHFRATIO      = 5,
        REFLECTIONSLEVEL  = 6,
        REFLECTIONSDELAY  = 7,
        REVERBLEVEL       = 8,
        REVERBDELAY       = 9,
        DIFFUSION         = 10,
        DENSITY           = 11,
        HFREFERENCE       = 12,
        ROOMLF            = 13,
        LFREFERENCE       = 14,
    }

    /// <summary>
    /// Fields are laid out sequentially, so their order and types must match the native struct.
    /// </summary>
    public struct DSP_STATE
    {
        public IntPtr instance;
        public IntPtr plugindata;
        public ushort speakermask;
    }

    /// <summary>
    /// Index values run from 0 to 7 in declaration order, matching the parameter slots used by the
    /// get and set callbacks.
    /// </summary>
    public enum DSP_TREMOLO : int
    {
        FREQUENCY = 0,
        DEPTH     = 1,
        SHAPE     = 2,
        SKEW      = 3,
        DUTY      = 4,
        SQUARE    = 5,
        PHASE     = 6,
        SPREAD    = 7,
    }
}
