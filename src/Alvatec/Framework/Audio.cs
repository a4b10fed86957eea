using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using FMOD;
using FMOD.Studio;

namespace Alvatec.Framework
{
    /// <summary>
    /// Audio class for Android platforms using FMOD.
    /// Provides FMOD system and FMOD studio abstraction to monogame.
    /// </summary>
    public static class Audio
    {
        // Static class
        private static FMOD.System fmodSystem;
        private static FMOD.ChannelGroup fmodMasterChannelGroup;
        private static FMOD.Studio.System fmodStudioSystem;
        private static ATTRIBUTES_3D fmodStudio3dAttributes;
        private static Dictionary<string, FMOD.Studio.Bank> fmodStudioBanks = new Dictionary<string, FMOD.Studio.Bank>();
        private static EventInstance[] fmodStudioEventInstances;
        /// <summary>
        /// One counter per ResourceType; handles start at 0 because the counter is post-incremented,
        /// so every slot of the instance array can be handed out.
        /// </summary>
        private static int[] nextResourceHandle = new int[Enum.GetNames(typeof(ResourceType)).Length];
        private static int[] freeResourceCount = new int[Enum.GetNames(typeof(ResourceType)).Length];
        /// <summary>
        /// Free-list stack of released handles per resource type, at most 1024 deep; releasing more
        /// than 1024 handles without reacquiring overflows this row.
        /// </summary>
        private static int[,] freeResourceHandles = new int[Enum.GetNames(typeof(ResourceType)).Length, 1024];

        /// <summary>
        /// Gets/Sets master volume of the application.
        /// </summary>
        public static float Volume { get; set; }

        private enum ResourceType
        {
            SoundEvent
        }

        static Audio()
        {
            // Runs once before any member is touched, so the native FMOD library is loaded before
            // the first FMOD call in Initialize.
            Java.Lang.JavaSystem.LoadLibrary("fmod");
        }

        private static void CheckFmodResult(RESULT result, string detail = "")
        {
        }

        private static void ToFmodVector(ref Microsoft.Xna.Framework.Vector3 v, ref VECTOR fmodVector)
        {
            fmodVector.x = v.X; fmodVector.y = v.Y; fmodVector.z = v.Z;
        }

        /// <summary>
        /// Initializes audio system with commonly used mode flags.
        /// </summary>
        /// <param name="game">
        /// Mono game application.
        /// </param>
        /// <param name="maxEventCount">
        /// Maximum number of concurrent loaded event instances.
        /// </param>
        public static void Initialize(Microsoft.Xna.Framework.Game game, int maxEventCount = 1024)
        {
            // Preload objets
            fmodStudioEventInstances = new EventInstance[maxEventCount];

            // Create the Studio System object.
            CheckFmodResult(FMOD.Studio.System.create(out fmodStudioSystem));
            // The core system comes from the studio system and must be configured before
            // initialize; output type set after initialize would not take effect.
            CheckFmodResult(fmodStudioSystem.getCoreSystem(out fmodSystem));
            fmodSystem.setOutput(OUTPUTTYPE.OPENSL);
            fmodSystem.getSoftwareFormat(out int outrate, out SPEAKERMODE outmode, out int outchannels);
            fmodSystem.getDSPBufferSize(out uint outBlocksize, out int outBlocknum);
            FMOD.Studio.INITFLAGS studioInitFlags = FMOD.Studio.INITFLAGS.NORMAL;
            // Right-handed 3D matches MonoGame's coordinate system, so vectors pass through
            // ToFmodVector without flipping an axis.
            FMOD.INITFLAGS initfmod = FMOD.INITFLAGS._3D_RIGHTHANDED | FMOD.INITFLAGS.VOL0_BECOMES_VIRTUAL;
            // 512 is the maximum number of channels FMOD may mix.
            CheckFmodResult(fmodStudioSystem.initialize(512, studioInitFlags, initfmod, System.IntPtr.Zero));
            CheckFmodResult(fmodSystem.getMasterChannelGroup(out fmodMasterChannelGroup));
            CheckFmodResult(fmodSystem.getOutput(out OUTPUTTYPE t));
            Volume = 1.0f;
            // Mixer suspension is tied only to the activity current at initialization; other
            // activities in the application are ignored by the handler.
            activityLifeCycleHandler = new ActivityLifecycleHandler(Platform.Activity, fmodSystem);
            Platform.Activity.Application.RegisterActivityLifecycleCallbacks(activityLifeCycleHandler);
        }

