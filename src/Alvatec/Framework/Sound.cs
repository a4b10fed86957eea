/*
 * Wraps a SoundEffectInstance so that Pan, Pitch, Volume and IsLooped read and write straight
 * through to it, and gives each wrapper its own AudioEmitter and AudioListener. Only code in the
 * same assembly can create one. Is3d is a plain flag stored here and is never passed to the
 * instance.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Alvatec.Framework
{
    public sealed class Sound
    {
        internal SoundEffectInstance SoundEffectInstance { get; private set; }
        public AudioEmitter Emitter { get; private set; }
        public AudioListener Listener { get; private set; }

        public float Pan
        {
            get { return SoundEffectInstance.Pan; }
            set { SoundEffectInstance.Pan = value; }
        }

        public float Pitch
        {
            get { return SoundEffectInstance.Pitch; }
            set { SoundEffectInstance.Pitch = value; }
        }

        public float Volume
        {
            get { return SoundEffectInstance.Volume; }
            set { SoundEffectInstance.Volume = value; }
        }

        public bool IsLooped
        {
            get { return SoundEffectInstance.IsLooped; }
            set { SoundEffectInstance.IsLooped = value; }
        }

        public bool Is3d { get; set; }

        /// <summary>
        /// Volume is set through the wrapped instance, so the instance must be assigned first and
        /// must not be null.
        /// </summary>
        internal Sound(SoundEffectInstance soundEffectInstance) 
        {
            SoundEffectInstance = soundEffectInstance;
            Volume = 1.0f;
            Emitter = new AudioEmitter();
            Listener = new AudioListener();
        }
    }   
}
