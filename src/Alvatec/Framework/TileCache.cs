/*
 * Keeps a fixed-capacity least-recently-used cache of tiles keyed by TileKey. Every slot's data
 * array is allocated up front, so reads and writes copy into and out of reused arrays instead of
 * allocating. Slots form a doubly linked list through their Next and Previous indices, with the
 * most recently used slot at the head and the next one to evict at the tail, while a dictionary
 * maps each key to its slot. Read and Write move a slot to the head and Peek leaves the order
 * alone, and all of these work under one lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Alvatec.Framework
{
    public class TileCache<TData, TMetadata>
    {
        /// <summary>
        /// Slots are filled in order from 0 up to Capacity-1 and are then reused through eviction
        /// rather than reallocated.
        /// </summary>
        private TileCacheItem[] pool;
        private Dictionary<TileKey, Int32> poolIndex;
        /// <summary>
        /// Head and tail slot indices of the recency list; -1 in both means the list is empty.
        /// </summary>
        private Int32 poolHead = -1;
        private Int32 poolTail = -1;
        private Object cacheLock = new Object();
        /// <summary>
        /// A one-element buffer per thread for the single-value Read, Peek and Write overloads, so
        /// concurrent callers never share it.
        /// </summary>
        private ThreadLocal<TData[]> scratchDataStorage = new ThreadLocal<TData[]>(() => { return new TData[1]; });

        public Int32 Capacity { get; private set; } = 0;

        public TileCache(Int32 capacity, Int32 tileSize, Func<TData> allocate = null)
        {
            this.Capacity = capacity;
            this.pool = new TileCacheItem[capacity];

            for (Int32 i = 0; i < capacity; i++)
            {
                // Each slot holds tileSize*tileSize elements; for reference types they stay null
                // unless allocate supplies one instance per element.
                TData[] data = new TData[tileSize * tileSize];

                if (allocate != null)
                {
                    for (Int32 j = 0; j < data.Length; j++)
                    {
                        data[j] = allocate();
                    }
                }

                this.pool[i] = new TileCacheItem() { Previous = -1, Next = -1, Data = data };
            }

            this.poolIndex = new Dictionary<TileKey, Int32>(capacity);
        }

        /// <summary>
        /// Resets only the links and the key map, so slot Data and Metadata keep their contents
        /// until a later Write replaces them.
        /// </summary>
        public void Clear()
        {
            lock (this.cacheLock)
            {
                this.poolHead = -1;
                this.poolTail = -1;

                for (Int32 i = 0; i < this.Capacity; i++)
                {
                    this.pool[i].Previous = -1;
                    this.pool[i].Next = -1;
                }

                this.poolIndex.Clear();
            }
        }

        public Int32 Count
        {
            get { return this.poolIndex.Count; }
        }

        public Boolean Read(TileKey key, TData[] data, out TMetadata metadata)
        {
            lock (this.cacheLock)
            {
                Int32 index = 0;

                if (this.poolIndex.TryGetValue(key, out index))
                {
                    if (data != null)
                    {
                        // Copies data.Length elements, so the caller's array must be no longer
                        // than the slot array or Array.Copy throws.
                        Array.Copy(this.pool[index].Data, data, data.Length);
                    }

                    metadata = this.pool[index].Metadata;

                    // A hit makes this slot the most recently used, which moves it furthest from
                    // eviction.
                    this.MoveToHead(index);
                    return true;
                }

                metadata = default(TMetadata);
                return false;
            }
        }

        public Boolean Read(TileKey key, TData[] data)
        {
            TMetadata metadata = default(TMetadata);
            return this.Read(key, data, out metadata);
        }

        public Boolean Read(TileKey key, out TData data)
        {
            TMetadata metadata = default(TMetadata);
            // Reads through the thread's one-element buffer, so this overload returns only the
            // tile's first element.
            TData[] temp = this.scratchDataStorage.Value;

            if (this.Read(key, temp, out metadata))
            {
                data = temp[0];
                return true;
            }
            else
            {
                data = default(TData);
                return false;
            }
        }

        public Boolean Read(TileKey key, out TMetadata metadata)
        {
            return this.Read(key, null, out metadata);
        }

        public void Write(TileKey key, TData[] data, ref TMetadata metadata)
        {
            lock (this.cacheLock)
            {
                Int32 index = 0;

                // For a new key the free slot is the one numbered Count, because slots fill in
                // order and are reused only through eviction.
                if (!this.poolIndex.TryGetValue(key, out index))
                {
                    // Add the item to the cache.

                    index = this.poolIndex.Count;

                    // Cache is full.  Kick something out.

                    if (index == this.Capacity)
                    {
                        // Full cache: the tail slot is taken over and its old key unmapped. For
                        // example, with capacity 3, slots 0, 1 and 2 and tail 1, slot 1 goes to
                        // the new key and its Previous becomes the tail.
                        index = this.poolTail;

                        this.poolIndex.Remove(this.pool[index].Key);
                        this.poolTail = this.pool[index].Previous;

                        // Evicting the only entry, as with capacity 1, empties the list, so the
                        // head is cleared too; MoveToHead then relinks the slot as both head and
                        // tail.
                        if (this.poolTail == -1)
                        {
                            this.poolHead = -1;
                        }

                        if (index != -1)
                        {
                            this.pool[index].Next = -1;
                        }
                    }

                    // Set the tile.

                    this.poolIndex.Add(key, index);
                    this.pool[index].Key = key;
                }

                if (data != null)
                {
                    // With null data only the metadata changes, and the slot's existing data is
                    // left in place.
                    Array.Copy(data, this.pool[index].Data, data.Length);
                }

                this.pool[index].Metadata = metadata;
                this.MoveToHead(index);
            }
        }

        public void Write(TileKey key, TData[] data)
        {
            TMetadata metadata = default(TMetadata);
            this.Write(key, data, ref metadata);
        }

        public void Write(TileKey key, ref TData data)
        {
            TMetadata metadata = default(TMetadata);

            TData[] temp = this.scratchDataStorage.Value;
            // The value passes through the thread's one-element buffer, so only the slot's first
            // element is written.
            temp[0] = data;

            this.Write(key, temp, ref metadata);
        }

        public void Write(TileKey key, TMetadata metadata)
        {
            this.Write(key, null, ref metadata);
        }

        /// <summary>
        /// Does the same lookup and copy as Read but skips MoveToHead, so inspecting an entry does
        /// not change which one is evicted next.
        /// </summary>
        public Boolean Peek(TileKey key, TData[] data, out TMetadata metadata)
        {
            lock (this.cacheLock)
            {
                Int32 index = 0;

                if (this.poolIndex.TryGetValue(key, out index))
                {
                    if (data != null)
                    {
                        Array.Copy(this.pool[index].Data, data, data.Length);
                    }

                    metadata = this.pool[index].Metadata;
                    return true;
                }

                metadata = default(TMetadata);
                return false;
            }
        }

        public Boolean Peek(TileKey key, out TData data)
        {
            TMetadata metadata = default(TMetadata);
            TData[] temp = this.scratchDataStorage.Value;

            if (this.Peek(key, temp, out metadata))
            {
                data = temp[0];
                return true;
            }
            else
            {
                data = default(TData);
                return false;
            }
        }

        /// <summary>
        /// Unlinks the slot by joining its neighbours to each other, then puts it in front of the
        /// old head. Example: with list 2,0,1 (head 2, tail 1) and index 1, slot 0's Next becomes
        /// -1, slot 1 links to 2, the head becomes 1 and the tail falls back to 0, giving 1,2,0.
        /// </summary>
        private void MoveToHead(Int32 index) // MUST be called while 'lock(this.cacheLock)'
        {
            // Do Nothing.

            if ((index == this.poolHead) || (index == -1))
            {
                return;
            }

            // Hole Left

            Int32 temp0 = this.pool[index].Next;

            // Hole Right

            Int32 temp1 = this.pool[index].Previous;

            // Fill Hole Left

            if (temp0 != -1)
            {
                this.pool[temp0].Previous = this.pool[index].Previous;
            }

            // Fill Hole Right

            if (temp1 != -1)
            {
                this.pool[temp1].Next = this.pool[index].Next;
            }

            // Move index to the head.

            this.pool[index].Previous = -1;
            this.pool[index].Next = this.poolHead;

            // Old Head Previous = Index

            if (this.poolHead != -1)
            {
                this.pool[this.poolHead].Previous = index;
            }

            // index becomes the Head.

            this.poolHead = index;

            // poolTail Update

            if (this.poolTail == index)
            {
                this.poolTail = temp1;
            }

            // If the list was empty before this call, the slot just placed is also the tail.
            if (this.poolTail == -1)
            {
                this.poolTail = this.poolHead;
            }
        }

        /// <summary>
        /// One cache slot: its key, preallocated data, metadata and the neighbour indices in the
        /// recency list, with -1 meaning no neighbour.
        /// </summary>
        private struct TileCacheItem
        {
            public TileKey Key;
            public TData[] Data;
            public TMetadata Metadata;
            public Int32 Next;
            public Int32 Previous;

            public override String ToString()
            {
                return "Previous: " + this.Previous + ", Next: " + this.Next;
            }
        }
    }

    /// <summary>
    /// Variant whose metadata is an Int32, for callers that need only tile data.
    /// </summary>
    public class TileCache<TData> : TileCache<TData, Int32>
    {
        public TileCache(Int32 capacity, Int32 tileSize, Func<TData> allocate = null) : base(capacity, tileSize, allocate)
        {
        }
    }
}