        /// <summary>
        /// Sets the position and forward vectors, in that order, relative to the application's current view.
        /// </summary>
        /// <param name="position">
        /// Position vectors.
        /// </param>
        /// <param name="forward">
        /// Forward vectors.
        /// </param>
        /// <param name="up">
        /// Up vectors.
        /// </param>
        /// <param name="velocity">
        /// Velocity vectors.
        /// </param>
        public static void SetListenerAttributes(Microsoft.Xna.Framework.Vector3 position, Microsoft.Xna.Framework.Vector3 forward, Microsoft.Xna.Framework.Vector3 up, Microsoft.Xna.Framework.Vector3 velocity)
        {
            // Only stores the listener values; they reach FMOD on the next Update call.
            ToFmodVector(ref position, ref fmodStudio3dAttributes.position);
            ToFmodVector(ref forward, ref fmodStudio3dAttributes.forward);
            ToFmodVector(ref up, ref fmodStudio3dAttributes.up);
            ToFmodVector(ref velocity, ref fmodStudio3dAttributes.velocity);
        }

        /// <summary>
        /// Updates audio system state.
        /// </summary>
        public static void Update()
        {
            // Guards against Update being called before Initialize or after Shutdown has released
            // the studio system.
            if (fmodStudioSystem.isValid())
            {
                // Master volume and listener attributes are pushed every frame, so changes to
                // Volume or SetListenerAttributes take effect one Update later.
                CheckFmodResult(fmodMasterChannelGroup.setVolume(Volume));
                CheckFmodResult(fmodStudioSystem.setListenerAttributes(0, fmodStudio3dAttributes));
                // Studio commands issued since the last frame are processed here; events started
                // by Play are not heard until this runs.
                fmodStudioSystem.update();
                CheckFmodResult(fmodStudioSystem.getCPUUsage(out FMOD.Studio.CPU_USAGE cpuUsage));
                CheckFmodResult(fmodStudioSystem.getBufferUsage(out FMOD.Studio.BUFFER_USAGE bufferUsage));
                FMOD.Memory.GetStats(out int currentAlloc, out int maxAlloc, true);
            }
        }

        /// <summary>
        /// Loads audio bank named filename.
        /// </summary>
        /// <param name="filename">
        /// Name of the bank file to be loaded.
        /// </param>
        public static void LoadBank(string filename)
        {
            // A bank already loaded under the same name is not loaded twice; the first handle
            // stays in the dictionary.
            if (fmodStudioBanks.ContainsKey(filename))
                return;
            RESULT result = fmodStudioSystem.loadBankFile(filename, LOAD_BANK_FLAGS.NORMAL, out FMOD.Studio.Bank bank);
            // A failed load is silently dropped and the name is not recorded, so a later call
            // retries it.
            if (result == RESULT.OK)
                fmodStudioBanks.Add(filename, bank);
        }

        /// <summary>
        /// Unloads specific bank named filename.
        /// </summary>
        /// <param name="filename">
        /// Name of the bank file to be unloaded.
        /// </param>
        public static void UnloadBank(string filename)
        {
            if (fmodStudioBanks.TryGetValue(filename, out FMOD.Studio.Bank bank))
            {
                // Banks not loaded through LoadBank are not tracked here and are never unloaded by
                // this method.
                bank.unload();
                fmodStudioBanks.Remove(filename);
            }
        }

        private static int AcquireResourceHandle(ResourceType resourceType)
        {
            // Reuses the most recently released handle first (LIFO) before minting a new one.
            if (freeResourceCount[(int)resourceType] > 0)
            {
                return freeResourceHandles[(int)resourceType, --freeResourceCount[(int)resourceType]];
            }
            // A new handle equals the number already minted before it, so handles fill
            // fmodStudioEventInstances from slot 0 up to its last slot.
            return nextResourceHandle[(int)resourceType]++;
        }

