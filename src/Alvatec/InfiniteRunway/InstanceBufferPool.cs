/*
 * Hands out dynamic vertex buffers for instance data, with a separate slot list and count for each
 * of two frames. Clear must run before the first GetBuffer, because it creates the collections;
 * later calls only reset the counts. Each GetBuffer call takes the next slot of the given frame
 * and also returns a cached declaration combining the caller's elements with the instance
 * elements.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
	public class InstanceBufferPool
	{
		Dictionary<int, VertexDeclaration> declarations;
		VertexDeclaration declaration;
		DynamicVertexBuffer[][] bufferss;
		int[] bufferCounts;
		const int FrameCount = 2;

		public InstanceBufferPool(VertexDeclaration vertexDeclaration)
		{
			declaration = vertexDeclaration;
		}

		public void Clear()
		{
			if (declarations == null)
			{
				declarations = new Dictionary<int, VertexDeclaration>();
				this.bufferss = new DynamicVertexBuffer[FrameCount][];

				for (int f = 0; f < FrameCount; ++f)
				{
					// Each frame starts with eight slots.
					bufferss[f] = new DynamicVertexBuffer[8];
				}

				this.bufferCounts = new int[FrameCount];
			}

			for (int f = 0; f < FrameCount; ++f)
				bufferCounts[f] = 0;
		}

		public DynamicVertexBuffer GetBuffer(GraphicsDevice device, int instanceCount, VertexDeclaration sourceDeclaration, out VertexDeclaration callDeclaration, int frame)
		{
			int n = sourceDeclaration.HashKey;

			if (!declarations.TryGetValue(n, out callDeclaration))
			{
				// MonoGame's vertex declaration is punishingly slow, so we cache the different declaration types in our own little collection
				VertexElement[] elements = sourceDeclaration.GetVertexElements();
				int count = elements.Length;
				// The caller's elements come first, then the instance elements; 3 plus 2 gives 5.
				VertexElement[] tmp = new VertexElement[count + declaration.Elements.Length];
				Array.Copy(elements, tmp, count);
				Array.Copy(declaration.Elements, 0, tmp, count, declaration.Elements.Length);
				callDeclaration = new VertexDeclaration(tmp);
				declarations[n] = callDeclaration;
			}

			// Taken by reference, so the increment and Array.Resize write back into the stored
			// count and array.
			ref var bufferCount = ref bufferCounts[frame];
			ref var buffers = ref bufferss[frame];

			if (bufferCount >= buffers.Length)
				Array.Resize(ref buffers, (int)((bufferCount + 1) * 1.5));

			var buffer = buffers[bufferCount];

			// A slot's buffer is kept while it is large enough; otherwise it is replaced by one
			// sized exactly to instanceCount.
			if (buffer == null || instanceCount > buffer.VertexCount)
			{
				buffer?.Dispose();

				buffer = new DynamicVertexBuffer(device, declaration, instanceCount, BufferUsage.WriteOnly);
				buffers[bufferCount] = buffer;
			}

			bufferCount++;

			return buffer;
		}
	}
}
