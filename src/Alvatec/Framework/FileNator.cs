/*
 * Writes a texture to a stream as PNG or JPEG at the given size through Texture2D's own save
 * methods. Both methods always return true, so any failure surfaces only as an exception from the
 * save call.
 */
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// Writes textures as image files.
    /// </summary>
    public static class FileNator
    {
        public static bool SaveAsPNG(Texture2D texture, Stream stream, int width, int height)
        {
            texture.SaveAsPng(stream, width, height);
            return true;
        }

        public static bool SaveAsJPEG(Texture2D texture, Stream stream, int width, int height)
        {
            texture.SaveAsJpeg(stream, width, height);
            return true;
        }
    }
}
