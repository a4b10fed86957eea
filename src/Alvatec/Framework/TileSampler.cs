/*
 * Samples values from tiled pyramid data. Sample turns latitude/longitude positions into face UVs,
 * expands each into four neighbouring texels, groups these by tile with a Morton-code radix sort,
 * fetches each run's tile through Fetch, and hands the gathered texels to ResolveSamples to blend.
 * Fetch serves tiles from an in-memory TileCache. On a miss it calls the subclass's Load under a
 * per-key lock, so callers missing the same tile at the same time wait and then recheck the cache.
 * Scratch buffers come from pools the constructor fills with MaxDegreeOfParallelism sets, so at
 * most that many Sample calls run at once. Subclasses must implement Load and override
 * LatLonToFaceUV and ResolveSamples.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Alvatec.Framework
{
    public abstract partial class TileSampler<TFetch, TSample, TMetadata>
    {
        #region Variables

        /// <summary>
        /// Elapsed.Ticks are TimeSpan ticks of 100 ns, so FetchTime is reported in those units.
        /// </summary>
        private Stopwatch stopwatch = Stopwatch.StartNew();
        private TileCache<TFetch, TMetadata> tileCache;
        /// <summary>
        /// Holds a lock object for each tile key while it is being loaded; Fetch removes the entry
        /// after each attempt.
        /// </summary>
        private ConcurrentDictionary<TileKey, object> locks = new ConcurrentDictionary<TileKey, object>();

        /// <summary>
        /// These counters are updated with Interlocked because Fetch runs on several threads at
        /// once.
        /// </summary>
        private long cacheHitCount;
        private long cacheMissCount;
        private long fetchTime;
        private long fetchCount;

        #endregion

        #region Properties

        public int TileSize { get; private set; }
        public int TileCacheCapacity { get; private set; }
        public int MaxDegreeOfParallelism { get; private set; }
        public int MaximumLevel { get; protected set; }
        public TFetch FillData { get; set; }
        public TFetch NoData { get; set; }
        /// <summary>
        /// Written into every sample whose texels include one from a tile that could not be
        /// fetched.
        /// </summary>
        public TSample FallbackData { get; set; }
        public bool HasNoData { get; set; }
        public long CacheHitCount { get { return cacheHitCount; } }
        public long CacheMissCount { get { return cacheMissCount; } }
        public long FetchTime { get { return fetchTime; } }
        public long FetchCount { get { return fetchCount; } }

        #endregion

        #region Constructors

        /// <summary>
        /// maxSampleCount bounds the count passed to Sample. Each sample needs four multisamples,
        /// and the XY buffers hold two ints per multisample, hence the sizes *4 and *4*2 below.
        /// </summary>
        public TileSampler(int tileSize, int tileCacheCapacity, int maxSampleCount, int maxDegreeOfParallelism = 2)
        {
            TileSize = tileSize;
            TileCacheCapacity = tileCacheCapacity;
            MaxDegreeOfParallelism = maxDegreeOfParallelism;

            NoData = default(TFetch);

            tileCache = new TileCache<TFetch, TMetadata>(tileCacheCapacity, tileSize, null);

            // Each pool is bounded to maxDegreeOfParallelism and filled below, so Take in Sample
            // blocks once every buffer set is lent out.
            fetchBufferPool = new BlockingCollection<TFetch[]>(maxDegreeOfParallelism);
            sampleBufferPool = new BlockingCollection<TSample[]>(maxDegreeOfParallelism);
            sampleFaceBufferPool = new BlockingCollection<Int32[]>(maxDegreeOfParallelism);
            dxdyBufferPool = new BlockingCollection<double[]>(maxDegreeOfParallelism);
            multisampleTileMortonCodeBufferPool = new BlockingCollection<uint[]>(maxDegreeOfParallelism);
            multisampleIndexBufferPool = new BlockingCollection<int[]>(maxDegreeOfParallelism);
            multisampleBufferPool = new BlockingCollection<TFetch[]>(maxDegreeOfParallelism);
            sortedMultisampleBufferPool = new BlockingCollection<TFetch[]>(maxDegreeOfParallelism);
            multisampleXYBufferPool = new BlockingCollection<int[]>(maxDegreeOfParallelism);
            sortedMultisampleXYBufferPool = new BlockingCollection<int[]>(maxDegreeOfParallelism);

            for (int i = 0; i < maxDegreeOfParallelism; i++)
            {
                // Holds one whole tile, read row-major as ty * TileSize + tx in Sample.
                fetchBufferPool.Add(new TFetch[tileSize * tileSize]);
                sampleBufferPool.Add(new TSample[maxSampleCount]);
                sampleFaceBufferPool.Add(new Int32[maxSampleCount]);
                dxdyBufferPool.Add(new double[maxSampleCount * 2]);
                multisampleTileMortonCodeBufferPool.Add(new uint[maxSampleCount * 4]);
                multisampleIndexBufferPool.Add(new int[maxSampleCount * 4]);
                multisampleBufferPool.Add(new TFetch[maxSampleCount * 4]);
                sortedMultisampleBufferPool.Add(new TFetch[maxSampleCount * 4]);
                multisampleXYBufferPool.Add(new Int32[maxSampleCount * 4 * 2]);
                sortedMultisampleXYBufferPool.Add(new Int32[maxSampleCount * 4 * 2]);
            }

            // The range and radix-sort scratch arrays are per thread rather than pooled; each
            // thread allocates its own on first use.
            tlRanges = new ThreadLocal<Range[]>(() => new Range[maxSampleCount * 4]);

            radixSortTmpKeys = new ThreadLocal<uint[]>(() => new uint[maxSampleCount * 4]);
            radixSortTmpItems = new ThreadLocal<Int32[]>(() => new Int32[maxSampleCount * 4]);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns true when tileData holds the tile, whether from the cache or from Load. It
        /// returns false only when Load fails, and then nothing is cached. Every call, hit or miss,
        /// adds its elapsed ticks to FetchTime and one to FetchCount.
        /// </summary>
        public bool Fetch(TileKey tileKey, TFetch[] tileData, out TMetadata tileMetadata)
        {
            long startTicks = this.stopwatch.Elapsed.Ticks;

            if (!tileCache.Read(tileKey, tileData, out tileMetadata))
            {
                /*
                 Double-locking to help optimize for non-contention.
                 */

                lock (locks.GetOrAdd(tileKey, new object()))
                {
                    try
                    {
                        // Rechecked under the lock because the thread that held it may have just
                        // loaded and cached this tile; that case counts as a hit.
                        if (!tileCache.Read(tileKey, tileData, out tileMetadata))
                        {
                            Interlocked.Increment(ref cacheMissCount);

                            // Load fills tileData and may update tileMetadata; the result is
                            // written to the cache only when Load succeeds.
                            if (!Load(tileKey, tileData, ref tileMetadata))
                            {
                                Interlocked.Add(ref this.fetchTime, this.stopwatch.Elapsed.Ticks - startTicks);
                                Interlocked.Increment(ref this.fetchCount);

                                return false;
                            }
                            else
                            {
                                tileCache.Write(tileKey, tileData, ref tileMetadata);
                            }
                        }
                        else
                        {
                            Interlocked.Increment(ref this.cacheHitCount);
                        }

                    }
                    finally
                    {
                        // Remove this tilekey's lock record. New attempts to acquire this resource will then fail at the cache.
                        object obj;
                        this.locks.TryRemove(tileKey, out obj);
                    }
                }
            }
            else
            {
                Interlocked.Increment(ref this.cacheHitCount);
            }

            Interlocked.Add(ref this.fetchTime, this.stopwatch.Elapsed.Ticks - startTicks);
            Interlocked.Increment(ref this.fetchCount);

            return true;
        }

        /// <summary>
        /// Same as the three-argument Fetch, but discards the tile metadata.
        /// </summary>
        public bool Fetch(TileKey tileKey, TFetch[] tileData)
        {
            TMetadata tileMetadata;
            return Fetch(tileKey, tileData, out tileMetadata);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Subclasses fill tileData with TileSize*TileSize values for the key. Returning false
        /// makes Fetch report failure, and Sample then tries the fallback sampler.
        /// </summary>
        protected abstract bool Load(TileKey tileKey, TFetch[] tileData, ref TMetadata tileMetadata);

        /// <summary>
        /// The default throws, so Sample cannot work unless this is overridden. An override writes
        /// one face and one u,v pair per sample. Sample multiplies u and v by the level's width and
        /// height, so 1 spans the whole face.
        /// </summary>
        protected virtual void LatLonToFaceUV(double[] latlon, Int32[] face, double[] uv, Int32 sampleCount)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Receives four texels per sample, in the order noted in Sample, and each sample's
        /// fractional x,y offsets in dxdy. The default throws.
        /// </summary>
        protected virtual void ResolveSamples(TFetch[] multisamples, double[] dxdy, TSample[] samples, Int32 sampleCount)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// The grid is square and doubles with each level: TileSize 256 at level 3 gives 256
        /// &lt;&lt; 3 = 2048 pixels a side.
        /// </summary>
        protected virtual void LevelSizeInPixels(Int32 level, out Int32 width, out Int32 height)
        {
            width = height = TileSize << level;
        }

        #endregion

        #region Radix Sorting

        /// <summary>
        /// A run of sorted multisamples that share one tile: Offset is its first position in the
        /// sorted items array, and Count is its length.
        /// </summary>
        struct Range
        {
            public Int32 Offset;
            public Int32 Count;
        }

        #endregion


        #region Buffers

        private BlockingCollection<TFetch[]> fetchBufferPool;
        private BlockingCollection<TSample[]> sampleBufferPool;
        private BlockingCollection<Int32[]> sampleFaceBufferPool;
        private BlockingCollection<double[]> dxdyBufferPool;
        private BlockingCollection<Int32[]> multisampleIndexBufferPool;
        private BlockingCollection<Int32[]> multisampleXYBufferPool;
        private BlockingCollection<Int32[]> sortedMultisampleXYBufferPool;
        private BlockingCollection<TFetch[]> sortedMultisampleBufferPool;
        private BlockingCollection<TFetch[]> multisampleBufferPool;
        private BlockingCollection<uint[]> multisampleTileMortonCodeBufferPool;

        private ThreadLocal<uint[]> radixSortTmpKeys;
        private ThreadLocal<Int32[]> radixSortTmpItems;
        private ThreadLocal<Range[]> tlRanges;

        #endregion

        #region Fallback source

        /// <summary>
        /// Sample asks this sampler, with the same key, only when this sampler's own Fetch fails.
        /// It carries object metadata, hence the two-parameter type.
        /// </summary>
        public TileSampler<TFetch, TSample> FallbackTileSampler = null;

        #endregion

        #region Sample

        /// <summary>
        /// Samples every element of samples, so latlon must hold two values for each element.
        /// </summary>
        public bool Sample(int level, double[] latlon, TSample[] samples)
        {
            return Sample(level, latlon, samples, samples.Length);
        }

        /// <summary>
        /// Samples count positions (latlon pairs) at a level: each reads its four neighbouring texels
        /// on the level's pixel grid (texel centres at +0.5), grouped so each tile is fetched once,
        /// and ResolveSamples blends them. A tile that neither this sampler nor the fallback sampler
        /// can fetch gives FallbackData to its samples, and the call returns false.
        /// </summary>
        public bool Sample(int level, double[] latlon, TSample[] samples, int count)
        {
            // Takes one buffer from each pool; this blocks while MaxDegreeOfParallelism calls are
            // already running.
            var fetchBuffer = fetchBufferPool.Take();
            var faces = sampleFaceBufferPool.Take();
            var dxdy = dxdyBufferPool.Take();
            var keys = multisampleTileMortonCodeBufferPool.Take();
            var items = multisampleIndexBufferPool.Take();
            var multisamples = multisampleBufferPool.Take();
            var pixelXY = multisampleXYBufferPool.Take();
            var tileXY = sortedMultisampleXYBufferPool.Take();
            // Cleared as soon as any tile fails, and returned to the caller.
            bool complete = true;
            try
            {
                // dxdy first receives u,v per sample and is then overwritten in place with the
                // bilinear fractions.
                LatLonToFaceUV(latlon, faces, dxdy, count);
                LevelSizeInPixels(level, out int width, out int height);

                for (int i = 0; i < count; i++)
                {
                    // Subtracting half a texel puts texel centres on integers. For example, u =
                    // 0.5 at width 2048 gives x = 1023.5, x0 = 1023 and a fraction of 0.5, so
                    // texels 1023 and 1024 are blended; with TileSize 256 these lie in tiles 3 and
                    // 4.
                    double x = dxdy[i * 2 + 0] * width - 0.5;
                    double y = dxdy[i * 2 + 1] * height - 0.5;
                    int x0 = (int)Math.Floor(x);
                    int y0 = (int)Math.Floor(y);
                    dxdy[i * 2 + 0] = x - x0;
                    dxdy[i * 2 + 1] = y - y0;

                    // Order matches ResolveSamples: (x0, y0), (x1, y0), (x0, y1), (x1, y1); the face edge clamps.
                    for (int k = 0; k < 4; k++)
                    {
                        int m = i * 4 + k;
                        // At u = 0, x0 is -1, which clamps to 0, so both x texels become column 0.
                        int px = Math.Clamp(x0 + (k & 1), 0, width - 1);
                        int py = Math.Clamp(y0 + (k >> 1), 0, height - 1);
                        pixelXY[m * 2 + 0] = px;
                        pixelXY[m * 2 + 1] = py;
                        tileXY[m * 2 + 0] = px / TileSize;
                        tileXY[m * 2 + 1] = py / TileSize;
                        // items starts as the identity, so after sorting it lists multisample
                        // indices in tile order.
                        items[m] = m;
                    }
                }

                int multisampleCount = count * 4;
                // Only tile coordinates are encoded; pixel coordinates stay in pixelXY, indexed by
                // the unsorted multisample number m.
                SpaceFillingCurve.MortonEncode(tileXY, keys, multisampleCount);
                // Sorts the keys and carries items along with them; the temporary arrays belong to
                // the current thread.
                RadixSort(keys, radixSortTmpKeys.Value, items, radixSortTmpItems.Value, multisampleCount);

                // Runs of the same tile; the Morton code keeps 16 bits an axis and no face, so runs split on the exact tile.
                var ranges = tlRanges.Value;
                int rangeCount = 0;
                for (int j = 0; j < multisampleCount; j++)
                {
                    int m = items[j];
                    int p = j > 0 ? items[j - 1] : -1;
                    // A run starts at the first entry and wherever the face or tile differs from
                    // the previous sorted entry. Equal keys from different faces can interleave,
                    // which splits one tile into several runs that each fetch it.
                    if (p < 0 || faces[m / 4] != faces[p / 4] || tileXY[m * 2] != tileXY[p * 2] || tileXY[m * 2 + 1] != tileXY[p * 2 + 1])
                        ranges[rangeCount++] = new Range { Offset = j, Count = 0 };
                    ranges[rangeCount - 1].Count++;
                }

                for (int r = 0; r < rangeCount; r++)
                {
                    // The run's first multisample supplies the tile key, since every multisample
                    // in the run shares its face and tile.
                    int first = items[ranges[r].Offset];
                    var tileKey = new TileKey(faces[first / 4], level, tileXY[first * 2], tileXY[first * 2 + 1]);
                    bool fetched = Fetch(tileKey, fetchBuffer) || (FallbackTileSampler != null && FallbackTileSampler.Fetch(tileKey, fetchBuffer));
                    for (int j = ranges[r].Offset; j < ranges[r].Offset + ranges[r].Count; j++)
                    {
                        int m = items[j];
                        if (fetched)
                        {
                            // Converts a level pixel to an offset inside the tile: pixel 1024 in
                            // tile 4 of size 256 is column 0.
                            int tx = pixelXY[m * 2 + 0] - tileKey.X * TileSize;
                            int ty = pixelXY[m * 2 + 1] - tileKey.Y * TileSize;
                            multisamples[m] = fetchBuffer[ty * TileSize + tx];
                        }
                        else
                        {
                            multisamples[m] = default(TFetch);
                            // Marks the multisample failed; its tile was read at the start of its run.
                            tileXY[m * 2] = -1;
                            complete = false;
                        }
                    }
                }

                // ResolveSamples runs on every sample, including failed ones that got default
                // texels; their results are replaced just below.
                ResolveSamples(multisamples, dxdy, samples, count);

                if (!complete)
                    for (int m = 0; m < multisampleCount; m++)
                        if (tileXY[m * 2] == -1)
                            samples[m / 4] = FallbackData;

                return complete;
            }
            finally
            {
                // Buffers are returned in finally so that an exception cannot drain a pool and
                // leave later Sample calls blocked in Take.
                fetchBufferPool.Add(fetchBuffer);
                sampleFaceBufferPool.Add(faces);
                dxdyBufferPool.Add(dxdy);
                multisampleTileMortonCodeBufferPool.Add(keys);
                multisampleIndexBufferPool.Add(items);
                multisampleBufferPool.Add(multisamples);
                multisampleXYBufferPool.Add(pixelXY);
                sortedMultisampleXYBufferPool.Add(tileXY);
            }
        }

        #endregion

        #region Radix Sort

        /// <summary>
        /// LSD radix sort on 11-bit digits, using three passes to cover all 32 key bits and moving
        /// items along with their keys. It stops early when a counting pass finds the whole key
        /// array already ascending. Each scatter keeps equal digits in input order, which later
        /// passes rely on. The result ends up in keys and items; tmpKeys and tmpItems must hold
        /// size entries.
        /// </summary>
        public unsafe static void RadixSort2(uint[] keys, uint[] tmpKeys, int[] items, int[] tmpItems, int size)
        {
            fixed (uint* ptrKeys = keys, tmpKeysPtr = tmpKeys)
            fixed (int* itemsPtr = items, tmpItemsPtr = tmpItems)
            {
                uint* keysPtr = ptrKeys;

                uint* pTmpKeysPtr = tmpKeysPtr;

                int* pItemsPtr = itemsPtr;
                int* pTmpItemsPtr = tmpItemsPtr;

                // One counter for each of the 2048 possible 11-bit digit values, allocated on the
                // stack.
                uint* bins = stackalloc uint[2048];

                ushort bitOffset = 0;

                int pass;

                for (pass = 0; pass < 3; pass++)
                {
                    //zero bins
                    for (int cnt = 0; cnt < 2048; cnt++) bins[cnt] = 0;


                    bool sorted = true;

                    uint prevKey = *keysPtr;
                    uint bin = prevKey;

                    for (var i = 0; i < size; i++)
                    {
                        bin = *(keysPtr + i);

                        // Counts digit frequencies and, in the same walk, checks whether the whole
                        // keys are already in ascending order.
                        var key = (bin >> bitOffset) & (2048 - 1);
                        *(bins + key) = *(bins + key) + 1;

                        sorted &= prevKey <= bin;
                        prevKey = bin;
                    }

                    if (sorted)
                        break;


                    // prefix sum
                    uint sum = 0;
                    // Turns the counts into exclusive start offsets; for example, counts 2, 1, 3
                    // become 0, 2, 3.
                    for (uint cnt = 0; cnt < 2048; cnt++)
                    {
                        var res = *(bins + cnt);
                        *(bins + cnt) = sum;
                        sum += res;
                    }

                    // sort
                    for (uint i = 0; i < size; i++)
                    {
                        bin = *(keysPtr + i);
                        uint bin2 = (bin >> bitOffset) & (2048 - 1);
                        uint address;


                        *(bins + bin2) = *(bins + bin2) + 1;

                        // Incrementing first and then subtracting one yields the slot the offset
                        // held before, so each bucket fills upward in input order.
                        address = *(bins + bin2) - 1;

                        // Store sorted entry
                        *(pTmpKeysPtr + address) = bin;
                        *(pTmpItemsPtr + address) = *(pItemsPtr + i);

                    }

                    // swap buffer pointers
                    uint* pTmp = pTmpKeysPtr;
                    // After the swap, keysPtr points at the latest data for the next pass.
                    pTmpKeysPtr = keysPtr;
                    keysPtr = pTmp;

                    int* pIntTmp = pTmpItemsPtr;
                    pTmpItemsPtr = pItemsPtr;
                    pItemsPtr = pIntTmp;

                    //next pass
                    bitOffset += 11;
                }

                // make sure data is in correct buffers
                if ((pass & 1) != 0)
                {
                    // After an odd number of completed passes the data sits in the temporary
                    // arrays and is copied back. This happens after three full passes, or after an
                    // early stop following one pass.
                    for (uint i = 0; i < size; i++)
                    {
                        *(pTmpKeysPtr + i) = *(keysPtr + i);
                        *(pTmpItemsPtr + i) = *(pItemsPtr + i);
                    }
                }
            }


        }

        /// <summary>
        /// The same LSD scheme with 8-bit digits, four passes and no early exit. Because the pass
        /// count is even, the sorted keys and items end up back in keys and items without a copy.
        /// For keys 3, 1, 2, the first pass gives digit 1 offset 0, digit 2 offset 1 and digit 3
        /// offset 2, producing 1, 2, 3; the later passes see only zero digits and keep that order.
        /// </summary>
        public unsafe static void RadixSort(uint[] keys, uint[] tmpKeys, int[] items, int[] tmpItems, int size)
        {
            // stackalloc memory has no guaranteed initial content here, so bins is cleared
            // before the first pass as well as after each pass.
            int* bins = stackalloc int[256];
            for (int b = 0; b < 256; b++) bins[b] = 0;
            int* prefix_sum = stackalloc int[256];

            fixed (uint* ptrKeys = keys, tmpKeysPtr = tmpKeys)
            fixed (int* itemsPtr = items, tmpItemsPtr = tmpItems)
            {
                uint* pKeysPtr = ptrKeys;
                uint* pTmpKeysPtr = tmpKeysPtr;

                int* pItemsPtr = itemsPtr;
                int* pTmpItemsPtr = tmpItemsPtr;

                // 4 passes
                for (int cnt = 0; cnt < 4; cnt++)
                {
                    int bitOffset = cnt * 8;

                    for (int i = 0; i < size; i++)
                    {
                        bins[(pKeysPtr[i] >> bitOffset) & 0xff]++;
                    }

                    // prefix sum
                    prefix_sum[0] = 0;
                    // Exclusive prefix sum: each digit's start is the total count of all smaller
                    // digits.
                    for (int cnt1 = 1; cnt1 < 256; cnt1++)
                    {
                        prefix_sum[cnt1] = prefix_sum[cnt1 - 1] + bins[cnt1 - 1];
                    }

                    // sort
                    for (int i = 0; i < size; i++)
                    {
                        var bin = pKeysPtr[i];
                        // The post-increment hands out consecutive slots within each bucket in
                        // input order, which keeps the sort stable.
                        var address = (int)prefix_sum[(bin >> bitOffset) & 0xff]++;
                        // Store sorted entry
                        pTmpKeysPtr[address] = bin;
                        pTmpItemsPtr[address] = pItemsPtr[i];

                    }

                    // swap buffer pointers
                    uint* pTmp = pTmpKeysPtr;
                    pTmpKeysPtr = pKeysPtr;
                    pKeysPtr = pTmp;

                    int* pIntTmp = pTmpItemsPtr;
                    pTmpItemsPtr = pItemsPtr;
                    pItemsPtr = pIntTmp;

                    // clear for next pass
                    for (int cnt1 = 0; cnt1 < 256; cnt1++) bins[cnt1] = 0;
                }
            }


        }

        #endregion
    }

    /// <summary>
    /// A convenience form with object metadata, used as the type of FallbackTileSampler.
    /// </summary>
    public abstract class TileSampler<TFetch, TSample> : TileSampler<TFetch, TSample, object>
    {
        public TileSampler(int tileSize, int tileCacheCapacity, int maxSampleCount, int maxDegreeOfParallelism = 2) : base(tileSize, tileCacheCapacity, maxSampleCount, maxDegreeOfParallelism) { }
    }

}
