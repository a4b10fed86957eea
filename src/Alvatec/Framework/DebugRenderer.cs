/*
 * Collects debug lines, wire shapes, meshes and text into a GeometryContext during the frame and
 * draws them all when the component's Draw runs. Each public draw call saves the context state,
 * sets a colour or texture, queues its geometry and then restores the state, so settings do not
 * carry over between calls. Text is laid out by a TextRenderer into a PathRenderer. The
 * PathRenderer's flush copies the glyph geometry back into the GeometryContext as textured meshes.
 * The GeometryContext flush then renders every queued command with a BasicEffect over a freshly
 * cleared depth buffer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public class DebugRenderer : DrawableGameComponent
    {
        private PathRenderer pathRenderer;
        private TextRenderer textRenderer;
        private GeometryContext geometryContext;
        private int debugFont;

        /// <summary>
        /// Flush targets are stored as delegates once, so each Flush or Submit reuses them instead
        /// of converting the method group to a new delegate on every call.
        /// </summary>
        private Action<GeometryContext.DrawCommand[], int, GeometryContext.Vertex[], int, int[], int> flushAction;
        private Action<PathRenderer.DrawCommand[], int, PathRenderer.Vertex[], int, int[], int> flushTextAction;

        private BasicEffect debugEffect;

        public DebugRenderer(Game game, SamplerState samplerState) : base(game)
        {
            pathRenderer = new PathRenderer(samplerState);
            geometryContext = new GeometryContext();
            // Draw here binds to the private six-argument overload, the only Draw that matches the
            // delegate's signature.
            flushAction = Draw;
            flushTextAction = DrawText;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            debugEffect = new BasicEffect(GraphicsDevice)
            {
                TextureEnabled = false,
                VertexColorEnabled = true
            };

            textRenderer = new TextRenderer(GraphicsDevice, 96, 32, 128, 256);

            // Uses Consolas.ttf from the first font directory where that file exists, falling back
            // to RenderingContext.FallbackFont; each directory is joined to the file name by plain
            // concatenation, so each entry must end in a path separator.
            int fontData = textRenderer.CreateTypeFace(System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Select(RenderingContext.FontDirectories, d => d + "Consolas.ttf"), System.IO.File.Exists) ?? RenderingContext.FallbackFont);
            debugFont = textRenderer.CreateFont(fontData, 36.0f);
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();

            // debugEffect is created in LoadContent, so it is disposed here to match.
            debugEffect.Dispose();
        }

        public void SetTransform(MatrixD transform)
        {
            geometryContext.SetWorldTransform(transform);
        }

        public void SetViewTransform(MatrixD view, MatrixD projection)
        {
            geometryContext.SetViewTransform(view, projection);
        }

        public void DrawWireBox(Vector3D min, Vector3D max, Color color)
        {
            // Save and Restore bracket the colour change so that it applies only to this box.
            geometryContext.Save();

            geometryContext.SetColor(color);
            geometryContext.DrawWireBox(min, max);

            geometryContext.Restore();
        }

        public void DrawWireBox(Vector3D center, double width, double height, double depth, Color color)
        {
            geometryContext.Save();

            geometryContext.SetColor(color);
            geometryContext.DrawWireBox(center, width, height, depth);

            geometryContext.Restore();
        }

        public void DrawWireFrustum(BoundingFrustumD frustum, Color color)
        {
            geometryContext.Save();

            geometryContext.SetColor(color);

            // Edges are drawn from the eight corners by index: a loop over corners 0 to 3, a loop
            // over 4 to 7, and four lines joining corner i to corner i + 4, twelve edges in all.
            var corners = frustum.GetCorners();

            geometryContext.DrawLine(corners[0], corners[1]);
            geometryContext.DrawLine(corners[1], corners[2]);
            geometryContext.DrawLine(corners[2], corners[3]);
            geometryContext.DrawLine(corners[3], corners[0]);

            geometryContext.DrawLine(corners[4], corners[5]);
            geometryContext.DrawLine(corners[5], corners[6]);
            geometryContext.DrawLine(corners[6], corners[7]);
            geometryContext.DrawLine(corners[7], corners[4]);

            geometryContext.DrawLine(corners[0], corners[4]);
            geometryContext.DrawLine(corners[1], corners[5]);
            geometryContext.DrawLine(corners[2], corners[6]);
            geometryContext.DrawLine(corners[3], corners[7]);

            geometryContext.Restore();
        }

        public void DrawLine(Vector3D p0, Vector3D p1, Color color)
        {
            geometryContext.Save();

            geometryContext.SetColor(color);
            geometryContext.DrawLine(p0, p1);

            geometryContext.Restore();
        }

        public void DrawAxes(double scale = 1.0)
        {
            // Each axis runs from the origin of the current world transform out to scale along
            // that axis, drawn red for X, green for Y and blue for Z.
            var x = Vector3D.UnitX * scale;
            var y = Vector3D.UnitY * scale;
            var z = Vector3D.UnitZ * scale;

            geometryContext.Save();

            geometryContext.SetColor(Color.Red);
            geometryContext.DrawLine(Vector3D.Zero, x);

            geometryContext.SetColor(Color.Green);
            geometryContext.DrawLine(Vector3D.Zero, y);

            geometryContext.SetColor(Color.Blue);
            geometryContext.DrawLine(Vector3D.Zero, z);

            geometryContext.Restore();
        }

        public void DrawWireMesh(Microsoft.Xna.Framework.Vector3[] vertices, int[] indices, Color color)
        {
            geometryContext.Save();

            geometryContext.SetColor(color);
            geometryContext.DrawWireMesh(vertices, indices);

            geometryContext.Restore();
        }

        public void DrawMesh(GeometryContext.Vertex[] vertices, int[] indices, Texture2D texture)
        {
            geometryContext.Save();

            geometryContext.SetTexture(texture);
            geometryContext.DrawMesh(vertices, indices);

            geometryContext.Restore();
        }

        /// <summary>
        /// Flush target for text. Copies the 2D glyph vertices into GeometryContext vertices on the
        /// z = 0 plane and queues them as a textured mesh for each draw command: that command's
        /// vertices and indices, with that command's texture.
        /// </summary>
        private void DrawText(PathRenderer.DrawCommand[] drawCommands, int drawCommandCount, PathRenderer.Vertex[] vertices, int vertexCount, int[] indices, int indexCount)
        {
            for (int i = 0; i < drawCommandCount; i++)
            {
                var cmd = drawCommands[i];

                // One vertex array is built per command from its VertexCount, so after rebasing
                // every index of the command must fall between 0 and VertexCount - 1.
                var textVertices = new GeometryContext.Vertex[cmd.VertexCount];

                for (int v = 0; v < cmd.VertexCount; v++)
                {
                    textVertices[v].X = vertices[cmd.BaseVertex + v].X;
                    textVertices[v].Y = vertices[cmd.BaseVertex + v].Y;
                    textVertices[v].Z = 0.0f;
                    textVertices[v].U = vertices[cmd.BaseVertex + v].U;
                    textVertices[v].V = vertices[cmd.BaseVertex + v].V;
                    textVertices[v].Color = vertices[cmd.BaseVertex + v].Color;
                }

                var textIndices = new int[cmd.IndexCount];

                // The command's indices count from the first of all vertices, the mesh's from its own.
                for (int i2 = 0; i2 < cmd.IndexCount; i2++)
                {
                    // For example, with BaseVertex 40 an index of 42 becomes 2, which addresses
                    // textVertices[2], the copy of vertices[42].
                    textIndices[i2] = indices[cmd.StartIndex + i2] - cmd.BaseVertex;
                }

                // The mesh is queued under the state the public DrawText left in geometryContext,
                // with only the texture changed by DrawMesh.
                DrawMesh(textVertices, textIndices, cmd.Texture);
            }
        }

        public void DrawText(double x, double y, double z, System.Text.StringBuilder text, Color color)
        {
            geometryContext.Save();
            pathRenderer.Save();

            // The geometry gives its meshes its own colour, so the text's colour is set there.
            geometryContext.SetColor(color);
            // Glyphs are laid out into pathRenderer at the origin with unit scale, using the font
            // created in LoadContent.
            textRenderer.DrawText(pathRenderer, text, debugFont, 0.0f, 0.0f, 0.0f, Vector2.One, color);

            // Submit hands the laid-out geometry to the private DrawText, which queues it in
            // geometryContext; this must happen before the Restore calls so the meshes pick up the
            // colour set above.
            pathRenderer.Submit(flushTextAction);

            pathRenderer.Restore();
            geometryContext.Restore();
        }

        private void Draw(GeometryContext.DrawCommand[] drawCommands, int drawCommandCount, GeometryContext.Vertex[] vertices, int vertexCount, int[] indices, int indexCount)
        {
            // Clearing depth to 1 first makes debug geometry depth-test only against itself, so it
            // draws over whatever was rendered earlier in the frame.
            GraphicsDevice.Clear(ClearOptions.DepthBuffer, Color.TransparentBlack, 1.0f, 0);
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            // CullNone keeps triangles visible from both sides, and alpha blending mixes text and
            // translucent colours with what lies beneath them.
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;

            int primitiveCount = 0;

            for (int i = 0; i < drawCommandCount; i++)
            {
                var cmd = drawCommands[i];

                if (cmd.Texture != null)
                {
                    debugEffect.TextureEnabled = true;
                    debugEffect.Texture = cmd.Texture;
                }
                else
                {
                    debugEffect.TextureEnabled = false;
                }
                // Only Projection is set, so World and View keep BasicEffect's identity defaults,
                // and each command's Projection matrix must carry the full transform.
                debugEffect.Projection = cmd.Projection.ToMatrix();
                debugEffect.CurrentTechnique.Passes[0].Apply();

                // Primitive counts follow from the index count: 24 indices in a LineList give 12
                // lines, and 36 in a TriangleList give 12 triangles; any other primitive type
                // throws NotSupportedException.
                switch (cmd.PrimitiveType)
                {
                    case PrimitiveType.LineList:
                        primitiveCount = cmd.IndexCount / 2;
                        break;
                    case PrimitiveType.TriangleList:
                        primitiveCount = cmd.IndexCount / 3;
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // StartVertex and StartIndex let every command draw from the one shared pair of
                // vertex and index arrays.
                GraphicsDevice.DrawUserIndexedPrimitives<GeometryContext.Vertex>(cmd.PrimitiveType, vertices, cmd.StartVertex, cmd.VertexCount, indices, cmd.StartIndex, primitiveCount, GeometryContext.Vertex.VertexDeclaration);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Everything queued since the last flush is drawn here, after base.Draw, so the debug
            // output lands wherever this component falls in the draw order.
            geometryContext.Flush(flushAction);
        }
    }
}
