using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class RendererTests
    {
        public RendererTests(GameStart start)
        {
        }

        // Four opaque calls of one triangle, pushed as textures A, B, A, A: the sort brings the three
        // A calls together, so they are drawn as one instanced batch and B as another.
        [Fact]
        public void OpaqueCallsWithTheSameTexturesAreSortedIntoOneInstancedBatch()
        {
            GraphicsDevice device = InfiniteRunwayGame.Instance.GraphicsDevice;
            var shading = InfiniteRunwayCore.Instance.ShadingData;
            shading.RenderProj.cameraSpaceViewProjectionF = Matrix.Identity;
            Renderer.Clear(device, shading);

            var vertices = new VertexBuffer(device, VertexPositionNormalColorTexture.VertexDeclaration, 3, BufferUsage.WriteOnly);
            vertices.SetData(new[] { new VertexPositionNormalColorTexture(Vector3.Zero, Vector3.UnitZ, Color.White, Vector2.Zero), new VertexPositionNormalColorTexture(Vector3.UnitX, Vector3.UnitZ, Color.White, Vector2.UnitX), new VertexPositionNormalColorTexture(Vector3.UnitY, Vector3.UnitZ, Color.White, Vector2.UnitY) });
            var indices = new IndexBuffer(device, IndexElementSize.SixteenBits, 3, BufferUsage.WriteOnly);
            indices.SetData(new short[] { 0, 1, 2 });
            Texture2D a = new Texture2D(device, 4, 4), b = new Texture2D(device, 4, 4);

            foreach (Texture2D texture in new[] { a, b, a, a })
            {
                var material = new UberEffectMaterial { Albedo = texture.Handle, AlbedoColor = Vector4.One, ReflectanceFactor = Renderer.reflectanceFactor };
                UberCallList list = Renderer.Push(Renderer.Type.Opaque, 1);
                int i = list.Index;
                list.calls[i] = new UberCall
                {
                    VertexBufferHandle = vertices.Handle,
                    IndexBufferHandle = indices.Handle,
                    PrimitiveCount = 1,
                    VertexCount = 3,
                    MaterialIndex = Renderer.RegisterMaterial(ref material),
                    UberEffectHandle = Renderer.UberEffectHandle
                };
                list.meshToWorldMatrices[i] = Matrix.Identity;
                list.centers[i] = new Vector3(0.5f, 0.5f, 0.5f);
                list.extends[i] = new Vector3(0.5f, 0.5f, 0.5f);
                list.positions[i] = new Vector3(6378137, 0, 0);
            }
            Renderer.DrawOpaques();

            var statistics = new StringBuilder();
            Renderer.ToString(statistics);
            Assert.StartsWith("Opaque      : Submitted : 4 | Culled : 0 | Rendered : 4 | Unique : 2 |", statistics.ToString());
        }
    }
}
