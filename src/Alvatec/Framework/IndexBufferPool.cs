/*
 * Pools index buffers for reuse. Rent takes a best-fit buffer out of a shared free list, and
 * Return puts a buffer back into it. Both hold a lock on that list while they touch it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// Keeps returned index buffers of one element size and usage, and rents out the smallest
    /// that holds the asked number of indices, making a new one when none does.
    /// </summary>
    public class IndexBufferPool
    {
        private readonly GraphicsDevice graphicsDevice;
        private readonly IndexElementSize elementSize;
        private readonly BufferUsage usage;
        private readonly List<IndexBuffer> free = new List<IndexBuffer>();

        public IndexBufferPool(GraphicsDevice graphicsDevice, IndexElementSize elementSize, BufferUsage usage)
        {
            this.graphicsDevice = graphicsDevice;
            this.elementSize = elementSize;
            this.usage = usage;
        }

        public IndexBuffer Rent(int indexCount)
        {
            lock (free)
            {
                int best = -1;
                for (int i = 0; i < free.Count; i++)
                {
                    // Best fit: with free buffers of 600, 1000 and 300 indices and a request for
                    // 500, the 600 is chosen. The strict < keeps the first of two equal sizes.
                    if (free[i].IndexCount >= indexCount && (best < 0 || free[i].IndexCount < free[best].IndexCount))
                    {
                        best = i;
                    }
                }
                if (best >= 0)
                {
                    IndexBuffer buffer = free[best];
                    free.RemoveAt(best);
                    return buffer;
                }
            }
            // Reached only when nothing fits. The new buffer is made outside the lock with exactly
            // the asked count, while a reused buffer may be larger.
            return new IndexBuffer(graphicsDevice, elementSize, indexCount, usage);
        }

        public void Return(IndexBuffer buffer)
        {
            lock (free)
            {
                free.Add(buffer);
            }
        }
    }
}