        private static void ReleaseResourceHandle(ResourceType resourceType, int resourceHandle)
        {
            // No check for double release; releasing the same handle twice lets two emitters share
            // one slot.
            freeResourceHandles[(int)resourceType, freeResourceCount[(int)resourceType]++] = resourceHandle;
        }

        /// <summary>
        /// Creates an audio emitter handle from fmod event description.
        /// </summary>
        /// <param name="eventName">
        /// Event description name.
        /// </param>
        /// <returns>
        /// Returns the index emitter handle.
        /// </returns>
        public static int CreateEmitter(string eventName)
        {
            CheckFmodResult(fmodStudioSystem.getEvent(eventName, out FMOD.Studio.EventDescription eventDesc), "System.getEvent");
            CheckFmodResult(eventDesc.createInstance(out EventInstance eventInstance), "EventDescription.createInstance");
            // Handle is taken only after the instance exists, so a failed getEvent or
            // createInstance does not consume a handle.
            int resourceHandle = AcquireResourceHandle(ResourceType.SoundEvent);
            fmodStudioEventInstances[resourceHandle] = eventInstance;
            return resourceHandle;
        }

        /// <summary>
        /// Destroy the instance of audio emitter.
        /// </summary>
        /// <param name="emitterHandle">
        /// The emitter handle to be destroyed.
        /// </param>
        public static void DestroyEmitter(int emitterHandle)
        {
            ref EventInstance eventInstance = ref fmodStudioEventInstances[emitterHandle];
            // Immediate stop before release so a destroyed emitter cuts off at once instead of
            // fading out.
            CheckFmodResult(eventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE), "EventInstance.stop");
            CheckFmodResult(eventInstance.release(), "EventInstance.release");
            // The slot keeps the released instance until the handle is reused; using a destroyed
            // handle reaches a released FMOD object.
            ReleaseResourceHandle(ResourceType.SoundEvent, emitterHandle);
        }

        /// <summary>
        /// Plays an instance of audio emitter.
        /// </summary>
        /// <param name="emitterHandle">
        /// The emitter handle to be played.
        /// </param>
        public static void Play(int emitterHandle)
        {
            ref EventInstance eventInstance = ref fmodStudioEventInstances[emitterHandle];
            CheckFmodResult(eventInstance.getPlaybackState(out PLAYBACK_STATE playBackState), "EventInstance.getPlaybackState");
            // A paused instance is still playing, so start is skipped and only unpaused; starting
            // it again would restart it from the beginning.
            if (playBackState == PLAYBACK_STATE.STOPPED)
                CheckFmodResult(eventInstance.start(), "EventInstance.start");
            // Unpause is always applied, so Play also resumes an emitter stopped with Pause.
            CheckFmodResult(eventInstance.setPaused(false), "EventInstance.setPaused");
        }

        /// <summary>
        /// Stops an instance of audio emitter.
        /// </summary>
        /// <param name="emitterHandle">
        /// The emitter handle to be stopped.
        /// </param>
        /// <param name="immediate">
        /// True to stop immediately, otherwise false to allow AHDSR envelope to work out.
        /// </param>
        public static void Stop(int emitterHandle, bool immediate = false)
        {
            ref EventInstance eventInstance = ref fmodStudioEventInstances[emitterHandle];
            CheckFmodResult(eventInstance.stop(immediate ? FMOD.Studio.STOP_MODE.IMMEDIATE : FMOD.Studio.STOP_MODE.ALLOWFADEOUT), "EventInstance.stop");
        }

        /// <summary>
        /// Pauses an instance of audio emitter.
        /// </summary>
        /// <param name="emitterHandle">
        /// The emitter handle to be paused.
        /// </param>
        public static void Pause(int emitterHandle)
        {
            ref EventInstance eventInstance = ref fmodStudioEventInstances[emitterHandle];
            CheckFmodResult(eventInstance.setPaused(true), "EventInstance.setPaused");
        }

