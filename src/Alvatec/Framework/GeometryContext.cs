/*
 * Batches lines and triangles for later drawing. Each draw method reserves room through
 * EnsureDrawCommand, writes its indices shifted by the returned vertex offset, then transforms its
 * points by the current world-view matrix into the shared vertex array. Consecutive draws share
 * one DrawCommand while the primitive type, texture and projection match and the command's vertex
 * count stays within short.MaxValue. Color, texture and transforms sit in a State value that Save
 * and Restore push and pop as copies. Flush passes the arrays and counts to a callback and then
 * empties them, so the callback must be done with them before the next draw.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// Delegates the rendering
    /// </summary>
    /// <remarks>
    /// Inspired by NVG
    /// </remarks>
    public class GeometryContext
    {
        /// <summary>
        /// The 24-byte stride matches the declaration: position 0, Color 12, UV 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Vertex : IVertexType
        {
            public float X;
            public float Y;
            public float Z;
            /// <summary>
            /// Color takes 4 bytes, which places U at offset 16 and V at 20.
            /// </summary>
            public Color Color;
            public float U;
            public float V;
            public Vertex(float x, float y, float z, Color color, float u, float v)
            {
                X = x;
                Y = y;
                Z = z;
                Color = color;
                U = u;
                V = v;
            }
            /// <summary>
            /// Built once in the static constructor below and shared by every vertex.
            /// </summary>
            public static readonly VertexDeclaration VertexDeclaration;
            VertexDeclaration IVertexType.VertexDeclaration
            {
                get { return VertexDeclaration; }
            }
            static Vertex()
            {
                var elements = new[]
                {
                    new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                    new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                    new VertexElement(16, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                };
                VertexDeclaration = new VertexDeclaration(elements);
            }
        }

        public struct DrawCommand
        {
            public PrimitiveType PrimitiveType;
            public Texture2D Texture;
            /// <summary>
            /// Always left at 0, because the stored indices are already absolute positions in the
            /// shared vertex array.
            /// </summary>
            public int StartVertex;
            public int VertexCount;
            /// <summary>
            /// Offset of this command's first index in the shared index array; its IndexCount
            /// indices follow contiguously.
            /// </summary>
            public int StartIndex;
            public int IndexCount;
            /// <summary>
            /// A differing projection forces a new command because each command is drawn with one
            /// projection.
            /// </summary>
            public MatrixD Projection;
        }

        /// <summary>
        /// Only the first vertexCount entries are live. The array grows but never shrinks, and
        /// Flush resets the count.
        /// </summary>
        Vertex[] vertices;
        int vertexCount;
        int[] indices;
        int indexCount;

        /// <summary>
        /// The current drawing state; draw calls read its color, texture and matrices when they
        /// run, not when a command was created.
        /// </summary>
        State state;
        /// <summary>
        /// Stack of saved copies; stateCount is its depth.
        /// </summary>
        State[] states;
        int stateCount;

        DrawCommand[] drawCommands;
        int drawCommandCount;

        /// <summary>
        /// Used by every resize below; for example, 256 entries grow to 384.
        /// </summary>
        const float ArrayGrowthFactor = 1.5f;

        /// <summary>
        /// Reused scratch space for up to 8 corners, so it is not safe to use from concurrent
        /// calls.
        /// </summary>
        Vector3D[] scratchVertices = new Vector3D[8];
        /// <summary>
        /// The 12 box edges as index pairs: the first face (0-3), the four connecting edges, then
        /// the opposite face (4-7).
        /// </summary>
        short[] wireBoxIndices = new short[]
        {
            0, 1,
            1, 2,
            2, 3,
            3, 0,
            0, 4,
            1, 5,
            2, 6,
            3, 7,
            4, 5,
            5, 6,
            6, 7,
            7, 4,
        };

        /// <summary>
        /// A value type, so Save stores an independent copy that later setters do not touch.
        /// </summary>
        struct State
        {
            public Color Color;
            public Texture2D Texture;
            public MatrixD WorldTransform;
            public MatrixD ViewTransform;
            public MatrixD ProjectionTransform;
            public MatrixD WorldViewTransform;
        }

        public GeometryContext()
        {
            states = new State[64];
            drawCommands = new DrawCommand[256];
            vertices = new Vertex[256];
            // With 256 vertices this is (128 - 1) * 6 = 762 indices. The vertex and index arrays
            // grow separately afterwards.
            indices = new int[(vertices.Length / 2 - 1) * 6];
        }

        /// <summary>
        /// The callback gets the internal arrays themselves together with their used counts.
        /// </summary>
        public void Flush(Action<DrawCommand[], int, Vertex[], int, int[], int> flushAction)
        {
            if (drawCommandCount > 0)
            {
                flushAction(drawCommands, drawCommandCount, vertices, vertexCount, indices, indexCount);
                // Clearing drops texture references held by old commands.
                Array.Clear(drawCommands, 0, drawCommandCount);
                drawCommandCount = 0;
            }

            // Mark the buffers as empty
            vertexCount = 0;
            indexCount = 0;
        }

        /// <summary>
        /// Adds a new draw command if needed
        /// </summary>
        int EnsureDrawCommand(PrimitiveType primitiveType, int vertexCount, int indexCount)
        {
            // Check if we need to resize the vertex or index buffer
            if (this.vertexCount + vertexCount > vertices.Length)
            {
                // Reserves at least what this request needs. For example, 250 used plus 8
                // requested in a 256 array gives max(258, 384) = 384.
                Array.Resize(ref vertices, Math.Max(this.vertexCount + vertexCount, (int)(vertices.Length * ArrayGrowthFactor)));
            }
            if (this.indexCount + indexCount > indices.Length)
            {
                Array.Resize(ref indices, Math.Max(this.indexCount + indexCount, (int)(indices.Length * ArrayGrowthFactor)));
            }

            // Check if the current draw command should be continued, otherwise create a new one
            var createNewDrawCommand = false;
            if (drawCommandCount == 0)
            {
                createNewDrawCommand = true;
            }
            else
            {
                // A copy of the last command, used only for comparison; the counts are updated
                // through the array further down.
                var lastDrawCommand = drawCommands[drawCommandCount - 1];
                // Check if we need to flush (make sure vertex count may never overflow 16-bit index values)
                if (lastDrawCommand.PrimitiveType != primitiveType)
                {
                    createNewDrawCommand = true;
                }
                else if (lastDrawCommand.VertexCount + vertexCount > short.MaxValue)
                {
                    createNewDrawCommand = true;
                }
                else if (state.ProjectionTransform != lastDrawCommand.Projection)
                {
                    createNewDrawCommand = true;
                }
                else if (state.Texture != lastDrawCommand.Texture)
                {
                    createNewDrawCommand = true;
                }
            }

            if (createNewDrawCommand)
            {
                // A new command starts at the current index position, so its IndexCount covers
                // only the indices written after this point.
                var drawCommand = new DrawCommand();
                drawCommand.PrimitiveType = primitiveType;
                drawCommand.StartIndex = this.indexCount;
                drawCommand.StartVertex = 0;
                drawCommand.Projection = state.ProjectionTransform;
                drawCommand.Texture = state.Texture;
                if (drawCommandCount + 1 > drawCommands.Length)
                {
                    Array.Resize(ref drawCommands, Math.Max(drawCommandCount + 1, (int)(drawCommands.Length * ArrayGrowthFactor)));
                }
                drawCommands[drawCommandCount++] = drawCommand;
            }

            // The reserved counts go to the last command, whether it is new or continued. Callers
            // must write exactly this many vertices and indices.
            drawCommands[drawCommandCount - 1].VertexCount += vertexCount;
            drawCommands[drawCommandCount - 1].IndexCount += indexCount;

            // The vertex count before this call is where the caller's vertices will go, so callers
            // add it to their local indices.
            return this.vertexCount;
        }

        public void Save()
        {
            if (stateCount + 1 > states.Length)
            {
                Array.Resize(ref states, Math.Max(stateCount + 1, (int)(states.Length * ArrayGrowthFactor)));
            }
            // Pushes a copy of the whole State, including the world-view product.
            states[stateCount++] = state;
        }

        public void Restore()
        {
            // Popping from an empty stack does nothing and keeps the current state.
            if (stateCount > 0)
            {
                state = states[--stateCount];
            }
        }

        public void SetColor(Color color)
        {
            state.Color = color;
        }

        public void SetTexture(Texture2D texture)
        {
            state.Texture = texture;
        }

        /// <summary>
        /// The world-view product is recomputed here and in SetViewTransform, so the two transforms
        /// can be set in either order.
        /// </summary>
        public void SetWorldTransform(MatrixD world)
        {
            state.WorldTransform = world;
            // The stored world-view product is what every draw method applies to positions.
            MatrixD.Multiply(ref state.WorldTransform, ref state.ViewTransform, out state.WorldViewTransform);
        }

        public void SetViewTransform(MatrixD view, MatrixD projection)
        {
            state.ViewTransform = view;
            // The projection is not applied to vertices. It is only copied into new draw commands
            // by EnsureDrawCommand.
            state.ProjectionTransform = projection;
            MatrixD.Multiply(ref state.WorldTransform, ref state.ViewTransform, out state.WorldViewTransform);
        }

        public void DrawWireBox(Vector3D min, Vector3D max)
        {
            // 8 corners and 24 indices, two for each of the 12 edges.
            var cmdOffset = EnsureDrawCommand(PrimitiveType.LineList, 8, 24);

            for (var i = 0; i < 24; ++i)
            {
                // For example, with 10 vertices already queued, edge (0, 1) becomes (10, 11).
                indices[indexCount++] = cmdOffset + wireBoxIndices[i];
            }

            // Corners 0-3 lie on the max.Z face and 4-7 on the min.Z face, in matching order, so
            // corner i connects to corner i + 4.
            scratchVertices[0] = new Vector3D(min.X, max.Y, max.Z);
            scratchVertices[1] = new Vector3D(max.X, max.Y, max.Z);
            scratchVertices[2] = new Vector3D(max.X, min.Y, max.Z);
            scratchVertices[3] = new Vector3D(min.X, min.Y, max.Z);
            scratchVertices[4] = new Vector3D(min.X, max.Y, min.Z);
            scratchVertices[5] = new Vector3D(max.X, max.Y, min.Z);
            scratchVertices[6] = new Vector3D(max.X, min.Y, min.Z);
            scratchVertices[7] = new Vector3D(min.X, min.Y, min.Z);

            for (var i = 0; i < 8; ++i)
            {
                var v = scratchVertices[i];
                // Vertices leave in view space; the projection is left to whoever draws the
                // command.
                Vector3D.Transform(ref v, ref state.WorldViewTransform, out v);
                vertices[vertexCount].X = (float)v.X;
                vertices[vertexCount].Y = (float)v.Y;
                vertices[vertexCount].Z = (float)v.Z;
                // Only position and color are written for box corners.
                vertices[vertexCount].Color = state.Color;
                ++vertexCount;
            }
        }

        public void DrawWireBox(Vector3D center, double width, double height, double depth)
        {
            // Half of each extent on each side of the center; for example, width 2 spans center.X
            // - 1 to center.X + 1.
            var halfExtends = new Vector3D(width * 0.5, height * 0.5, depth * 0.5);
            DrawWireBox(center - halfExtends, center + halfExtends);
        }

        public void DrawWireBox(Vector3D center, double size)
        {
            // A cube: the same half extent on all three axes.
            var halfExtends = new Vector3D(size * 0.5, size * 0.5, size * 0.5);
            DrawWireBox(center - halfExtends, center + halfExtends);
        }

        public void DrawLine(Vector3D p0, Vector3D p1)
        {
            // One segment takes two vertices, indexed cmdOffset and cmdOffset + 1.
            var cmdOffset = EnsureDrawCommand(PrimitiveType.LineList, 2, 2);

            for (var i = 0; i < 2; ++i)
            {
                indices[indexCount++] = cmdOffset + i;
            }

            // Reuses the shared scratch array, so its earlier box corners are overwritten.
            scratchVertices[0] = p0;
            scratchVertices[1] = p1;

            for (var i = 0; i < 2; ++i)
            {
                var v = scratchVertices[i];
                Vector3D.Transform(ref v, ref state.WorldViewTransform, out v);
                vertices[vertexCount].X = (float)v.X;
                vertices[vertexCount].Y = (float)v.Y;
                vertices[vertexCount].Z = (float)v.Z;
                vertices[vertexCount].Color = state.Color;
                ++vertexCount;
            }
        }

        /// <summary>
        /// Renders wire mesh with each two consecutive indices defining a line segment.
        /// </summary>
        public void DrawWireMesh(Vector3[] vertices, int[] indices)
        {
            // The given indices must refer to positions 0 to vertices.Length - 1 of the given
            // array, since they are only shifted by the offset.
            var cmdOffset = EnsureDrawCommand(PrimitiveType.LineList, vertices.Length, indices.Length);

            for (var i = 0; i < indices.Length; ++i)
            {
                // this.indices is the internal buffer; the parameter of the same name is the
                // caller's mesh.
                this.indices[indexCount++] = cmdOffset + indices[i];
            }

            for (var i = 0; i < vertices.Length; ++i)
            {
                // Input positions are single precision and are widened to double for the
                // transform.
                var v = new Vector3D(vertices[i].X, vertices[i].Y, vertices[i].Z);
                Vector3D.Transform(ref v, ref state.WorldViewTransform, out v);
                this.vertices[vertexCount].X = (float)v.X;
                this.vertices[vertexCount].Y = (float)v.Y;
                this.vertices[vertexCount].Z = (float)v.Z;
                this.vertices[vertexCount].Color = state.Color;
                ++vertexCount;
            }
        }

        /// <summary>
        /// The given vertex positions are transformed by world-view, and their UVs are copied
        /// across.
        /// </summary>
        public void DrawMesh(Vertex[] vertices, int[] indices)
        {
            // Batched as a triangle list, so consecutive meshes with the same texture and
            // projection share one command.
            var cmdOffset = EnsureDrawCommand(PrimitiveType.TriangleList, vertices.Length, indices.Length);

            for (var i = 0; i < indices.Length; ++i)
            {
                this.indices[indexCount++] = cmdOffset + indices[i];
            }

            for (var i = 0; i < vertices.Length; ++i)
            {
                var v = new Vector3D(vertices[i].X, vertices[i].Y, vertices[i].Z);
                Vector3D.Transform(ref v, ref state.WorldViewTransform, out v);
                this.vertices[vertexCount].X = (float)v.X;
                this.vertices[vertexCount].Y = (float)v.Y;
                this.vertices[vertexCount].Z = (float)v.Z;
                // The state color replaces any color carried by the input vertices.
                this.vertices[vertexCount].Color = state.Color;
                this.vertices[vertexCount].U = vertices[i].U;
                this.vertices[vertexCount].V = vertices[i].V;
                ++vertexCount;
            }
        }
    }
}
