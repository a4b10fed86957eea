// Stand-in for the FMOD audio engine's System, Factory, Sound, Channel and ChannelGroup: no device, every call answers OK and keeps the state it is given.
namespace FMOD
{
    public static class Factory
    {
        public static RESULT System_Create(ref System system)
        {
            system = new System();
            return RESULT.OK;
        }
    }

    public class System
    {
        private readonly ChannelGroup masterChannelGroup = new ChannelGroup();

        public RESULT getVersion(ref uint version)
        {
            // Reports a fixed version here; FMOD reports the version of the loaded library.
            version = 0x00044400;
            return RESULT.OK;
        }

        public RESULT init(int maxChannels, INITFLAGS flags, global::System.IntPtr extraDriverData) => RESULT.OK;

        public RESULT set3DSettings(float dopplerScale, float distanceFactor, float rolloffScale) => RESULT.OK;

        public RESULT createSound(byte[] data, MODE mode, ref CREATESOUNDEXINFO exinfo, ref Sound sound)
        {
            // The data and exinfo are ignored, so bad data still answers OK; FMOD decodes the
            // bytes and fails on bad data.
            sound = new Sound { Mode = mode };
            return RESULT.OK;
        }

        public RESULT playSound(CHANNELINDEX channelIndex, Sound sound, bool paused, ref Channel channel)
        {
            channel = new Channel(sound, paused);
            return RESULT.OK;
        }

        public RESULT getMasterChannelGroup(ref ChannelGroup channelGroup)
        {
            channelGroup = masterChannelGroup;
            return RESULT.OK;
        }
    }

    public class Sound
    {
        public MODE Mode;

        public RESULT setMode(MODE mode)
        {
            Mode = mode;
            return RESULT.OK;
        }

        public RESULT release() => RESULT.OK;
    }

    public class ChannelGroup
    {
        private float volume = 1f;

        public RESULT getVolume(ref float value)
        {
            value = volume;
            return RESULT.OK;
        }

        public RESULT setVolume(float value)
        {
            volume = value;
            return RESULT.OK;
        }
    }

    /// <summary>
    /// With no device nothing ends by itself: a channel plays until it is stopped, and calls on a
    /// stopped channel answer ERR_INVALID_HANDLE as a freed channel would.
    /// </summary>
    public class Channel
    {
        private readonly Sound sound;
        private bool paused;
        private bool stopped;
        private float volume = 1f;
        private float frequency = 44100f;
        private float minDistance = 1f;
        private float maxDistance = 10000f;
        private VECTOR position;
        private VECTOR velocity;

        public Channel(Sound sound, bool paused)
        {
            this.sound = sound;
            this.paused = paused;
        }

        public RESULT setPaused(bool value) => Keep(() => paused = value);

        public RESULT setVolume(float value) => Keep(() => volume = value);

        public RESULT setFrequency(float value) => Keep(() => frequency = value);

        public RESULT getFrequency(ref float value)
        {
            value = frequency;
            return stopped ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT set3DMinMaxDistance(float min, float max) => Keep(() => { minDistance = min; maxDistance = max; });

        public RESULT set3DAttributes(ref VECTOR pos, ref VECTOR vel)
        {
            VECTOR p = pos, v = vel;
            return Keep(() => { position = p; velocity = v; });
        }

        public RESULT isPlaying(ref bool playing)
        {
            // After stop this still answers OK with false, whereas FMOD answers ERR_INVALID_HANDLE
            // for a stopped channel.
            playing = !stopped;
            return RESULT.OK;
        }

        public RESULT stop()
        {
            stopped = true;
            return RESULT.OK;
        }

        private RESULT Keep(global::System.Action set)
        {
            if (stopped)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            set();
            return RESULT.OK;
        }
    }
}
