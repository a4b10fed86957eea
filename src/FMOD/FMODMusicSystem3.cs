/*
 * Managed wrappers for the music system and music prompt objects of the FMOD event library, each
 * holding a native handle and forwarding calls through P/Invoke to fmod_event.dll. Every call
 * passes the stored pointer unchanged, so a handle must be set through setRaw before anything else
 * is used. Native failures come back as the returned RESULT code. Booleans cross the boundary as
 * ints, where 0 means false and any other value means true. prepareCue binds a MusicPrompt wrapper
 * to each new native prompt handle.
 */
using System;
using System.Runtime.InteropServices;

namespace FMOD
{
    /// <summary>
    /// Neither creates nor releases the native music system; it only forwards calls using a handle
    /// it is given.
    /// </summary>
    public class MusicSystem
    {
        /// <summary>
        /// Stays IntPtr.Zero until setRaw is called.
        /// </summary>
        IntPtr musicsystemraw;
        #region importfunctions
        /// <summary>
        /// Each import is resolved from fmod_event.dll on its first call, so a missing library or
        /// entry point shows up then as an exception.
        /// </summary>
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_Reset(IntPtr musicsystem);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_SetVolume(IntPtr musicsystem, float volume);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetVolume(IntPtr musicsystem, ref float volume);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_SetPaused(IntPtr musicsystem, int paused);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetPaused(IntPtr musicsystem, ref int paused);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_SetMute(IntPtr musicsystem, int mute);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetMute(IntPtr musicsystem, ref int mute);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetInfo(IntPtr musicsystem, ref MUSIC_INFO info);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_PromptCue(IntPtr musicsystem, uint id);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_PrepareCue(IntPtr musicsystem, uint id, ref IntPtr prompt);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetParameterValue(IntPtr musicsystem, uint id, ref float parameter);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_SetParameterValue(IntPtr musicsystem, uint id, float parameter);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetCues(IntPtr musicsystem, ref MUSIC_ITERATOR it, string filter);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetNextCue(IntPtr musicsystem, ref MUSIC_ITERATOR it);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetParameters(IntPtr musicsystem, ref MUSIC_ITERATOR it, string filter);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetNextParameter(IntPtr musicsystem, ref MUSIC_ITERATOR it);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_LoadSoundData(IntPtr musicsystem, EVENT_RESOURCE resource, EVENT_MODE mode);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_FreeSoundData(IntPtr musicsystem, int waituntilready);
        /// <summary>
        /// The delegate is handed to native code that may call it later, so the caller must keep a
        /// reference to it or the garbage collector may collect it while native code still holds
        /// it.
        /// </summary>
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_SetCallback(IntPtr musicsystem, MUSIC_CALLBACK callback, IntPtr userdata);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicSystem_GetMemoryInfo(IntPtr musicsystem, uint memorybits, uint event_memorybits, ref uint memoryused, ref uint memoryused_array);
        #endregion


        public RESULT reset()
        {
            return FMOD_MusicSystem_Reset(musicsystemraw);
        }
        public RESULT setVolume(float volume)
        {
            return FMOD_MusicSystem_SetVolume(musicsystemraw, volume);
        }
        public RESULT getVolume(ref float volume)
        {
            return FMOD_MusicSystem_GetVolume(musicsystemraw, ref volume);
        }
  
        public RESULT setPaused(bool paused)
        {
            // true is sent as 1 and false as 0.
            return FMOD_MusicSystem_SetPaused(musicsystemraw, (paused ? 1 : 0));
        }

        public RESULT getPaused(ref bool paused)
        {
            RESULT result;
            // C# requires the local to be assigned before it is passed by ref; the 0 also leaves
            // paused false if the native side does not write the value.
            int iPaused = 0;

            result = FMOD_MusicSystem_GetPaused(musicsystemraw, ref iPaused);
            // paused is overwritten even when result is an error, so check result before relying
            // on it.
            paused = (iPaused == 0 ? false : true);

            return result;
        }

        public RESULT setMute(bool mute)
        {
            return FMOD_MusicSystem_SetMute(musicsystemraw, (mute ? 1 : 0));
        }

        public RESULT getMute(ref bool mute)
        {
            RESULT result;
            int iMute = 0;

            result = FMOD_MusicSystem_GetMute(musicsystemraw, ref iMute);
            // As in getPaused, mute is set whatever the result code is.
            mute = (iMute == 0 ? false : true);

            return result;
        }

        public RESULT getInfo(ref MUSIC_INFO info)
        {
            return FMOD_MusicSystem_GetInfo(musicsystemraw, ref info);
        }

        public RESULT promptCue(uint music_cue_id)
        {
            return FMOD_MusicSystem_PromptCue(musicsystemraw, music_cue_id);
        }

        /// <summary>
        /// Asks the native side to prepare a cue and binds the returned handle to a MusicPrompt. A
        /// null prompt gets a new wrapper and an existing wrapper is re-pointed. On any result
        /// other than OK, prompt is left as it was.
        /// </summary>
        public RESULT prepareCue(uint music_cue_id, ref MusicPrompt prompt)
        {
            RESULT result = RESULT.OK;
            IntPtr promptraw = new IntPtr();
            MusicPrompt wrapperMusicPrompt = null;

            try
            {
                result = FMOD_MusicSystem_PrepareCue(musicsystemraw, music_cue_id, ref promptraw);
            }
            catch
            {
                // Any exception from the call, such as a missing DLL or entry point, is reported
                // as ERR_INVALID_PARAM instead of propagating.
                result = RESULT.ERR_INVALID_PARAM;
            }

            if (result != RESULT.OK)
            {
                return result;
            }

            if (prompt == null)
            {
                wrapperMusicPrompt = new MusicPrompt();
                wrapperMusicPrompt.setRaw(promptraw);
                prompt = wrapperMusicPrompt;
            }
            else
            {
                // setRaw only replaces the stored handle; it does not call release on the prompt
                // the wrapper held before.
                prompt.setRaw(promptraw);
            }
            
          
            return result;
        }

