using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public static class XNAUtil
    {
        /// <summary>
        /// A new texture of the same size in the given format with the source's pixels; the formats
        /// must hold the same bytes a pixel.
        /// </summary>
        public static Texture2D CopyAndMutateSurfaceFormat(Texture2D source, SurfaceFormat format)
        {
            var pixels = new Color[source.Width * source.Height];
            source.GetData(pixels);
            var copy = new Texture2D(source.GraphicsDevice, source.Width, source.Height, false, format);
            copy.SetData(pixels);
            return copy;
        }
    }
}
