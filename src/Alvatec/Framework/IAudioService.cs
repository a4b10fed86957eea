/*
 * Declares an audio service contract: four float settings (volume, speed of sound, distance and
 * Doppler scale), loading a Sound with a 3D flag, and playing, pausing, stopping and querying
 * sounds.
 */
using Alvatec.Framework.Audio;

namespace Alvatec.Framework
{
    public interface IAudioService
    {
        #region Properties

        float MasterVolume { get; set; }
        
        float SpeedOfSound { get; set; }
        
        float DistanceScale { get; set; }
        
        float DopplerScale { get; set; }

        #endregion

        #region Methods

        Sound LoadSound(string filename, bool is3D);

        void Play(Sound sound);
        void Pause(Sound sound);

        /// <summary>
        /// Unlike the overload above, this Pause takes no Sound argument.
        /// </summary>
        void Pause();

        void Stop(Sound sound, bool immediate);
        void Stop(Sound sound);

        bool IsPlaying(Sound sound);

        #endregion
    }
}
