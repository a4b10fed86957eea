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
            /// <summary>
            /// The content manager keeps each texture it has loaded, so a name loads once.
            /// </summary>
            public TextureEntry this[string name]
            {
                get { return new TextureEntry { texture = Alvatec.InfiniteRunway.InfiniteRunwayGame.Instance.Content.Load<Texture2D>(@"Scenery\1.0\Textures\" + name) }; }
            }
        }

        public static TextureCollection Textures { get; } = new TextureCollection();
    }
}
