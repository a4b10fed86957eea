// Stand-in for the customised MonoGame's GraphicsDevice.DrawIndexedPrimitivesInstanced, drawn with stock DrawInstancedPrimitives.
using System.Reflection;

namespace Microsoft.Xna.Framework.Graphics
{
    public static class GraphicsDeviceInstancing
    {
        // Stock MonoGame keeps the bound vertex buffers internal.
        private static readonly FieldInfo vertexBuffersField = typeof(GraphicsDevice).GetField("_vertexBuffers", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly MethodInfo getBinding = vertexBuffersField.FieldType.GetMethod("Get", new[] { typeof(int) });

        extension(GraphicsDevice device)
        {
            /// <summary>
            /// Binds instanceBuffer as a second stream stepping once per instance beside the bound
            /// vertex buffer, draws, then binds the vertex buffer alone again. Stock MonoGame takes
            /// the instance layout from instanceBuffer's own declaration, so instanceDeclaration,
            /// instanceStride, minVertexIndex and numVertices are not needed.
            /// </summary>
            public void DrawIndexedPrimitivesInstanced(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices,
                int startIndex, int primitiveCount, int instanceCount, VertexBuffer instanceBuffer, VertexDeclaration instanceDeclaration, int instanceStride)
            {
                var vertices = (VertexBufferBinding)getBinding.Invoke(vertexBuffersField.GetValue(device), new object[] { 0 });
                device.SetVertexBuffers(vertices, new VertexBufferBinding(instanceBuffer, 0, 1));
                device.DrawInstancedPrimitives(primitiveType, baseVertex, startIndex, primitiveCount, instanceCount);
                device.SetVertexBuffers(vertices);
            }
        }
    }
}
