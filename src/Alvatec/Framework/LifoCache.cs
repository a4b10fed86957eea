/*
 * Keeps at most maxItemCount entries, evicting the key that was added or read longest ago. A
 * dictionary holds values while a list orders keys from oldest to newest; adds and reads take a
 * lock on the dictionary and keep both in step.
 */
using System.Collections.Generic;

namespace Alvatec.Framework
{
    public class LifoCache<K,V>
    {
        private List<K> keysFifo;
        private Dictionary<K, V> cache;
        private int maxItemCount;

        public LifoCache(int maxItemCount)
        {
            this.maxItemCount = maxItemCount;
            // Room for one extra key, since a new key is appended before the oldest is trimmed.
            keysFifo = new List<K>(maxItemCount + 1);
            cache = new Dictionary<K, V>(maxItemCount);
        }

        public void AddToCache(K key, V item)
        {
            lock (cache)
            {
                if (cache.ContainsKey(key))
                {
                    // An existing key keeps its old value and position.
                    return;
                }
                keysFifo.Add(key);
                cache.Add(key, item);
                if (keysFifo.Count > maxItemCount)
                {
                    key = keysFifo[0];
                    keysFifo.RemoveAt(0);
                    item = cache[key];
                    cache.Remove(key);
                }
            }
        }

        public bool ContainsKey(K key)
        {
            return cache.ContainsKey(key);
        }

        public bool Get(K key, out V item)
        {
            lock(cache)
            {
                item = default(V);
                if(!cache.ContainsKey(key))
                {
                    return false;
                }
                item = cache[key];
                keysFifo.Remove(key);
                keysFifo.Add(key);
                return true;
            }
        }
    }
}
