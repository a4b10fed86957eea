/*
 * Game component that holds the settings used to read instructions aloud: a table of voices keyed
 * by string, the current and default voice, a frequency id, speech rate and volume, and the id of
 * the user whose speech is playing. Listeners subscribe to SoundPlaying, and CancelCurrent clears
 * the playing user id.
 */
using AVFoundation;
using Foundation;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    // Summary:
    //     Stores methods and properties for the speech system in order to read the instructions
    public class SpeechSystem : GameComponent
    {
        public SpeechSystem(Game game) : base(game)
        {
        }

        public Dictionary<string, VoiceInfo> Voices { get; set; }
        public VoiceInfo CurrentVoice { get; set; }
        public Guid CurrentFrequency { get; set; }
        public float SpeechRate { get; set; }
        public float Volume { get; set; }
        public VoiceInfo DefaultVoice { get; set; }
        /// <summary>
        /// The setter is private, so code outside this class can read but not change who is
        /// playing; CancelCurrent resets it.
        /// </summary>
        public Guid CurrentPlayingUserID { get; private set; }

        public event EventHandler<SpeechPlayingEventArgs> SoundPlaying;

        // Initial options for the SpeechSystem
        public void InitializeTTSEngine()
        {
        }

        // Play a sample of a voice
        internal void PlayTestSound(VoiceInfo voice, float pitch)
        {
        }

        // Cancels the current speech
        public void CancelCurrent(Guid currentUserID)
        {
            CurrentPlayingUserID = new Guid();
        }

        private void SpeechCompleted()
        {

        }

        public void AddSpeechItem(SpeechItem item)
        {
        }

        public override void Update(GameTime gameTime)
        {

        }

        private void PlayItem(SpeechItem newItem)
        {

        }

        private void OnUtteranceEvent(object sender, AVSpeechSynthesizerUteranceEventArgs e)
        {
        }
    }
}
