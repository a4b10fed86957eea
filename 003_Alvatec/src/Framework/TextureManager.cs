using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// The scenery textures by name (e.g. "Asphalt (Wet)"), loaded from Scenery\1.0\Textures on
    /// first use and kept.
    /// </summary>
    public static class TextureManager
    {
        public class TextureEntry
        {
            public Texture2D texture;
        }

        public class TextureCollection
        {
            private readonly Dictionary<string, TextureEntry> entries = new Dictionary<string, TextureEntry>();

            public TextureEntry this[string name]
            {
                get
                {
                    lock (entries)
                    {
                        if (!entries.TryGetValue(name, out TextureEntry entry))
                        {
                            entry = new TextureEntry { texture = Alvatec.InfiniteRunway.InfiniteRunwayGame.Instance.Content.Load<Texture2D>(@"Scenery\1.0\Textures\" + name) };
                            entries.Add(name, entry);
                        }
                        return entry;
                    }
                }
            }
        }

        public static TextureCollection Textures { get; } = new TextureCollection();
    }
}