        public RESULT getParameterValue(uint music_param_id, ref float parameter)
        {
            return FMOD_MusicSystem_GetParameterValue(musicsystemraw, music_param_id, ref parameter);
        }

        public RESULT setParameterValue(uint music_param_id, float parameter)
        {
            return FMOD_MusicSystem_SetParameterValue(musicsystemraw, music_param_id, parameter);
        }

        /// <summary>
        /// The iterator is passed by ref so native code fills it in place, and the same struct can
        /// then be handed to getNextCue.
        /// </summary>
        public RESULT getCues(ref MUSIC_ITERATOR it, string filter)
        {
            return FMOD_MusicSystem_GetCues(musicsystemraw, ref it, filter);
        }

        public RESULT getNextCue(ref MUSIC_ITERATOR it)
        {
            return FMOD_MusicSystem_GetNextCue(musicsystemraw, ref it);
        }

        /// <summary>
        /// Works like getCues but over parameters, continuing with getNextParameter on the same
        /// iterator.
        /// </summary>
        public RESULT getParameters(ref MUSIC_ITERATOR it, string filter)
        {
            return FMOD_MusicSystem_GetParameters(musicsystemraw, ref it, filter);
        }

        public RESULT getNextParameter(ref MUSIC_ITERATOR it)
        {
            return FMOD_MusicSystem_GetNextParameter(musicsystemraw, ref it);
        }

        public RESULT loadSoundData(EVENT_RESOURCE resource, EVENT_MODE mode)
        {
            return FMOD_MusicSystem_LoadSoundData(musicsystemraw, resource, mode);
        }

        public RESULT freeSoundData(bool waituntilready)
        {
            // true is sent as 1 and false as 0.
            return FMOD_MusicSystem_FreeSoundData(musicsystemraw, (waituntilready ? 1 : 0));
        }

        public RESULT setCallback(MUSIC_CALLBACK callback, IntPtr userdata)
        {
            return FMOD_MusicSystem_SetCallback(musicsystemraw, callback, userdata);
        }

        /// <summary>
        /// Both totals are written through ref arguments chosen by the two bit masks.
        /// </summary>
        public RESULT getMemoryInfo(uint memorybits, uint event_memorybits, ref uint memoryused, ref uint memoryused_array)
        {
            return FMOD_MusicSystem_GetMemoryInfo(musicsystemraw, memorybits, event_memorybits, ref memoryused, ref memoryused_array);
        }

        /// <summary>
        /// Binds this wrapper to an existing native music system; the handle is not checked, so a
        /// zero handle reaches every later call unchanged.
        /// </summary>
        public void setRaw(IntPtr musicsystem)
        {
            musicsystemraw = new IntPtr();
            musicsystemraw = musicsystem;
        }

        public IntPtr getRaw() { return musicsystemraw; }
    }

    /// <summary>
    /// Wraps a native prompt handle, usually bound by MusicSystem.prepareCue. release passes the
    /// handle to the native release call but keeps it stored, so getRaw still returns it
    /// afterwards.
    /// </summary>
    public class MusicPrompt
    {
        IntPtr musicpromptraw;
        #region importfunctions
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicPrompt_Release(IntPtr musicprompt);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicPrompt_Begin(IntPtr musicprompt);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicPrompt_End(IntPtr musicprompt);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicPrompt_IsActive(IntPtr musicprompt, ref int active);
        [DllImport("fmod_event.dll")]
        private static extern RESULT FMOD_MusicPrompt_GetMemoryInfo(IntPtr musicprompt, uint memorybits, uint event_memorybits, ref uint memoryused, ref uint memoryused_array);
        #endregion

        public RESULT release()
        {
            return FMOD_MusicPrompt_Release(musicpromptraw);
        }
        public RESULT begin()
        {
            return FMOD_MusicPrompt_Begin(musicpromptraw);
        }
        public RESULT end()
        {
            return FMOD_MusicPrompt_End(musicpromptraw);
        }
        public RESULT isActive(ref bool active)
        {
            RESULT result;
            int iActive = 0;
            // As with the other getters, active is set from the int whatever the result code is,
            // and only 0 reads as false.
            result = FMOD_MusicPrompt_IsActive(musicpromptraw, ref iActive);
            active = (iActive == 0 ? false : true);

            return result;
        }
        public RESULT getMemoryInfo(uint memorybits, uint event_memorybits, ref uint memoryused, ref uint memoryused_array)
        {
            return FMOD_MusicPrompt_GetMemoryInfo(musicpromptraw, memorybits, event_memorybits, ref memoryused, ref memoryused_array);
        }
        /// <summary>
        /// Replaces the stored handle without checking it or releasing the previous one.
        /// </summary>
        public void setRaw(IntPtr musicprompt)
        {
            musicpromptraw = new IntPtr();
            musicpromptraw = musicprompt;
        }
        public IntPtr getRaw() { return musicpromptraw; }
    }
 }
