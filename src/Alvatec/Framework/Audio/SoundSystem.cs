/*
 * Wraps FMOD as a game component that plays sounds on iOS, with most state held in static fields
 * shared by every instance. Initialize must run first: it creates the FMOD system and master
 * channel group, places the listener and subscribes to audio session interruptions. Callers refer
 * to emitters and sounds by integer handles that index static dictionaries, and most emitter
 * methods quietly do nothing for handle 0 or an unknown handle. Update advances FMOD each frame
 * and releases emitters and sounds queued for cleanup. Every FMOD call passed to CheckFmodResult
 * turns a failure into a logged error and an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using AVFoundation;
using CoreFoundation;
using Alvatec.Framework.AssetManagement;
using Alvatec.Framework.GameBase;
using Alvatec.Framework.Logging;
using Alvatec.Framework.Analytics;
using Foundation;

namespace Alvatec.Framework.Audio
{
	public partial class SoundSystem : GameComponent
	{
		/// <summary>
		/// Write-only master volume, checked against the inclusive range 0 to 1 before anything
		/// else; before Initialize has set the master group, a valid value is ignored.
		/// </summary>
		public float Volume
		{
			set 
			{
				if(value < 0 || value > 1)
				{
					throw new ArgumentOutOfRangeException("value", "Must be between 0.0 and 1.0");
				}
				if(s_MasterGroup != null)
				{
					CheckFmodResult(s_MasterGroup.setVolume(value));
				}

			}
		}

		/// <summary>
		/// Returns quietly on OK; any other result is logged and thrown as
		/// InvalidOperationException, with detail appended to the message when it is not empty.
		/// </summary>
		private static void CheckFmodResult(FMOD.RESULT result, string detail = "")
		{
			if(result != FMOD.RESULT.OK)
			{
				string error;
				if(detail.Length > 0)
				{
					error = string.Format("FMOD A FMOD error occurred: {0}. {1} ", FMOD.Error.String(result), detail);
				}
				else
				{
					error = string.Format("FMOD A FMOD error occurred: {0}.", FMOD.Error.String(result));
				}
				Logger.LogError(error);
				throw new InvalidOperationException(error);
			}
		}

		/// <summary>
		/// Only logs the error and never throws, so callers carry on after a reported NSError.
		/// </summary>
		private static void CheckNSError(NSError error)
		{
			if(error != null && error.Description.Length > 0)
			{
				Logger.LogError(error.Description);
			}
		}

		/// <summary>
		/// Starts the handle counter at 1, which lets the public emitter methods treat handle 0 as
		/// "no emitter" and return early.
		/// </summary>
		static SoundSystem()
		{
			s_System = null;
			s_CoreSystem = null;
			s_MasterGroup = null;
			s_ResourceHandleCounter = 1;
			s_AudioSoundBanks = new List<FMOD.Bank>();
			s_EmitterHandleMap = new Dictionary<int, EmitterData>();
			s_SoundHandleMap = new Dictionary<int, FMOD.Sound>();
			s_SoundChannels = new List<FMOD.Channel>();
			s_EmittersToCleanUp = new List<EmitterData>();
			s_SoundsToCleanUp = new List<FMOD.Sound>();
		}

		public SoundSystem() : base(GameBase.Game.Instance)
		{
		}

		/// <summary>
		/// Copies the components of an XNA vector into an existing FMOD vector, so callers reuse
		/// their own temporaries.
		/// </summary>
		private static void ToFmodVector(ref Vector3 v, ref FMOD.VECTOR fmodVector)
		{
			fmodVector.x = v.X;
			fmodVector.y = v.Y;
			fmodVector.z = v.Z;
		}

		/// <summary>
		/// The format, output and software channel settings are applied before init, since FMOD
		/// takes those settings only before the system is initialized.
		/// </summary>
		public override void Initialize()
		{
			CheckFmodResult(FMOD.Factory.System_Create(out s_System));
			CheckFmodResult(s_System.getCoreSystem(out s_CoreSystem));
			int sampleRate = (int)AVAudioSession.SharedInstance().SampleRate;
			CheckFmodResult(s_CoreSystem.setSoftwareFormat(sampleRate, FMOD.SPEAKERMODE.MONO, 0));

			// iOS requires a specific audio sample rate
			CheckFmodResult(s_CoreSystem.setSoftwareFormat(sampleRate, FMOD.SPEAKERMODE.STEREO, 0));
			CheckFmodResult(s_CoreSystem.setOutput(FMOD.OUTPUTTYPE.COREAUDIO));
			// Set the required speaker mode for best possible default settings
			CheckFmodResult(s_CoreSystem.setSoftwareChannels(15));
			CheckFmodResult(s_CoreSystem.init(32, FMOD.INITFLAGS.NORMAL, IntPtr.Zero));

			// Default listener position
			CheckFmodResult(s_System.set3DNumListeners(1));
			// The single listener starts at (0, 0, 10) until SetListenerAttributes moves it.
			FMOD.VECTOR tempV = new FMOD.VECTOR();

			// Set the listener's position
			tempV.x = 0.0f;
			tempV.y = 0.0f;
			tempV.z = 10.0f;
 			CheckFmodResult(s_System.setListenerAttributes(0, ref tempV));

			CheckFmodResult(s_System.getMasterChannelGroup(out s_MasterGroup));
			// Master volume starts at 0.5 whatever was given to the Volume setter earlier.
			CheckFmodResult(s_MasterGroup.setVolume(0.5f));
			CheckFmodResult(s_System.update());

			// Register for interruptions to the audio session
			AVAudioSession session = AVAudioSession.SharedInstance();
			session.InterruptionEvent += OnAudioSessionInterruption;
		}

		/// <summary>
		/// Converts the four vectors and applies them to listener 0, the only listener set up in
		/// Initialize.
		/// </summary>
		public void SetListenerAttributes(Vector3 position, Vector3 forward, Vector3 up, Vector3 velocity)
		{
			FMOD.VECTOR tempV = new FMOD.VECTOR();
			FMOD.VECTOR tempForward = new FMOD.VECTOR();
			FMOD.VECTOR tempUp = new FMOD.VECTOR();
			FMOD.VECTOR tempVelocity = new FMOD.VECTOR();

			ToFmodVector(ref position, ref tempV);
			ToFmodVector(ref forward, ref tempForward);
			ToFmodVector(ref up, ref tempUp);
			ToFmodVector(ref velocity, ref tempVelocity);
			CheckFmodResult(s_System.setListenerAttributes(0, tempV, tempVelocity, tempForward, tempUp));
		}

		public override void Update(GameTime gameTime)
		{
			// Sync the FMOD object list.
			CheckFmodResult(s_System.update());

			// Cleanup any active emitters that have stopped
			for(int i = s_EmittersToCleanUp.Count - 1; i >= 0; i--)
			{
				EmitterData emitter = s_EmittersToCleanUp[i];
				bool playing;
				CheckFmodResult(emitter.Channel.isPlaying(out playing));
				// Emitters still playing stay queued and are checked again on the next frame.
				if(!playing)
				{
					ReleaseResourceHandle(ResourceType.Emitter, emitter.ID);
					CheckFmodResult(emitter.Channel.stop());
					s_EmittersToCleanUp.RemoveAt(i);
				}
			}

			// Cleanup any non-streamed sounds
			for(int i = s_SoundsToCleanUp.Count - 1; i >= 0; i--)
			{
				CheckFmodResult(s_SoundsToCleanUp[i].release());
				s_SoundsToCleanUp.RemoveAt(i);
			}
		}

		/// <summary>
		/// Loads a bank and its companion ".strings" bank from asset memory, so passing "Music"
		/// reads the assets "Music" and "Music.strings" and adds both banks to the list.
		/// </summary>
		public void LoadBank(string filename)
		{
			
			if(filename == null || filename.Length == 0)
			{
				throw new InvalidOperationException("Cannot load a sound bank with empty filename");
			}

			// No need to load banks twice.
			foreach(var loadedBank in s_AudioSoundBanks)
			{
				loadedBank.getPath(out string path);
				if(path.Contains(filename))
				{
					return;
				}
			}

			// Load the specified bank
			var audioBank = AssetManager.Instance.BankAsset(filename);	
			var audioStrings = AssetManager.Instance.BankAsset(string.Format("{0}.strings", filename));

			const int FMOD_LOAD = 0;

			FMOD.RESULT result;
			result = s_System.loadBankMemory(
				audioBank.ByteArray,
				(int) FMOD_LOAD,
				FMOD.MODE.NONE,
			    out FMOD.Bank bank
			);
			// Either load failing throws, so the first bank is not added to the list when the
			// strings bank fails.
			CheckFmodResult(result, $"- failed to load {filename}.bank");

			result = s_System.loadBankMemory(
			    audioStrings.ByteArray,
			    (int) FMOD_LOAD,
			    FMOD.MODE.NONE,
			    out FMOD.Bank stringsBank
			);
			CheckFmodResult(result, $"- failed to load {filename}.strings.bank");

			s_AudioSoundBanks.Add(bank);
			s_AudioSoundBanks.Add(stringsBank);
		}

		/// <summary>
		/// Removes only the first bank in list order whose path contains the filename, so a call
		/// for "Music" can remove the main bank and leave "Music.strings" loaded.
		/// </summary>
		public void UnloadBank(string filename)
		{
			var bank = s_AudioSoundBanks.FirstOrDefault(
				b => { b.getPath(out string path); return path.Contains(filename); }
			);
			if(bank != null)
			{
				bank.unload();
				s_AudioSoundBanks.Remove(bank);
			}
		}

		/// <summary>
		/// Only drops the handle from its dictionary; the FMOD channel or sound itself is not
		/// touched here. An unknown handle throws.
		/// </summary>
		private void ReleaseResourceHandle(ResourceType resourceType, int resourceHandle)
		{
			switch (resourceType)
			{
				case ResourceType.Emitter:
				case ResourceType.PersistedEmitter:
					EmitterData emitter;
					s_EmitterHandleMap.TryGetValue(resourceHandle, out emitter);
					if(emitter == null)
					{
						throw new InvalidOperationException($"Emitter handle [{resourceHandle}] not found");
					}
					s_EmitterHandleMap.Remove(resourceHandle);
					break;
				case ResourceType.Sound:
				{
					s_SoundHandleMap.TryGetValue(resourceHandle, out FMOD.Sound sound);
					if(sound == null)
					{
						throw new InvalidOperationException($"Sound handle [{resourceHandle}] not found");
					}
					s_SoundHandleMap.Remove(resourceHandle);
				}
				break;
			}
		}

		/// <summary>
		/// A playing emitter is not destroyed at once: a callback waits for the channel's END event
		/// and calls DestroyEmitter again, which then finds it stopped and takes the else branch.
		/// </summary>
		public void DestroyEmitter(int emitterHandle)
		{
			if(emitterHandle == 0)
				return;
			if(!s_EmitterHandleMap.TryGetValue(emitterHandle, out EmitterData emitter))
				return;

			bool playing;
			CheckFmodResult(emitter.Channel.isPlaying(out playing));
			if(playing)
			{
				emitter.Channel.setCallback(
					(FMOD.CHANNELCONTROL_CALLBACK_TYPE type, IntPtr channel, uint commandData1, uint commandData2) =>
					{
						if(type == FMOD.CHANNELCONTROL_CALLBACK_TYPE.END)
						{
							DestroyEmitter(emitterHandle);
							return FMOD.RESULT.OK;
						}
						// Callback types other than END return an error result instead of OK.
						return FMOD.RESULT.ERR_EVENT_FAILED;
					}
				);
			}
			else
			{
				if(emitter.Channel.hasHandle())
				{
					emitter.Channel.stop();
				}
				// Persisted emitters are released under their own type, though
				// ReleaseResourceHandle handles both types the same way.
				ReleaseResourceHandle(emitter.Persisted ?
											ResourceType.PersistedEmitter : ResourceType.Emitter,
									  emitterHandle);
			}
		}

		public void Play(int emitterHandle)
		{
			if(emitterHandle == 0)
				return;
			if(!s_EmitterHandleMap.TryGetValue(emitterHandle, out EmitterData emitter))
				return;

			// Playing means unpausing the channel, so the channel must already exist in the
			// emitter data.
			CheckFmodResult(emitter.Channel.setPaused(false));
		}

		/// <summary>
		/// Non-persisted emitters are only paused; persisted emitters are paused and stopped after
		/// a short delay when immediate, or get a callback that stops them at END otherwise.
		/// </summary>
		public void Stop(int emitterHandle, bool immediate = false)
		{
			if (emitterHandle == 0)
				return;
			if (!s_EmitterHandleMap.TryGetValue(emitterHandle, out EmitterData emitter))
				return;

			if (!emitter.Persisted || immediate)
				CheckFmodResult(emitter.Channel.setPaused(true));
			if (emitter.Persisted)
			{
				if (immediate)
				{
					// Immediate stop causes a pop when fading out the SFX,
					// so we delay the stop by 10ms which gives the FMOD audio processing thread
					// 1 more cycle to process the audio before shutting it down.
					DispatchQueue.MainQueue.DispatchAfter(new DispatchTime(DispatchTime.Now, 10 * 1000000), () =>
					{
						CheckFmodResult(emitter.Channel.stop());
					});
				}
				else
				{
					// This callback allows us to release the instance handle when the emitter has finished
					// a fade out.
					emitter.Channel.setCallback(
						(FMOD.CHANNELCONTROL_CALLBACK_TYPE type, IntPtr channel, uint commandData1, uint commandData2) =>
						{
							if (type == FMOD.CHANNELCONTROL_CALLBACK_TYPE.END)
							{
								CheckFmodResult(emitter.Channel.stop());
								return FMOD.RESULT.OK;
							}
							return FMOD.RESULT.ERR_EVENT_FAILED;
						}
					);
					// Setting the low-pass gain to 0 silences the channel while the callback waits
					// for END.
					emitter.Channel.setLowPassGain(0.0f);
				}
			}
		}

		public void Pause(int emitterHandle)
		{
			if (emitterHandle == 0)
				return;
			if (!s_EmitterHandleMap.TryGetValue(emitterHandle, out EmitterData emitter))
				return;

			CheckFmodResult(emitter.Channel.setPaused(true));
		}

		public void Set3DAttributes(int emitterHandle,
									Vector3 position,
									Vector3 up,
									Vector3 forward,
									Vector3 velocity)
		{
			if (emitterHandle == 0)
				return;
			if (!s_EmitterHandleMap.TryGetValue(emitterHandle, out EmitterData emitter))
				return;

			// Every call resets the range to 0 to 600 units and adds linear rolloff to the current
			// mode, so volume falls to zero at 600 units from the listener.
			const int maxDistance = 600;
			emitter.Channel.setMinMaxDistance(0.0f, maxDistance);
			FMOD.MODE currentMode;
			// When getMode fails, the mode stays as it is and no error is raised.
			if (emitter.Channel.getMode(out currentMode) == FMOD.RESULT.OK)
			{
				CheckFmodResult(emitter.Channel.setMode(currentMode | FMOD.MODE.LINEARROLLOFF));
			}

			FMOD.VECTOR tempPosition = new FMOD.VECTOR();
			FMOD.VECTOR tempVelocity = new FMOD.VECTOR();
			FMOD.VECTOR tempForward = new FMOD.VECTOR();
			FMOD.VECTOR tempUp = new FMOD.VECTOR();
			ToFmodVector(ref position, ref tempPosition);
			ToFmodVector(ref velocity, ref tempVelocity);
			ToFmodVector(ref forward, ref tempForward);
			ToFmodVector(ref up, ref tempUp);
			// Converted vectors are passed as position, velocity, forward, up, which differs from
			// the parameter order of this method.
			CheckFmodResult(emitter.Channel.set3DAttributes(ref tempPosition, ref tempVelocity, ref tempForward, ref tempUp));
		}

		public void SetParameter(int emitterHandle, string parameterName, float value)
		{
			if(emitterHandle == 0)
				return;
			if(!s_EmitterHandleMap.TryGetValue(emitterHandle, out EmitterData emitter))
				return;
			// The parameter is set on the emitter's instance, not its channel.
			CheckFmodResult(emitter.Instance.setParameterValue(parameterName, value));
		}

		public void SetVolume(int emitterHandle, float volume)
		{
			if (emitterHandle == 0)
				return;
			if (!s_EmitterHandleMap.TryGetValue(emitterHandle, out EmitterData emitter))
				return;

			// Squaring maps the given level to a curve: 0.5 becomes 0.25 and 1 stays 1.
			volume = volume * volume;
			emitter.Channel.setVolume(volume);
		}

		/// <summary>
		/// Queued sounds are released and banks unloaded before the system itself is released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				s_SoundsToCleanUp.ForEach(s => s.release());
				foreach(var bank in s_AudioSoundBanks)
				{
					bank.unload();
				}
				s_AudioSoundBanks.Clear();
				s_EmitterHandleMap.Clear();
				s_SoundHandleMap.Clear();
				s_SoundChannels.Clear();
				s_System.release();
			}
		}

		/// <summary>
		/// Failures here are logged rather than thrown, since this runs as an event handler outside
		/// the game loop; nothing happens before Initialize has set the core system.
		/// </summary>
		private void OnAudioSessionInterruption(object sender, AVAudioSessionInterruptionEventArgs args)
		{
			if(s_CoreSystem == null)
			{
				return;
			}
			// Began suspends the mixer and Ended resumes it; any other interruption type is
			// ignored.
			if(args.InterruptionType == AVAudioSessionInterruptionType.Began)
			{
				// Inform FMOD that we lost audio focus
				var fmodRes = s_CoreSystem.mixerSuspend();
				if(fmodRes != FMOD.RESULT.OK)
				{
					Alvatec.Framework.Logging.Diagnostics.LogError($"FMOD failed to suspend mixing: {FMOD.Error.String(fmodRes)}");
					return;
				}

			}
			else if(args.InterruptionType == AVAudioSessionInterruptionType.Ended)
			{
				// Inform FMOD that we regained audio focus
				var fmodRes = s_CoreSystem.mixerResume();
				if(fmodRes != FMOD.RESULT.OK)
				{
					Alvatec.Framework.Logging.Diagnostics.LogError($"FMOD failed to resume mixing: {FMOD.Error.String(fmodRes)}");
					return;
				}
			}
		}
	}
}