        /// <summary>
        /// Sets 3d attributes of a specific audio emitter.
        /// </summary>
        /// <param name="emitterHandle">
        /// The emitter handle to be assigned with 3d attributes.
        /// </param>
        /// <param name="position">
        /// Vector position of the emitter.
        /// </param>
        /// <param name="up">
        /// Vector up direction of the emitter.
        /// </param>
        /// <param name="forward">
        /// Vector forward direction of the emitter.
        /// </param>
        /// <param name="velocity">
        /// Vector velocity of the emitter.
        /// </param>
        public static void Set3DAttributes(int emitterHandle, Microsoft.Xna.Framework.Vector3 position, Microsoft.Xna.Framework.Vector3 up, Microsoft.Xna.Framework.Vector3 forward, Microsoft.Xna.Framework.Vector3 velocity)
        {
            ref EventInstance eventInstance = ref fmodStudioEventInstances[emitterHandle];
            ATTRIBUTES_3D attributes3d = new ATTRIBUTES_3D();
            ToFmodVector(ref position, ref attributes3d.position);
            ToFmodVector(ref forward, ref attributes3d.forward);
            ToFmodVector(ref up, ref attributes3d.up);
            ToFmodVector(ref velocity, ref attributes3d.velocity);
            CheckFmodResult(eventInstance.set3DAttributes(attributes3d), "EventInstance.set3DAttributes");
        }

        /// <summary>
        /// Sets parameter of a specific audio emitter.
        /// </summary>
        /// <param name="emitterHandle">
        /// The emitter handle to be assigned with parameter.
        /// </param>
        /// <param name="parameterName">
        /// Name of parameter to be assigned.
        /// </param>
        /// <param name="value">
        /// Value of parameter.
        /// </param>
        public static void SetParameter(int emitterHandle, string parameterName, float value)
        {
            ref EventInstance eventInstance = ref fmodStudioEventInstances[emitterHandle];
            // Unlike the other setters its result is not checked; the final false means the
            // parameter seek is not skipped.
            eventInstance.setParameterByName(parameterName, value, false);
        }

        /// <summary>
        /// Sets volume of a specific audio emitter.
        /// </summary>
        /// <param name="emitterHandle">
        /// The emitter handle to be assigned with valume.
        /// </param>
        /// <param name="volume">
        /// Value of volume.
        /// </param>
        public static void SetVolume(int emitterHandle, float volume)
        {
            ref EventInstance eventInstance = ref fmodStudioEventInstances[emitterHandle];
            CheckFmodResult(eventInstance.setVolume(volume), "EventInstance.setVolume");
        }

        /// <summary>
        /// Shuts down the audio system.
        /// </summary>
        public static void Shutdown()
        {
            // Releasing the studio system also releases the core system and banks; the lifecycle
            // callbacks stay registered afterwards.
            CheckFmodResult(fmodStudioSystem.release(), "System.release");
        }

        /// <summary>
        /// Event lifecycle that deals with FMOD mixer suspension and resumption on
        /// Android platform.
        /// </summary>
        private class ActivityLifecycleHandler : Java.Lang.Object, Application.IActivityLifecycleCallbacks
        {
            /// <summary>
            /// The FMOD core system whose mixer is suspended and resumed.
            /// </summary>
            private FMOD.System fmodSystem;

            /// <summary>
            /// The activity associated with the lifecycle.
            /// </summary>
            private Android.App.Activity activity;

            public ActivityLifecycleHandler(Android.App.Activity activity, FMOD.System fmodSystem)
            {
                this.activity = activity;
                this.fmodSystem = fmodSystem;
            }

            public void OnActivityCreated(Android.App.Activity activity, Bundle savedInstanceState)
            {
            }

            /// <summary>
            /// Resumes on destroy so the mixer is not left suspended if the activity goes away
            /// while stopped.
            /// </summary>
            public void OnActivityDestroyed(Android.App.Activity activity)
            {
                if (activity == this.activity)
                    fmodSystem.mixerResume();
            }

            public void OnActivityPaused(Android.App.Activity activity)
            {
            }

            public void OnActivityResumed(Android.App.Activity activity)
            {
            }

            public void OnActivitySaveInstanceState(Android.App.Activity activity, Bundle outState)
            {
            }

            public void OnActivityStarted(Android.App.Activity activity)
            {
                if (activity == this.activity)
                    fmodSystem.mixerResume();
            }

            public void OnActivityStopped(Android.App.Activity activity)
            {
                if (activity == this.activity)
                    fmodSystem.mixerSuspend();
            }
        }

        private static ActivityLifecycleHandler activityLifeCycleHandler = null;
    }
}
