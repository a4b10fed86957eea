/*
 * Tracks which vector tiles are visible and asks a subclass to fetch their data, while remembering
 * a capped set of invalid tiles that are never requested. AddVisibleTiles maps each key to an
 * ancestor at a level the fetcher serves, skips duplicates and invalid keys, and fetches the rest.
 * LoadTiles checks four tiles in order and stops at the first one that is not available. Invalid
 * keys are kept in a HashQueue, a dictionary-indexed linked list that keeps recently touched keys
 * at the front and drops keys from the back when full.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    abstract class VectorTilesManager : ITileCallback
    {
        protected VectorTileFetcher tileSampler;

        /// <summary>
        /// Because Contains also moves a key to the front, keys that keep being checked stay here,
        /// while the least recently touched key is evicted and becomes fetchable again.
        /// </summary>
        private HashQueue<TileKey> invalidTiles;

        protected List<TileKey> visibleTiles;

        public class HashQueue<T>
        {
            /// <summary>
            /// Maps each item to its list node, so lookup and the move to the front need no list
            /// search.
            /// </summary>
            private Dictionary<T, LinkedListNode<T>> dict;
            private LinkedList<T> queue;
            private int limit;

            public HashQueue()
            {
                dict = new Dictionary<T, LinkedListNode<T>>();
                queue = new LinkedList<T>();
                limit = int.MaxValue;
            }

            public HashQueue(int limit)
            {
                dict = new Dictionary<T, LinkedListNode<T>>();
                queue = new LinkedList<T>();
                this.limit = limit;
            }

            public bool TryAdd(T item)
            {
                lock (queue)
                {
                    bool res = bringUp(item);
                    if (res)
                    {
                        // An existing item is only moved to the front, never added twice.
                        return false;
                    }

                    // Evicting before the insert keeps the count at or below limit.
                    while (queue.Count >= limit)
                    {
                        dict.Remove(queue.Last.Value);
                        queue.RemoveLast();
                    }

                    LinkedListNode<T> node = queue.AddFirst(item);
                    dict.Add(item, node);
                    return true;
                }
            }

            /// <summary>
            /// This also refreshes the item's position, so a lookup delays its eviction.
            /// </summary>
            public bool Contains(T item)
            {
                lock (queue)
                {
                    return bringUp(item);
                }
            }

            public bool BringUp(T item)
            {
                lock (queue)
                {
                    return bringUp(item);
                }
            }

            private bool bringUp(T item)
            {
                LinkedListNode<T> v;
                if (!dict.TryGetValue(item, out v))
                {
                    return false;
                }

                queue.Remove(v);
                queue.AddFirst(v);

                return true;
            }
        }

        public VectorTilesManager(VectorTileFetcher tileSampler, int maxInvalidTilesCount)
        {
            invalidTiles = new HashQueue<TileKey>(maxInvalidTilesCount);

            this.tileSampler = tileSampler;

            visibleTiles = new List<TileKey>();
        }

        public abstract bool IsReady();

        public void Invalidate(TileKey key)
        {
            invalidTiles.TryAdd(key);
        }

        public void AddVisibleTiles(List<TileKey> tiles)
        {
            int tileLevelIncrement = tileSampler.TileLevelIncrement;
            // Example: MinTileLevel 2 and increment 3 give offset 2, so accepted levels are 2, 5,
            // 8 and so on.
            int tileLevelOffset = tileSampler.MinTileLevel % tileLevelIncrement;

            visibleTiles.Clear();
            foreach (TileKey key in tiles)
            {
                if (key.Level >= tileSampler.MinTileLevel)
                {
                    TileKey k = key;
                    // Moves to the parent tile by halving X and Y with integer division. With the
                    // example above, a level 7 key becomes a level 6 key and then a level 5 key,
                    // which stops the loop if MaxTileLevel is at least 5.
                    while (k.Level > tileSampler.MaxTileLevel || k.Level % tileLevelIncrement != tileLevelOffset)
                    {
                        k = new TileKey(k.Face, k.Level - 1, k.X / 2, k.Y / 2);
                    }

                    // Several visible keys can map to one ancestor, so only the first one is
                    // fetched.
                    if (invalidTiles.Contains(k) || visibleTiles.Contains(k))
                    {
                        continue;
                    }

                    visibleTiles.Add(k);

                    FetchData(k);
                }
            }
        }

        public bool LoadTiles(TileKey tile1, TileKey tile2, TileKey tile3, TileKey tile4)
        {
            // A tile counts as satisfied if it is outside the level range, is invalid, or
            // FetchData returns true. Short-circuiting means later tiles are not fetched once one
            // fails, and the result is true only if all four pass.
            if (tile1.Level > tileSampler.MaxTileLevel || tile1.Level < tileSampler.MinTileLevel || invalidTiles.Contains(tile1) || FetchData(tile1))
            {
                if (tile2.Level > tileSampler.MaxTileLevel || tile2.Level < tileSampler.MinTileLevel || invalidTiles.Contains(tile2) || FetchData(tile2))
                {
                    if (tile3.Level > tileSampler.MaxTileLevel || tile3.Level < tileSampler.MinTileLevel || invalidTiles.Contains(tile3) || FetchData(tile3))
                    {
                        return tile4.Level > tileSampler.MaxTileLevel || tile4.Level < tileSampler.MinTileLevel || invalidTiles.Contains(tile4) || FetchData(tile4);
                    }
                }
            }

            return false;
        }

        protected abstract bool FetchData(TileKey key);
    }
}
