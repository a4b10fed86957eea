// Stand-in for the customised MonoGame's TextureCollection.Clear.
namespace Microsoft.Xna.Framework.Graphics
{
    public static class TextureCollectionExtensions
    {
        extension(TextureCollection textures)
        {
            /// <summary>
            /// Unbinds the textures of the first 16 slots, all a desktop GL device is sure to have.
            /// </summary>
            public void Clear()
            {
                for (int i = 0; i < 16; i++)
                {
                    textures[i] = null;
                }
            }
        }
    }
}
