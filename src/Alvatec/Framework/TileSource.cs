/*
 * Abstract base for tile loaders. Each subclass implements Load into a MemoryStream and shares the
 * SqliteTileCache passed to the constructor, which ClearCache empties.
 */
using System.IO;

namespace Alvatec.Framework
{
	/// <summary>
	/// Base class for sources that load tile data.
	/// </summary>
	public abstract class TileSource
	{
        protected SqliteTileCache tileCache;

		public abstract TileSourceResponseCode Load(string tileset, TileKey tileKey, MemoryStream tileData, out int tileDataByteCount, bool noCache = false);

		public TileSource(SqliteTileCache tileCache)
		{
            this.tileCache = tileCache;
        }

        public void ClearCache()
        {
            tileCache.Clear();
        }
    }
}
