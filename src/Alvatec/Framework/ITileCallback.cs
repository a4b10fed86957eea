/*
 * Callback contract that receives visible tile lists, loads four given tiles at once, and reports
 * readiness.
 */
using System.Collections.Generic;
using Alvatec.Framework;

namespace Alvatec.Framework
{
    public interface ITileCallback
    {
        void AddVisibleTiles(List<TileKey> visibleTiles);

        bool LoadTiles(TileKey tile1, TileKey tile2, TileKey tile3, TileKey tile4);

        bool IsReady();
    }
}
