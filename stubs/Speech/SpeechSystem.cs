// Stands in for the platform speech synthesizer (SpeechSystem of the Android and iOS builds): the desktop speaks nothing.
using System;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.ATC
{
    public class SpeechSystem
    {
        public SpeechSystem(Game game)
        {
            game.Services.AddService(this);
        }

        /// <summary>
        /// The user whose message is being spoken: nobody, as nothing is spoken.
        /// </summary>
        public Guid CurrentPlayingUserID { get; private set; }

        /// <summary>
        /// Raised before an item is spoken: never, as nothing is spoken.
        /// </summary>
        public event EventHandler<SpeechPlayingEventArgs> SoundPlaying = delegate { };

        public void CancelCurrent(Guid currentUserID)
        {
        }
    }

    public class SpeechPlayingEventArgs : EventArgs
    {
        public bool CanPlaySound { get; set; }

        public SpeechItem SpeechItem { get; set; }
    }
}
