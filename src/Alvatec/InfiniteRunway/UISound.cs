using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Audio;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The UI's short sounds, e.g. a click, played from Content/Sounds/name.wav; a sound without
    /// a file stays silent.
    /// </summary>
    public class UISound
    {
        private readonly Dictionary<string, SoundEffect> sounds = new Dictionary<string, SoundEffect>();

        /// <summary>
        /// The sound of that name, to play when wanted.
        /// </summary>
        public OneShot this[string name] => new OneShot(this, name);

        public class OneShot
        {
            private readonly UISound owner;
            private readonly string name;

            public OneShot(UISound owner, string name)
            {
                this.owner = owner;
                this.name = name;
            }

            public void Play() => owner.Play(name);
        }

        public void Play(string name)
        {
            if (!sounds.TryGetValue(name, out SoundEffect sound))
            {
                string path = Path.Combine("Content", "Sounds", name + ".wav");
                sound = File.Exists(path) ? SoundEffect.FromFile(path) : null;
                sounds.Add(name, sound);
            }
            sound?.Play();
        }
    }
}
