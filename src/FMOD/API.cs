/*
 * Managed declarations for the FMOD audio API: enums whose numeric values pass to and from the
 * native library, structs with sequential layout that marshal field by field to native memory, and
 * delegate types for callbacks that native code invokes. None of this holds logic. Correctness
 * depends on member order and values matching the native definitions, so reordering or inserting a
 * member changes what native code receives.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace FMOD
{
    /// <summary>
    /// While native code may still call a delegate instance handed to it, managed code must keep a
    /// reference to that instance, or the garbage collector can reclaim it.
    /// </summary>
    public delegate float CB_3D_ROLLOFF_CALLBACK(IntPtr channelcontrol, float distance);
    /// <summary>
    /// The callback receives which kind of object raised it and which event occurred, plus two
    /// untyped data pointers.
    /// </summary>
    public delegate RESULT CHANNELCONTROL_CALLBACK(IntPtr channelcontrol, CHANNELCONTROL_TYPE controltype, CHANNELCONTROL_CALLBACK_TYPE callbacktype, IntPtr commanddata1, IntPtr commanddata2);

    public enum CHANNELCONTROL_CALLBACK_TYPE
    {
        END,                         /* Called when a sound ends. */
        VIRTUALVOICE,                /* Called when a voice is swapped out or swapped in. */
        SYNCPOINT,                   /* Called when a syncpoint is encountered.  Can be from wav file markers. */
        OCCLUSION,                   /* Called when the channel has its geometry occlusion value calculated.  Can be used to clamp or change the value. */

        /// <summary>
        /// MAX equals the number of real entries, 4 here, and marks the end of the range rather
        /// than a callback type.
        /// </summary>
        MAX,                         /* Maximum number of callback types supported. */
    }

    /// <summary>
    /// Sequential layout keeps the four vectors in the declared order: position, velocity, forward,
    /// up.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR velocity;
        public VECTOR forward;
        public VECTOR up;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CHANNELCONTROL_DSP_INDEX
    {
        /// <summary>
        /// These negative constants name special positions in a DSP chain instead of ordinary
        /// indices; the struct only groups them and holds no instance data.
        /// </summary>
        public const int HEAD = -1;     /* Head of DSP chain. */
        public const int FADER = -2;    /* Built in fader DSP.  Index used for getting volume/pan. */
        public const int TAIL = -3;     /* Tail of DSP chain. Index used for adding/inserting a DSP after the existing tail DSP. */
    }

    public enum CHANNELCONTROL_TYPE
    {
        CHANNEL,                        /* ChannelControl refers to a channel. */
        CHANNELGROUP,                   /* ChannelControl refers to a channel group. */

        /// <summary>
        /// MAX is 2, the number of control types.
        /// </summary>
        MAX,                            /*  Maximum number of ChannelControl types supported. */
    }

    public enum CHANNELORDER
    {
        /// <summary>
        /// With no explicit values, members count from 0, so MAX is 6.
        /// </summary>
        DEFAULT,                    /* Left, Right, Center, LFE, Surround Left, Surround Right, Back Left, Back Right. */
        WAVEFORMAT,                 /* Left, Right, Surround Left, Surround Right, Center, LFE. */
        PROTOOLS,                   /* Left, Center, Right, Surround Left, Surround Right, LFE. */
        ALLMONO,                    /* Mono, Mono, Mono, Mono, Mono, Mono, ... (each channel all the way up to 32 channels are treated as if they were mono). */
        ALLSTEREO,                  /* Left, Right, Left, Right, Left, Right, ... (each pair of channels is treated as stereo all the way up to 32 channels). */
        ALSA,                       /* Left, Right, Surround Left, Surround Right, Center, LFE (when first 2 channels are FMOD_SPEAKER_FRONT_LEFT/RIGHT). */

        MAX,                        /* Maximum number of channel orderings supported. */
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct COMPLEX
    {
        /// <summary>
        /// The real and imaginary parts sit in this order, two 4-byte floats per value.
        /// </summary>
        public float real;
        public float imag;
    }

    public enum DSP_CHANNELMIX_OUTPUT
    {
        /// <summary>
        /// Members count from 0, so ALL7POINT1POINT4 has the value 7.
        /// </summary>
        DEFAULT,                    /* Default, what the device was opened with.  Works on any output mode / channel count. */
        ALLMONO,                    /* One channel.  All input channels averaged, mixed and sent to all output speakers. */
        ALLSTEREO,                  /* Two channels.  All input channels averaged, mixed and sent to all available output speakers starting at left then right then left (etc). */
        ALLQUAD,                    /* Four channels. All input channels averaged, mixed and sent to all available output speakers starting at front left then front right then surround left then surround right (etc). */
        ALL5POINT1,                 /* Six channels. All input channels averaged, mixed and sent to all available output speakers starting at front left then front right then center then LFE then surround left then surround right (etc). */
        ALL7POINT1,                 /* Eight channels. All input channels averaged, mixed and sent to all available output speakers starting at front left then front right then center then LFE then surround left then surround right then back left then back right. */
        ALLLFE,                     /* One channel.  All input channels averaged, mixed and sent to the LFE speaker. */
        ALL7POINT1POINT4,           /* Twelve channels.  All input channels averaged, mixed and sent to all available output speakers starting at front left then front right then center then LFE then surround left then surround right then back left then back right then top front left then top front right then top back left then top back right. */
    }

    public enum DSP_CONVOLUTION_REVERB
    {
        /// <summary>
        /// Like the other DSP parameter enums, each member's value serves as the parameter index:
        /// IR is 0 through LINKED at 3.
        /// </summary>
        IR,                      /*Impulse Response*/
        WET,                     /*Linear*/
        DRY,                     /*Linear*/
        LINKED
    }

    /// <summary>
    /// Forward and inverse real FFT hooks take the transform size and raw pointers to the input,
    /// output and window buffers; DSP_STATE passes by reference, so the callee works on the
    /// caller's struct.
    /// </summary>
    public delegate RESULT DSP_DFT_FFTREAL_FUNC(ref DSP_STATE dsp_state, int size, IntPtr signal, IntPtr dft, IntPtr window, int signalhop);
    public delegate RESULT DSP_DFT_IFFTREAL_FUNC(ref DSP_STATE dsp_state, int size, IntPtr dft, IntPtr signal, IntPtr window, int signalhop);

    public enum DSP_ENVELOPEFOLLOWER
    {
        /// <summary>
        /// ATTACK is index 0 and USESIDECHAIN index 3; the millisecond ranges bound the float
        /// values.
        /// </summary>
        ATTACK,        /* Time to rise to target. Units = ms.  Valid range = 0.0 to 1000.0. */
        RELEASE,       /* Time to decay to nothing. Units = ms.  Valid range = 0.0 to 1000.0. */
        ENVELOPE,      /* Current envelope value. */
        USESIDECHAIN,  /* Whether to use sidechain input when calculating the envelope. 1 = uses sidechain.  0 = doesn't use sidechain and it looks for input on the default input.  */
    }

    public enum DSP_FADER
    {
        GAIN,               /* Fader level. */
        OVERALL_GAIN,       /* Set the overall gain to a value that is not user visible. */
    }

    public enum DSP_FFT
    {
        /// <summary>
        /// WINDOWSIZE and WINDOWTYPE are indices 0 and 1, before the two read-only outputs.
        /// </summary>
        WINDOWSIZE,         /* Window size helps determine the frequency resolution.  Higher values give better frequency (ie more presision between different frequency ranges), whereas lower values give more vertical (amplitude data). */
        WINDOWTYPE,         /* Window type is the shape of the fft window used and dictates how the vertical frequency data looks.  Some windows are better at certain material vs others. */
        SPECTRUMDATA,       /* Array of floats representing the spectrum, read only. */
        DOMINANT_FREQ,      /* Float representing the dominant frequency, read only. */
    }

    public delegate void DSP_FREE_FUNC(IntPtr ptr, MEMORY_TYPE type, IntPtr sourcestr);
    /// <summary>
    /// In these helpers, ref parameters are marshalled in both directions, while out parameters
    /// only carry values back to the caller.
    /// </summary>
    public delegate RESULT DSP_GETBLOCKSIZE_FUNC(ref DSP_STATE dsp_state, ref uint blocksize);
    public delegate RESULT DSP_GETCLOCK_FUNC(ref DSP_STATE dsp_state, out ulong clock, out uint offset, out uint length);
    public delegate RESULT DSP_GETLISTENERATTRIBUTES_FUNC(ref DSP_STATE dsp_state, ref int numlisteners, IntPtr attributes);
    public delegate RESULT DSP_GETPARAM_BOOL_CALLBACK(ref DSP_STATE dsp_state, int index, ref bool value, IntPtr valuestr);
    public delegate RESULT DSP_GETPARAM_DATA_CALLBACK(ref DSP_STATE dsp_state, int index, ref IntPtr data, ref uint length, IntPtr valuestr);
    public delegate RESULT DSP_GETPARAM_FLOAT_CALLBACK(ref DSP_STATE dsp_state, int index, ref float value, IntPtr valuestr);
    public delegate RESULT DSP_GETPARAM_INT_CALLBACK(ref DSP_STATE dsp_state, int index, ref int value, IntPtr valuestr);
    public delegate RESULT DSP_GETSAMPLERATE_FUNC(ref DSP_STATE dsp_state, ref int rate);
    public delegate RESULT DSP_GETSPEAKERMODE_FUNC(ref DSP_STATE dsp_state, ref int speakermode_mixer, ref int speakermode_output);
    public delegate RESULT DSP_GETUSERDATA_FUNC(ref DSP_STATE dsp_state, out IntPtr userdata);

    public enum DSP_HIGHPASS_SIMPLE
    {
        CUTOFF,                    /* FMOD_DSP_HIGHPASS_CUTOFF */
    }

    public enum DSP_LIMITER
    {
        RELEASETIME,
        CEILING,
        MAXIMIZERGAIN,
        MODE,
    }

    /// <summary>
    /// The file, function and format strings arrive as raw native pointers, so they must be
    /// converted explicitly before managed code can read them.
    /// </summary>
    public delegate void DSP_LOG_FUNC(DEBUG_FLAGS level, IntPtr file, int line, IntPtr function, IntPtr format);

    public enum DSP_LOUDNESS_METER
    {
        STATE,              /* Analyzer state, can be used to pause analyzer or freeze the output data. */
        WEIGHTING,          /* Weighting mode that is used while the analyzer is running. */
        INFO,               /* Dynamic data calculated while the loudness meter is running. */
    }

    public enum DSP_LOUDNESS_METER_STATE_TYPE
    {
        /// <summary>
        /// Negative members act as one-time reset commands, while 0 and 1 choose a lasting state,
        /// so one integer carries both commands and modes.
        /// </summary>
        RESET_INTEGRATED = -3,  /* Reset the integrated loudness data. */
        RESET_MAXPEAK    = -2,  /* Reset the maxpeak data. */
        RESET_ALL        = -1,  /* Reset both the integrated loudness data and the maxpeak data. */
        PAUSED           =  0,  /* Pause analysis. Paused data keeps the most recent values. */
        ANALYZING        =  1,  /* Resume analysis and calculate integrated loudness and maxpeak. */
    }

    /// <summary>
    /// All fields are 4-byte floats and the histogram is stored inline, so the struct occupies (5 +
    /// 66 + 2) × 4 = 292 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DSP_LOUDNESS_METER_INFO_TYPE
    {
        public float momentaryloudness;                       /* +0.1 LKFS. Momentary loudness. Loudness of most recent ~400ms of data.  momentary is the unweighted version. */
        public float shorttermloudness;                       /* +0.1 LKFS. Short term loudness. Loudness of most recent ~3s of data. */
        public float integratedloudness;                      /* +0.1 LKFS. Integrated loudness. Gated loudness of selected input.  If 'Reset Integrated' specified, calculate loudness of input since that flag was set. */
        public float loudness10thpercentile;                  /*  0.1 LU.   Loudness range. 10th percentile of selected input gated to -20db/-30db/-40db or current (as defined by weighting mode). */
        public float loudness95thpercentile;                  /*  0.1 LU.   Loudness range. 95th percentile of selected input gated to -20db/-30db/-40db or current (as defined by weighting mode). */
        /// <summary>
        /// ByValArray with SizeConst marshals exactly 66 floats in place inside the struct, not a
        /// pointer to them.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 66)]
        public float[] loudnesshistogram;                                /*           Loudness range. Histogram of selected input gated to -20db/-30db/-40db or current (as defined by weighting mode). */
        public float maxtruepeak;                             /* +0.1 dBTP. Dynamic range. Maximum true peak of input. */
        public float maxmomentaryloudness;                    /* +0.1 dBTP. Dynamic range. Maximum momentary loudness of selected input.  If 'Reset Peak' specified, calculate loudness of input since that flag was set. */
    }

    public enum DSP_MULTIBAND_EQ
    {
        /// <summary>
        /// Bands A to E each take four consecutive indices in the order filter, frequency, Q, gain,
        /// so band b's parameter p has index b × 4 + p; C_GAIN is 2 × 4 + 3 = 11.
        /// </summary>
        A_FILTER,       /* Filter type. Biquad resonant filter by default. */
        A_FREQUENCY,    /* Center frequency. 20.0Hz to 22000.0Hz. Default = 1500.0Hz. */
        /// <summary>
        /// Under bandwidth = 8 / Q, the default Q of 1.0 spans 8 octaves and the maximum of 10.0
        /// spans 0.8 octaves.
        /// </summary>
        A_Q,            /* Q factor. 1.0 to 10.0. Bandwidth in octaves = (8.0f / Q). Default = 1.0. */
        /// <summary>
        /// The gain is a linear factor: 3.98 is about +12 dB because 20 × log10(3.98) ≈ 12, and 1.0
        /// is 0 dB.
        /// </summary>
        A_GAIN,         /* Gain for input signal. 0.0 to 3.98 (+12db). Default = 1.0 (0db). */
        B_FILTER,       /* Filter type. Biquad resonant filter by default. */
        B_FREQUENCY,    /* Center frequency. 20.0Hz to 22000.0Hz. Default = 1500.0Hz. */
        B_Q,            /* Q factor. 1.0 to 10.0. Bandwidth in octaves = (8.0f / Q). Default = 1.0. */
        B_GAIN,         /* Gain for input signal. 0.0 to 3.98 (+12db). Default = 1.0 (0db). */
        C_FILTER,       /* Filter type. Biquad resonant filter by default. */
        C_FREQUENCY,    /* Center frequency. 20.0Hz to 22000.0Hz. Default = 1500.0Hz. */
        C_Q,            /* Q factor. 1.0 to 10.0. Bandwidth in octaves = (8.0f / Q). Default = 1.0. */
        C_GAIN,         /* Gain for input signal. 0.0 to 3.98 (+12db). Default = 1.0 (0db). */
        D_FILTER,       /* Filter type. Biquad resonant filter by default. */
        D_FREQUENCY,    /* Center frequency. 20.0Hz to 22000.0Hz. Default = 1500.0Hz. */
        D_Q,            /* Q factor. 1.0 to 10.0. Bandwidth in octaves = (8.0f / Q). Default = 1.0. */
        D_GAIN,         /* Gain for input signal. 0.0 to 3.98 (+12db). Default = 1.0 (0db). */
        E_FILTER,       /* Filter type. Biquad resonant filter by default. */
        E_FREQUENCY,    /* Center frequency. 20.0Hz to 22000.0Hz. Default = 1500.0Hz. */
        E_Q,            /* Q factor. 1.0 to 10.0. Bandwidth in octaves = (8.0f / Q). Default = 1.0. */
        E_GAIN,         /* Gain for input signal. 0.0 to 3.98 (+12db). Default = 1.0 (0db). */
    }

    public enum DSP_MULTIBAND_EQ_FILTER_TYPE
    {
        /// <summary>
        /// These are the values the *_FILTER parameters above accept; DISABLED is 0.
        /// </summary>
        DISABLED,       /* Filter is disabled and has no effect on the signal (considerably faster on low-end machines as the DSP effect simply copies its inputs to its outputs). */
        LOWPASS_12DB,   /* Low-pass filter. */
        LOWPASS_24DB,   /* Low-pass filter. */
        LOWPASS_48DB,   /* Low-pass filter. */
        HIGHPASS_12DB,  /* High-pass filter. */
        HIGHPASS_24DB,  /* High-pass filter. */
        HIGHPASS_48DB,  /* High-pass filter. */
        LOWSHELF,       /* Low-shelf filter. */
        HIGHSHELF,      /* High-shelf filter. */
        PEAKING,
        BANDPASS,       /* Band-pass filter. */
        NOTCH,          /* Notch filter. */
        ALLPASS,        /* All-pass filter. */
    }

    public enum DSP_OBJECTPAN
    {
        /// <summary>
        /// The leading underscore lets a name begin with "3D", which a C# identifier cannot start
        /// with.
        /// </summary>
        _3D_POSITION,     /* Set the position of the object relative to the listener. */
        _3D_ROLLOFF,      /* Set the attenuation factor. */
        _3D_MIN_DISTANCE, /* Set the minimum distance used in attenuation calculations for linear rolloff. */
        _3D_MAX_DISTANCE, /* Set the maximum distance used in attenuation calculations for linear rolloff. */
        _3D_EXTENT_MODE,  /* Set the extent mode of the 3D object. */
        _3D_SOUND_SIZE,
        _3D_MIN_EXTENT,   /* Set the minimum 3D object spread. 0 = point source, 360 = fully spreads in all directions. */
        OVERALL_GAIN,     /* Set a gain level for the input signal, not visible to the user. */
        OUTPUTGAIN,
    }
    public enum DSP_PAN_2D_STEREO_MODE_TYPE
    {
        /// <summary>
        /// DISTRIBUTED is 0, the default, and DISCRETE is 1.
        /// </summary>
        DISTRIBUTED,    /* Distributes mono / stereo signals between left and right speakers - default. */
        DISCRETE,
    }

    public enum DSP_PAN_3D_EXTENT_MODE_TYPE
    {
        /// <summary>
        /// AUTO, USER and OFF have the values 0 to 2.
        /// </summary>
        AUTO,           /* Allow the engine to calculate the "automatic" spread of the signal over the surface of the sphere, 0 = point source, 360 = fully spreads in all directions. */
        USER,           /* Allow the user to manually set the spread of the signal , 0 = point source, 360 = fully spreads in all directions.  */
        OFF,
    }

    public enum DSP_PAN_3D_ROLLOFF_TYPE
    {
        /// <summary>
        /// Members count from 0, so CUSTOM is 4.
        /// </summary>
        LINEARSQUARED,  /* Linear-square distance-based attenuation rolloff.*/
        LINEAR,         /* Linear distance-based attenuation rolloff.*/
        INVERSE,        /* Inverse distance-based attenuation rolloff.*/
        INVERSETAPERED,
        CUSTOM,
    }

    /// <summary>
    /// Computes the gain for a rolloff curve and its distance limits and hands the value back
    /// through the out parameter.
    /// </summary>
    public delegate RESULT DSP_PAN_GETROLLOFFGAIN_FUNC(ref DSP_STATE dsp_state, DSP_PAN_3D_ROLLOFF_TYPE rolloff, float distance, float mindistance, float maxdistance, out float gain);

    public enum DSP_PAN_MODE_TYPE
    {
        /// <summary>
        /// Explicit values fix these members to the native numbers whatever their order.
        /// </summary>
        MONO    = 0,
        STEREO  = 1,
        SURROUND = 2,
    }

    /// <summary>
    /// The matrix helpers take their destination matrix as a raw IntPtr, so the marshaller neither
    /// allocates it nor copies it.
    /// </summary>
    public delegate RESULT DSP_PAN_SUMMONOMATRIX_FUNC(ref DSP_STATE dsp_state, int sourceSpeakerMode, float lowFrequencyGain, float overallGain, IntPtr matrix);
    public delegate RESULT DSP_PAN_SUMMONOTOSURROUNDMATRIX_FUNC(ref DSP_STATE dsp_state, int targetSpeakerMode, float direction, float extent, float lowFrequencyGain, float overallGain, int matrixHop, IntPtr matrix);
    public delegate RESULT DSP_PAN_SUMSTEREOMATRIX_FUNC(ref DSP_STATE dsp_state, int sourceSpeakerMode, float pan, float lowFrequencyGain, float overallGain, int matrixHop, IntPtr matrix);

    public enum DSP_PAN_SURROUND_FLAGS
    {
        /// <summary>
        /// The values are 0 and powers of two, so flags can be combined with a bitwise OR.
        /// </summary>
        DEFAULT             = 0x0,      /* Default flag. */
        ROTATION_NOT_BIASED = 0x1,      /* When set, center speaker is not biased over to left/right and panning is linear. */
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DSP_PARAMETER_3DATTRIBUTES     /* [hide] */
    {
        /// <summary>
        /// The relative and absolute attribute sets lie back to back in declared order.
        /// </summary>
        public ATTRIBUTES_3D   relative;
        public ATTRIBUTES_3D   absolute;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DSP_PARAMETER_DESC_BOOL      /* [hide] */
    {
        /// <summary>
        /// By default a bool field marshals as a 4-byte Win32 BOOL, and that width is part of the
        /// struct's native size.
        /// </summary>
        public bool      defaultval;
        /// <summary>
        /// This raw native pointer is left unmarshalled, so any names behind it must be read
        /// manually.
        /// </summary>
        public IntPtr valuenames;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DSP_PARAMETER_DESC_DATA      /* [hide] */
    {
        public int       datatype;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DSP_PARAMETER_DESC_FLOAT      /* [hide] */
    {
        /// <summary>
        /// The three floats come first, and the mapping struct follows them embedded by value, not
        /// by reference.
        /// </summary>
        public float                           min;
        public float                           max;
        public float                           defaultval;

        public DSP_PARAMETER_FLOAT_MAPPING      mapping;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DSP_PARAMETER_DESC_INT      /* [hide] */
    {
        public int         min;
        public int         max;
        public int         defaultval;
        /// <summary>
        /// This bool also marshals as a 4-byte BOOL, placing valuenames after four 4-byte fields.
        /// </summary>
        public bool        goestoinf;

        public IntPtr   valuenames;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DSP_PARAMETER_FLOAT_MAPPING      /* [hide] */
    {
        /// <summary>
        /// The piecewise-linear data is stored inline whatever the mapping type.
        /// </summary>
        public DSP_PARAMETER_FLOAT_MAPPING_TYPE     type;
        public DSP_PARAMETER_FLOAT_MAPPING_PIECEWISE_LINEAR  piecewiselinearmapping;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DSP_PARAMETER_FLOAT_MAPPING_PIECEWISE_LINEAR      /* [hide] */
    {
        /// <summary>
        /// The managed side gets only this count and two raw native pointers, with no array lengths
        /// of its own.
        /// </summary>
        public int    numpoints;
        public IntPtr pointparamvalues;
        public IntPtr pointpositions;         /* These are normalized 0 to 1 representing where they are on the set x axis. */
    }
}
