/*
 * Defines the storage contract shared by the tile caches: read, write, touch and clear for tiles
 * keyed by tileset, face, level, x and y. It also provides the dispose pattern, which subclasses
 * extend by overriding Dispose(bool).
 */
using System;

namespace Alvatec.Framework
{
    public abstract class PersistentTileCache : IDisposable
    {
        /// <summary>
        /// Set on the first disposal so that later calls return at once.
        /// </summary>
        bool disposed;

        public abstract bool Read(string tileset, int face, int level, int x, int y, byte[] data, out int count, out string etag, out DateTimeOffset expires);
        public abstract void Write(string tileset, int face, int level, int x, int y, byte[] data, string etag, DateTimeOffset expires);
        public abstract void Touch(string tileset, int face, int level, int x, int y);
        public abstract void Clear();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
        }

        ~PersistentTileCache()
        {
            Dispose(false);
        }
    }

}
