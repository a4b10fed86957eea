using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// Keeps returned vertex buffers of one vertex type and usage, and rents out the smallest
    /// that holds the asked number of vertices, making a new one when none does.
    /// </summary>
    public class VertexBufferPool<T> where T : struct, IVertexType
    {
        private readonly GraphicsDevice graphicsDevice;
        private readonly BufferUsage usage;
        private readonly List<VertexBuffer> free = new List<VertexBuffer>();

        public VertexBufferPool(GraphicsDevice graphicsDevice, BufferUsage usage)
        {
            this.graphicsDevice = graphicsDevice;
            this.usage = usage;
        }

        public VertexBuffer Rent(int vertexCount)
        {
            lock (free)
            {
                int best = -1;
                for (int i = 0; i < free.Count; i++)
                {
                    if (free[i].VertexCount >= vertexCount && (best < 0 || free[i].VertexCount < free[best].VertexCount))
                    {
                        best = i;
                    }
                }
                if (best >= 0)
                {
                    VertexBuffer buffer = free[best];
                    free.RemoveAt(best);
                    return buffer;
                }
            }
            return new VertexBuffer(graphicsDevice, typeof(T), vertexCount, usage);
        }

        public void Return(VertexBuffer buffer)
        {
            lock (free)
            {
                free.Add(buffer);
            }
        }
    }
}
