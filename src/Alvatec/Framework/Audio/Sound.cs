/*
 * Wraps one FMOD channel that plays the FMOD sound held by a SoundEffect. Volume, pitch and loop
 * settings are stored on this object so they can be reapplied whenever the channel is recreated.
 * Play creates a paused channel through the shared fModSoundSystem.System, applies the stored
 * settings and then unpauses it. Apply3D copies the Emitter's position and velocity onto the
 * channel.
 */
using Microsoft.Xna.Framework.Audio;
using FMOD;

namespace Alvatec.Framework.Audio
{
	public class Sound
	{	
		/// <summary>
		/// Stays null until the first Play. Setters that touch the channel only store their value
		/// while it is null.
		/// </summary>
		private Channel channel;
		
		public SoundEffect soundEffect { get; set; }
		public AudioEmitter Emitter { get; private set; }

		public float Pan
		{
			get { return pan; }
			set { pan = value; }
		}

		public float Pitch
		{
			get
			{
				return pitch;
			}
			set
			{
				pitch = value;
				// Maps pitch onto a frequency multiplier: -1 gives 0.25, 0 gives 1.0 and 1 gives
				// 1.75, applied to the frequency read when the channel was created.
				float pitchMod = 0.75f * (pitch + 1f) + 0.25f;
				if (channel != null)
				{
					channel.setFrequency(frequency * pitchMod);
				}
			}
		}

		public float Volume
		{
			get { return volume; }
			set
			{
				volume = value;
				if (channel != null)
				{
					channel.setVolume(volume);
				}
			}
		}

		public bool IsLooped
		{
			get
			{
				return isLooped;
			}
			set
			{
				isLooped = value;
				if (isLooped)
				{								
					// Loop mode is set on the shared FMOD sound, not on the channel, so it needs
					// no channel to exist.
					soundEffect.Sound.setMode(MODE.LOOP_NORMAL);
				}
				else
				{
					soundEffect.Sound.setMode(MODE.LOOP_OFF);
				}
			}
		}
		
		public bool Is3d
		{
			get { return is3d; }
			set { is3d = value; }
		}

		VECTOR position = new VECTOR();
		VECTOR velocity = new VECTOR();
		private float volume = 1.0f;
		private float pan;
		private float pitch;
		private bool isLooped;
		private bool is3d;
		private float frequency;
	
		
		public Sound(SoundEffect soundEffect)
		{
			Emitter = new AudioEmitter();
			this.soundEffect = soundEffect;
		}

		public void Play()
		{
			CreateChannel();
			var result = channel.setPaused(false);
			
			// If unpausing fails, the channel is dropped and a fresh one is created and unpaused
			// once more.
			if (result != FMOD.RESULT.OK)
			{		
				channel = null;
				CreateChannel();
				
				channel.setPaused(false);
			}
		}	

		void CreateChannel()
		{
			if (channel == null)
			{
				// The channel starts paused, so pitch, volume and 3D range are set before anything
				// is heard.
				fModSoundSystem.System.playSound(CHANNELINDEX.FREE, soundEffect.Sound, true, ref channel);		
				channel.getFrequency(ref frequency);				
				if (Is3d)
				{
					channel.set3DMinMaxDistance(50, 10000);
				}
				// Self-assignment runs the setters again so the stored pitch and volume reach the
				// new channel.
				Pitch = Pitch;
				Volume = Volume;
			}
		}
		
		public void Pause()
		{
			if (channel != null)
			{
				channel.setPaused(true);
			}
		}

		public void Stop()
		{
			// Pauses by default, so a later Play resumes the same channel.
			Stop(true);
		}

		public void Stop(bool pauseOnly)
		{
			if (channel != null)
			{
				if (pauseOnly)
				{					
					channel.setPaused(true);	
				}
				else
				{
					// The channel reference is kept after stopping, so Play will not create a new
					// one here.
					channel.stop();
				}
			}
		}

		public bool IsPlaying()
		{
			bool playing = false;
			if (channel != null)
			{
				channel.isPlaying(ref playing);				
			}
			
			return playing;
		}

		internal void Apply3D()
		{			
			position.x = Emitter.Position.X;
			position.y = Emitter.Position.Y;
			position.z = Emitter.Position.Z;
			velocity.x = Emitter.Velocity.X;
			velocity.y = Emitter.Velocity.Y;
			velocity.z = Emitter.Velocity.Z;
			
			channel.set3DAttributes(ref position, ref velocity);
		}

		internal void Reload()
		{
			// Clearing the channel makes the next Play build a new one. The setters then reapply
			// looping to the sound and store the volume.
			channel = null;
			IsLooped = isLooped;
			Volume = volume;
		}
	}
}
