/*
 * Holds what a fetcher of one vector tileset needs: the tile level range read into TilesInfo, two
 * pools of reusable memory streams, a quad-key builder and the data and tile sources it reads
 * from. Two tilesets are named, aviation and admin, each with its own info and manifest file
 * names. The constructor takes the source, tileset and file names, a cache capacity and the degree
 * of parallelism.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;

using ProtoBuf;

using Alvatec.Framework;
using Alvatec.Framework.Config;
using Alvatec.Framework.Extensions;

namespace Alvatec.InfiniteRunway
{
    //----------------------------------------------------------------------------
    //
    //  class VectorTileFetcher
    //
    //----------------------------------------------------------------------------
    public class VectorTileFetcher
	{
        /// <summary>
        /// Protobuf layout of the tileset's level range. The member numbers are the wire tags, so
        /// changing them stops existing data from being read into the right fields.
        /// </summary>
        [ProtoContract]
        public struct TilesInfo
        {
            [ProtoMember(1)]
            public int MinTileLevel;
            [ProtoMember(2)]
            public int MaxTileLevel;
            [ProtoMember(3)]
            public int TileLevelIncrement;
        }

        /// <summary>
        /// Each tileset is paired with its info and manifest file names. The admin ones differ from
        /// the aviation ones only by the "_admin" suffix.
        /// </summary>
        public static readonly string AVIATION_TILESET_NAME = "aviation";
        public static readonly string AVIATION_TILES_INFO_FILENAME = "_tiles_info";
        public static readonly string AVIATION_TILES_MANIFEST_FILENAME = "_tiles_manifest";

        public static readonly string ADMIN_TILESET_NAME = "admin";
        public static readonly string ADMIN_TILES_INFO_FILENAME = "_tiles_info_admin";
        public static readonly string ADMIN_TILES_MANIFEST_FILENAME = "_tiles_manifest_admin";

        public int MinTileLevel { [MethodImpl(MethodImplOptions.NoInlining)] set {} }
        public int MaxTileLevel { [MethodImpl(MethodImplOptions.NoInlining)] set {} }
        public int TileLevelIncrement { [MethodImpl(MethodImplOptions.NoInlining)] set {} }

        /// <summary>
        /// Defaults to 0 here, while the constructor's parameter of the same name defaults to 2.
        /// </summary>
        private int maxDegreeOfParallelism = 0;
        public int MaxDegreeOfParallelism { [MethodImpl(MethodImplOptions.NoInlining)] set {} }

        TilesInfo tilesInfo;

        /// <summary>
        /// BlockingCollection.Take waits while a pool is empty, so a caller that takes a stream
        /// blocks until another stream is added back.
        /// </summary>
        BlockingCollection<MemoryStream> inputMemoryStreamPool;
        BlockingCollection<MemoryStream> outputMemoryStreamPool;
        /// <summary>
        /// Static, so every VectorTileFetcher instance shares this one builder.
        /// </summary>
        private static StringBuilder quadKeyBuilder;

        DatabaseFilesystem dataSource;
        TileSource tileSource;
        string tileSet;
        string manifestFileName;

        /// <summary>
        /// If they are not given, cacheCapacity is 100 and maxDegreeOfParallelism is 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VectorTileFetcher(DatabaseFilesystem dataSource, TileSource tileSource, string tileSet, string manifestFileName, string metadataFileName, int cacheCapacity = 100, int maxDegreeOfParallelism = 2)
        {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddAllPoints(ref VectorTile tile, int layerId, int level, List<Vector2D> target)
        {}
    }
}
