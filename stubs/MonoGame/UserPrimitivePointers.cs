// Stand-in for the customised MonoGame's GraphicsDevice.DrawUserIndexedPrimitives over pinned pointers, drawn with the stock array form.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class UserPrimitivePointers
    {
        extension(GraphicsDevice device)
        {
            /// <summary>
            /// vertexData points at the first vertex of T and indexData at 32-bit indices, read as
            /// the array form reads its arrays.
            /// </summary>
            public unsafe void DrawUserIndexedPrimitives<T>(PrimitiveType type, IntPtr vertexData, int vertexOffset, int numVertices,
                IndexElementSize indexType, IntPtr indexData, int indexOffset, int primitiveCount, VertexDeclaration vertexDeclaration) where T : struct
            {
                int indexCount = type == PrimitiveType.TriangleList ? primitiveCount * 3 : primitiveCount + 2;
                T[] vertices = new ReadOnlySpan<T>((void*)vertexData, vertexOffset + numVertices).ToArray();
                int[] indices = new ReadOnlySpan<int>((void*)indexData, indexOffset + indexCount).ToArray();
                device.DrawUserIndexedPrimitives(type, vertices, vertexOffset, numVertices, indices, indexOffset, primitiveCount, vertexDeclaration);
            }
        }
    }
}
