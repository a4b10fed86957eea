/*
 * Turns ATC messages into Android text-to-speech. It defines the queued speech item, the voice
 * metadata, the cancellable playing event, and the SpeechSystem component that drives the Android
 * TextToSpeech engine through a nested wrapper. Callers hand items to AddSpeechItem. Priority
 * items can flush the queue and stop speech, forced items play at once, and the rest are queued.
 * While the game is Playing and nothing is current, Update takes the next item that is still fresh
 * and passes it to PlayItem. The shared currentItem field is cleared by SpeechCompleted, either
 * from the engine's done callback or when Update finds the engine silent. Voices stays null until
 * InitializeTTSEngine fills it, and the lookups and PlayItem read it.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Speech.Tts;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Alvatec.InfiniteRunway.Core;
using RenleLix.Cloud.Multiplayer.Shared;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Represents item of speach to be played by the SpeechSystem
    /// </summary>
    public class SpeechItem
    {
        /// <summary> Original object from which the speech item was created </summary>
        public MessageBase Message { get; set; }

        /// <summary> Whether the speech is a priority (eg. emergency) </summary>
        public bool Priority { get; set; }

        /// <summary> The voice to use for the speech, either Male or Female </summary>
        public string Voice { get; set; }
        /// <summary> The frequency for the speech </summary>
        public Guid Frequency { get; set; }
        /// <summary> The time the speech item was received </summary>
        public DateTime Time { get; set; }

        /// <summary> Used to force speech, stopping current speech </summary>
        public bool Force { get; set; }

        /// <summary>
        /// Passed as is to the engine's SetPitch; GetPitch supplies values from 0.85 to 1.25.
        /// </summary>
        public float PitchMultiplier { get; internal set; }
    }


    /// <summary>
    /// Only Name, Language and Index are serialized, under protobuf tags 1 to 3. Voice, Quality,
    /// Gender and DisplayName exist only at runtime.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class VoiceInfo
    {
        [DataMember]
        [ProtoMember(1)]
        public string Name { get; set; }

        [DataMember]
        [ProtoMember(2)]
        public string Language { get; set; }

        /// <summary>
        /// Counts up in enumeration order over the voices that pass the filters. Index 0 is the
        /// fallback voice in the lookups below.
        /// </summary>
        [DataMember]
        [ProtoMember(3)]
        public int Index { get; set; }

        public Voice Voice { get; internal set; }

        public VoiceQuality Quality { get; internal set; }
        public string Gender { get; internal set; }
        public string DisplayName { get; internal set; }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Built once from Name and Language and then cached, so later changes to Name or Language
        /// don't change it. For example, Name "v1" with Language "en_US" gives "v1-en_US". This
        /// string is the key in Voices.
        /// </summary>
        public string VoiceID
        {
            get
            {
                if (string.IsNullOrEmpty(voiceID))
                {
                    voiceID = $"{Name}-{Language}";
                }
                return voiceID;
            }
        }

        private string voiceID = string.Empty;
    }

    /// <summary>
    /// PlayItem creates these with CanPlaySound true. If a handler sets it false, the item is
    /// dropped: it is not requeued and it never becomes current.
    /// </summary>
    public class SpeechPlayingEventArgs : EventArgs
    {
        /// <summary>
        /// Set to false to cancel playing the sound
        /// </summary>
        public bool CanPlaySound { get; set; }

        /// <summary>
        /// The speech item we are trying to play
        /// </summary>
        public SpeechItem SpeechItem { get; set; }
    }

    /// <summary>
    /// Provides speech functionality for ATC calls
    /// </summary>
    public class SpeechSystem : GameComponent
    {
        /// <summary>
        /// Raised when a speech item is about to be played, event provides arg allowing developer to cancel sound
        /// </summary>
        public event EventHandler<SpeechPlayingEventArgs> SoundPlaying = delegate { };

        /// <summary>
        /// Contains current speech items
        /// </summary>
        private Queue<SpeechItem> speechItems = new Queue<SpeechItem>();

        /// <summary>
        /// Gets the text-to-speech system voices
        /// </summary>
        public Dictionary<string, VoiceInfo> Voices { get; set; }

        /// <summary>
        /// Set from the saved setting during initialization. Playback resolves each voice from the
        /// item's Voice or from DefaultVoice.
        /// </summary>
        public VoiceInfo CurrentVoice { get; set; }
        public Guid CurrentFrequency { get; set; }
        public float SpeechRate { get; set; }
        /// <summary>
        /// Overwritten every Update from the settings. While it is 0, AddSpeechItem discards new
        /// items.
        /// </summary>
        public float Volume { get; set; }

        public VoiceInfo DefaultVoice
        {
            get
            {
                return defaultVoice;
            }
            set
            {
                defaultVoice = value;
            }
        }

        /// <summary>
        /// Created in the constructor. Its Speaker is null if building or initializing the engine
        /// threw, which is why every engine call checks for null.
        /// </summary>
        private TTSWrapper ttsWrapper;
        /// <summary>
        /// Non-null while an utterance counts as playing. This stops Update from dequeuing another
        /// item.
        /// </summary>
        private SpeechItem currentItem;

        /// <summary>
        /// Holds the emitter ID of the message being spoken, and returns to Guid.Empty on
        /// completion or cancel.
        /// </summary>
        public Guid CurrentPlayingUserID { get; private set; }

        private VoiceInfo defaultVoice;

        /// <summary>
        /// Set true as soon as initialization starts, even when TTS is disabled or enumerating
        /// voices fails.
        /// </summary>
        public bool IsInitialized { get; private set; } = false;

        public SpeechSystem(Game game)
            : base(game)
        {
            game.Services.AddService(this);
            game.Components.Add(this);

            CurrentPlayingUserID = Guid.Empty;
            SpeechRate = 1.0f;
            Volume = 1.0f;

            // Uses the game's Activity as the Android context. SpeechCompleted becomes the
            // callback the wrapper fires when an utterance is done.
            ttsWrapper = new TTSWrapper(Microsoft.Xna.Framework.Game.Activity, SpeechCompleted);
        }

        public void InitializeTTSEngine()
        {
            IsInitialized = true;
            if (!ApplicationSettings.Instance.EnableTTS)
            {
                return;
            }

            // A second call does nothing once Voices exists. With TTS disabled, Voices is left
            // null.
            if (Voices != null)
            {
                return;
            }

            Voices = new Dictionary<string, VoiceInfo>();

            try
            {
                // Get available voices for fitering
                int i = 0;
                foreach (Voice voice in ttsWrapper.Speaker.Voices)
                {
                    // When the override is on, a voice is kept only if its locale display name is
                    // in the configured list.
                    if (ApplicationSettings.Instance.OverrideCustomTTSVoiceSelection && !ApplicationSettings.Instance.TTSVoiceOverrides.Contains(voice.Locale.DisplayName))
                    {
                        continue;
                    }

                    // Only voices whose locale string starts with "en" are kept.
                    if (voice.Locale.ToString().StartsWith("en"))
                    {
                        string gender = string.Empty;
                        // "female" is tested first because it contains "male".
                        if (voice.Name.ToLower().Contains("female"))
                        {
                            gender = "Female";
                        }
                        else if (voice.Name.ToLower().Contains("male"))
                        {
                            gender = "Male";
                        }

                        // Numbers voices per locale. For example, if two entries already contain
                        // display name "Loc", a gendered Female voice becomes "Loc Female #03". A
                        // voice with no gender becomes "Loc#03", with no space.
                        int num = Voices.Where(x => x.Value.DisplayName.Contains(voice.Locale.DisplayName)).Count();

                        string displayName = $"{voice.Locale.DisplayName}{(string.IsNullOrEmpty(gender) ? string.Empty : " " + gender + " ")}#{(num + 1).ToString("00")}";

                        VoiceInfo voiceInfo = new VoiceInfo
                        {
                            Name = voice.Name,
                            DisplayName = displayName,
                            Language = voice.Locale.ToString(),
                            Voice = voice,
                            Quality = voice.Quality,
                            Gender = gender,
                            Index = i++
                        };

                        // The first en-US voice seen becomes the default, unless a default is
                        // already set.
                        if (DefaultVoice == null && voice.Locale.ToString().Contains("en-US"))
                        {
                            DefaultVoice = voiceInfo;
                        }

                        // On a duplicate VoiceID the first voice wins. Index was still
                        // incremented, so indexes can have gaps.
                        if (!Voices.ContainsKey(voiceInfo.VoiceID))
                        {
                            Voices.Add(voiceInfo.VoiceID, voiceInfo);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Check if this device has any available voices
            if (Voices.Count > 0)
            {
                // Looks up the saved VoiceID. If it is missing, the Index 0 voice is used; if that
                // is also absent, CurrentVoice keeps its old value.
                if (!Voices.TryGetValue(ApplicationSettings.Instance.CurrentVoice, out VoiceInfo voice))
                {
                    //Default if not found
                    voice = Voices.Values.Where(x => x.Index == 0).FirstOrDefault();
                }

                if (voice != null)
                {
                    CurrentVoice = voice;
                }

                // Set DefaultVoice if not saved in app settings.
                if (!Voices.TryGetValue(ApplicationSettings.Instance.DefaultVoice, out VoiceInfo voice1) && DefaultVoice == null)
                {
                    voice1 = Voices.Values.Where(x => x.Index == 0).FirstOrDefault();
                }

                if (voice1 != null)
                {
                    DefaultVoice = voice1;
                }
            }
        }

        /// <summary>
        /// Marked priority and forced, so it clears the queue, stops non-priority speech, and plays
        /// at once, skipping the 30-second age check.
        /// </summary>
        internal void PlayTestSound(VoiceInfo voice, float pitch)
        {
            if (voice == null)
            {
                return;
            }

            AddSpeechItem(new SpeechItem
            {
                Message = new DummyMessage() { Text = "This is a test message" },
                Voice = voice.VoiceID,
                Priority = true,
                Force = true,
                PitchMultiplier = pitch
            });
        }

        /// <summary>
        /// Steps that are not listed fall back to the normal pitch of 1.0.
        /// </summary>
        internal float GetPitch(VoicePitchSteps voicePitch)
        {
            switch (voicePitch)
            {
                case VoicePitchSteps.Low:
                    return 0.85f;
                case VoicePitchSteps.Normal:
                    return 1.0f;
                case VoicePitchSteps.High:
                    return 1.15f;
                case VoicePitchSteps.VeryHigh:
                    return 1.25f;
                default:
                    return 1.0f;
            }
        }

        /// <summary>
        /// Falls back to the Index 0 voice when the ID is unknown. Returns null when there are no
        /// voices.
        /// </summary>
        public VoiceInfo GetVoiceByVoiceID(string name)
        {
            if (Voices.Count > 0)
            {
                if (!Voices.TryGetValue(name, out VoiceInfo voice))
                {
                    //Default if not found
                    voice = Voices.Values.Where(x => x.Index == 0).FirstOrDefault();
                }
                return voice;
            }
            return null;
        }

        /// <summary>
        /// Needs an exact match on the display name; otherwise it returns null.
        /// </summary>
        public VoiceInfo GetVoiceByDisplayName(string name)
        {
            if (Voices.Count > 0)
            {
                var voice = Voices.Values.Where(x => x.DisplayName == name).FirstOrDefault();
                if (voice != null)
                {
                    return voice;
                }                
            }
            return null;
        }

        /// <summary>
        /// Always returns IntPtr.Zero.
        /// </summary>
        public IntPtr Handle
        {
            get { return IntPtr.Zero; }
        }

        /// <summary>
        /// Speech from the given user is left alone. Anything else is stopped and the current state
        /// cleared. AddSpeechItem passes Guid.Empty, so it stops everything except an item whose
        /// emitter ID is Empty. All exceptions, including a null Message or Emitter, are swallowed.
        /// </summary>
        public void CancelCurrent(Guid currentUserID)
        {
            try
            {
                if (!ApplicationSettings.Instance.EnableTTS)
                {
                    return;
                }
                if (currentItem != null)
                {
                    if (currentItem.Message.Emitter.ID == currentUserID)
                    {
                        return;
                    }
                    else
                    {
                        if (ttsWrapper.Speaker != null && ttsWrapper.Speaker.IsSpeaking)
                        {
                            ttsWrapper.Speaker.Stop();
                        }
                        currentItem = null;
                        CurrentPlayingUserID = Guid.Empty;
                    }
                }
                else
                {
                    // With no current item, speech still in the engine is stopped.
                    // CurrentPlayingUserID is not touched.
                    if (ttsWrapper.Speaker != null && ttsWrapper.Speaker.IsSpeaking)
                    {
                        ttsWrapper.Speaker.Stop();
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Called from the engine's done callback and from polling in Update. Either path frees the
        /// slot for the next item.
        /// </summary>
        private void SpeechCompleted()
        {
            currentItem = null;
            CurrentPlayingUserID = Guid.Empty;
        }

        /// <summary>
        /// Adds a new SpeechItem to the queue
        /// </summary>
        public void AddSpeechItem(SpeechItem item)
        {
            try
            {
                if (!ApplicationSettings.Instance.EnableTTS)
                {
                    return;
                }

                if (Volume == 0)
                {
                    return;
                }

                if (item.Priority)
                {
                    // If a priority item is already playing, a new priority item does not flush
                    // the queue. It is queued behind the others, or played at once if forced.
                    if (currentItem == null || (currentItem != null && currentItem.Priority == false))
                    {
                        // Stop what we are currently playing : Priority items override all others
                        speechItems.Clear();
                        CancelCurrent(Guid.Empty);
                    }
                }

                // A forced item skips the queue and the age check. Only the priority branch above
                // stops current speech. Because the engine uses Add mode, the new utterance plays
                // after anything still speaking.
                if (item.Force)
                {
                    PlayItem(item);
                }
                else
                {
                    speechItems.Enqueue(item);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void Update(GameTime gameTime)
        {
            Volume = ApplicationSettings.Instance.TextToSpeechVolume;

            // Nothing is dequeued or completed outside the Playing state. Queued items keep aging
            // and can later be discarded by the 30-second rule.
            if (InfiniteRunwayCore.Instance.GameState == GameState.Playing)
            {
                if (currentItem == null)
                {
                    if (speechItems.Count > 0)
                    {
                        // Get the next possible item that can be played
                        SpeechItem item = GetCurrentItem();

                        if (item != null)
                        {
                            PlayItem(item);
                        }
                    }
                }
                else
                {
                    if(ttsWrapper.Speaker != null)
                    {
                        // A fallback for completion: if the engine is silent, the current item is
                        // treated as finished. This covers errors, since OnError does nothing.
                        if (!ttsWrapper.Speaker.IsSpeaking)
                        {
                            // In this case the Current Item must be complete...
                            SpeechCompleted();
                        }
                    }
                }
            }

            base.Update(gameTime);
        }

        private void PlayItem(SpeechItem newItem)
        {
            if (!ApplicationSettings.Instance.EnableTTS)
            {
                return;
            }

            SpeechPlayingEventArgs args = new SpeechPlayingEventArgs()
            {
                SpeechItem = newItem,
                CanPlaySound = true
            };

            // Raised before the voice is resolved, so handlers see items that may still be dropped
            // for lack of a voice.
            SoundPlaying(this, args);

            if (!args.CanPlaySound)
            {
                return;
            }

            string voiceName = newItem.Voice;

            VoiceInfo voice = null;
            // An empty name, or a name not found in a non-empty Voices, falls back to
            // DefaultVoice. If Voices is empty and a name is given, voice stays null and the item
            // is dropped.
            if (string.IsNullOrEmpty(voiceName) || (Voices.Count > 0 && !Voices.TryGetValue(voiceName, out voice)))
            {
                if (DefaultVoice != null)
                {
                    voice = DefaultVoice;
                }
            }

            if (voice == null)
            {
                return;
            }

            // If the game window is inactive, the item is dropped, not requeued.
            if (!InfiniteRunwayGame.Instance.IsActive)
            {
                return;
            }

            // Set before Speak so that Update waits, even if Speaker turns out to be null below.
            currentItem = newItem;

            if (newItem.Message != null && newItem.Message.Emitter != null)
            {
                CurrentPlayingUserID = newItem.Message.Emitter.ID;
            }
            
            if (ttsWrapper.Speaker != null)
            {
                if (voice != null)
                {
                    ttsWrapper.Speaker.SetVoice(voice.Voice);
                }
                ttsWrapper.Speaker.SetSpeechRate(SpeechRate);
                ttsWrapper.Speaker.SetPitch(newItem.PitchMultiplier);
                Bundle bundle = new Bundle();

                // Volume, normally between 0 and 1, is passed per utterance through the engine's
                // volume parameter.
                bundle.PutFloat(TextToSpeech.Engine.KeyParamVolume, Volume);

                // Every utterance uses the same ID, "id". OnDone ignores the ID, so any finished
                // utterance clears the current item.
                ttsWrapper.Speaker.Speak(newItem.Message.SynthetizableString.ToString(), QueueMode.Add, bundle, "id");
            }
        }

        /// <summary>
        /// Gets current items, removing old items within the loop
        /// </summary>
        private SpeechItem GetCurrentItem()
        {
            // Dequeues until it finds an item less than 30 seconds old. Older items are thrown
            // away, for example one received 45 seconds ago, or one whose Time was never set.
            // Returns null when every item was stale, which leaves the queue empty.
            SpeechItem newItem = null;

            while (speechItems.Count > 0)
            {
                SpeechItem item = speechItems.Dequeue();
                if ((DateTime.UtcNow - item.Time).TotalSeconds < 30)
                {
                    // Break, this is the next item
                    newItem = item;
                    break;
                }
            }
            return newItem;
        }

        /// <summary>
        /// Builds the engine with itself as the init listener. On init it registers itself for
        /// utterance progress and forwards completion to the callback. OnInit does not check the
        /// status it receives.
        /// </summary>
        private class TTSWrapper : UtteranceProgressListener, TextToSpeech.IOnInitListener
        {
            public TextToSpeech Speaker { get; private set; }

            private Action onSpeechCompletedCallback;

            public TTSWrapper(Context ctx, Action OnSpeechCompletedCallback)
            {
                try
                {
                    onSpeechCompletedCallback = OnSpeechCompletedCallback;
                    Speaker = new TextToSpeech(ctx, this);
                }
                catch (Exception)
                {
                    Speaker = null;
                }
            }
            public void OnInit([GeneratedEnum] OperationResult status)
            {
                try
                {
                    // If registration throws, Speaker is set to null, so every later engine call
                    // in SpeechSystem is skipped.
                    Speaker.SetOnUtteranceProgressListener(this);
                }
                catch (Exception)
                {
                    Speaker = null;
                }
            }

            public override void OnDone(string utteranceId)
            {
                // Runs SpeechCompleted, which clears the current item and playing user.
                onSpeechCompletedCallback();
            }

            public override void OnError(string utteranceId)
            {

            }

            public override void OnStart(string utteranceId)
            {

            }
        }
    }
}
