using System.Collections.Generic;
using Alvatec.Framework.Audio;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The flight's sounds: the game starts the sound system (fModSoundSystem, as each platform's
    /// starter does its own), and a flight's aircraft is heard through its engines.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        /// <summary>
        /// The aircraft's sounds start with it.
        /// </summary>
        public FlightSounds SoundManager { get; } = new FlightSounds();

        public class FlightSounds
        {
            private readonly List<(IAircraftEngine Engine, Sound Sound)> engines = new List<(IAircraftEngine, Sound)>();

            public bool IsStarting => false;

            /// <summary>
            /// Each engine of the aircraft sounds, in a loop (Content/Sounds/Engine.ogg).
            /// </summary>
            public void Start(UserAircraft aircraft)
            {
                var effect = new SoundEffect();
                effect.Load("Sounds/Engine", true);
                foreach (IAircraftEngine engine in aircraft.Systems.Engines)
                {
                    var sound = new Sound(effect);
                    sound.IsLooped = true;
                    sound.Play();
                    engines.Add((engine, sound));
                }
            }

            /// <summary>
            /// An engine's sound follows its speed: from a quarter of its pitch, silent, when it
            /// stands to 1.75 times its pitch, at full volume, at its highest speed.
            /// </summary>
            public void Update()
            {
                foreach (var (engine, sound) in engines)
                {
                    sound.Pitch = engine.NormalizedRPM * 2 - 1;
                    sound.Volume = engine.NormalizedRPM;
                }
            }

            public void Stop()
            {
                foreach (var (_, sound) in engines)
                    sound.Stop(false);
                engines.Clear();
            }
        }
    }
}
