using System.Collections.Generic;

namespace Alvatec.Framework {
	// An index pool that uses Least Recently Used (LRU) as an eviction policy.
	public class LruIndexPool<TKey> {
		public int Capacity {
			get;
			private set;
		}

		private int poolHead = -1;
		private int poolTail = -1;

		/// <summary>
		/// A doubly linked list held in an array: the head is the most recent, the tail the next to
		/// evict, and -1 ends the list.
		/// </summary>
		private Item[] pool;
		private Dictionary<TKey, int> poolIndex;

		public LruIndexPool(int capacity) {
			Capacity = capacity;

			pool = new Item[capacity];
			poolIndex = new Dictionary<TKey, int>(capacity);

			Clear();
		}

		public void Clear() {
			lock(poolIndex) {
				poolHead = -1;
				poolTail = -1;

				for(int i = 0; i < Capacity; i++) {
					pool[i].Previous = -1;
					pool[i].Next = -1;
				}

				poolIndex.Clear();
			}
		}

		public int Count {
			get {
				return poolIndex.Count;
			}
		}

		// If the key exists, mark it as active and return its index. If not, return false.
		public bool Touch(TKey key, out int index) {
			lock(poolIndex) {
				if(poolIndex.TryGetValue(key, out index)) {
					MoveToHead(index);
					return true;
				}
				return false;
			}
		}

		// If the key exists in the index pool, mark it as active and return its index. Otherwise, evict the
		// least recently active key and return that index.
		public int Get(TKey key) {
			lock(poolIndex) {
				int index = 0;
				if(!poolIndex.TryGetValue(key, out index)) {
					// Until the pool is full, slots are handed out in order 0, 1, 2 and so on, as
					// keys are never removed on their own.
					index = poolIndex.Count;
					if(index == Capacity) {
						// Evict the tail of the list
						index = poolTail;
						poolIndex.Remove(pool[index].Key);

						// Moving the tail back one makes the slot before the evicted one the new
						// tail.
						poolTail = pool[index].Previous;
						if(poolTail == -1)
							poolTail = index;

						if(index != -1)
							pool[index].Next = -1;
					}
					poolIndex.Add(key, index);
					pool[index].Key = key;
				}

				MoveToHead(index);
				return index;
			}
		}
		
		// Return index if it exists in the index, or return -1.
		public int IndexOf(TKey key) {
			lock(poolIndex) {
				int index = 0;
				if(!poolIndex.TryGetValue(key, out index)) {
					index = -1;
				}
				return index;
			}
		}

		private void MoveToHead(int index) {
			// This method optimized for when the index is already at the head of the list.
			if(index == poolHead || index == -1)
				return;

			int previous = pool[index].Previous;
			int next = pool[index].Next;

			if(next != -1)
				pool[next].Previous = pool[index].Previous;

			if(previous != -1)
				pool[previous].Next = pool[index].Next;

			pool[index].Previous = -1;
			pool[index].Next = poolHead;

			if(poolHead != -1)
				pool[poolHead].Previous = index;

			poolHead = index;

			if(poolTail == index)
				poolTail = previous;

			// Covers the first insert, when the list is empty and the new head is also the tail.
			if(poolTail == -1)
				poolTail = poolHead;
		}

		private struct Item {
			public TKey Key;
			public int Next;
			public int Previous;

			public override string ToString () { return string.Format ("Previous: {0}, Next: {1}", Previous, Next); }
		}
	}
}
