using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework.Content
{
    /// <summary>
    /// Reads a Texture2D from the ContentManager.
    /// </summary>
    public class Texture2DReader : ContentTypeReader<Texture2D>
    {
		/// <summary>
		/// Shared by every load; Load swaps it for one call and restores it afterwards.
		/// </summary>
		private static int maxTextureSize = 0;
		/// <summary>
		/// Maximum size for loaded textures. DDS files containing textures bigger than this 
		/// size will be downsampled at load time. Zero means no size limit. The default value is zero.
		/// </summary>
		public static int MaxTextureSize { get { return maxTextureSize; } set { maxTextureSize = value; } }

		private static bool mipmap = true;
		/// <summary>
		/// Enable/disable mipmap loading. If disabled, textures with mipmaps will still load,
		/// but only the top mipmap will be loaded. The default value is true.
		/// </summary>
		public static bool MipMap { get { return mipmap; } set { mipmap = value; } }

		internal Texture2DReader() { }

        protected override Texture2D Read(ContentReader reader, Texture2D existingInstance)
        {
            Texture2D texture = null;
            SurfaceFormat format = (SurfaceFormat)reader.ReadInt32();
            int w = reader.ReadInt32();
            int h = reader.ReadInt32();
            int numMips = reader.ReadInt32();
            int mipX = w;
            int mipY = h;
			int mipCount = numMips;

			// Drops top mip levels until the width fits, keeping at least one level. Example: 2048
			// wide, 12 mips, limit 512 gives 512 wide and 10 mips. Only width is checked, and
			// nothing shrinks without mips.
			if (Texture2DReader.MaxTextureSize > 0) {
				while(mipX > Texture2DReader.MaxTextureSize && mipCount > 1)
				{
					mipCount--;
					mipX >>= 1;
					mipY >>= 1;
				}
			}
				
            if (existingInstance == null)
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)reader.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
				texture = new Texture2D(service.GraphicsDevice, mipX, mipY, MipMap && mipCount > 1, format);
            }
            else
            {
                texture = existingInstance;
            }

			bool mipsSet = false;
            int numBytes;
            byte[] data;
			// Every level's bytes are read, even skipped ones, so the stream stays in step for the
			// next content item.
			for (int i = 0; i < numMips; i++)
			{
				numBytes = reader.ReadInt32();
				data = reader.ReadBytes(numBytes);

				int level = w >> i;
				if (level > mipX) {
					continue;
				}
				// With mipmaps off only the first kept level is uploaded and the rest are read and
				// ignored.
				if (MipMap || !mipsSet) {
					// Shifts the level index so the first kept source level lands on level 0 of
					// the smaller texture.
					texture.SetData(i - (numMips - mipCount), null, data, 0, data.Length);
					mipsSet = true;
				}
			}
			return texture;
        }
        
        /// <summary>
        /// Utility method for loading the static texture settings. Setting MaxSize to a positive value means size-limited 
        /// loading will occur for all the textures loaded for the specified contentManager. MipMaps are used by default; 
        /// use the optional "mipmap" parameter to turn them off for the specified texture only.
        /// </summary>
        public static Texture2D Load(ContentManager contentManager, string path, bool mipmap, int maxTextureSize)
        {

            // The settings are static, so they are saved and restored in finally, even when Load
            // throws. Loads on other threads meanwhile would see these values.
            bool oldMipMap = MipMap; int oldMaxSize = MaxTextureSize;

            try { 
				MipMap = mipmap; 
				MaxTextureSize = maxTextureSize;

                return contentManager.Load<Texture2D>(path);

            }
            finally
            {
	            MipMap = oldMipMap; 
	            MaxTextureSize = oldMaxSize;
            }

        }
    }

}
