/*
 * Queues quads, each with four corners, a color, a texture and texture coordinates, and draws them
 * as indexed triangle lists. Three Draw overloads take explicit corners, a matrix applied to a
 * unit square, or a center with a facing direction and size; all end in the corner overload, which
 * stores the quad and grows the arrays when they are full. End walks the queued quads, splits them
 * into runs wherever the texture changes from one quad to the next, and calls DrawBatch once per
 * run. DrawBatch builds four vertices per quad and issues one draw call against the shared index
 * pattern. Callers queue quads with Draw and then call End; End resets the count for the next
 * frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// Collects quads between Begin and End and then draws them in runs that share a texture, one
    /// draw call per run.
    /// </summary>
    public class QuadBatch
    {
        #region Fields
        /// <summary>
        /// Four vertices per queued quad, filled by DrawBatch at the quad's position in
        /// sortedQuadIndices rather than at its queue index.
        /// </summary>
        private VertexPositionNormalColorTexture[] vertices;
        /// <summary>
        /// Six indices per quad capacity, fixed when the arrays are sized and never changed by
        /// drawing.
        /// </summary>
        private short[] indices;
        /// <summary>
        /// Corners, color and texture coordinates per queued quad, written by the corner Draw
        /// overload and read by DrawBatch.
        /// </summary>
        private QuadBatchItem[] quads;
        /// <summary>
        /// Order in which End and DrawBatch visit quads; End fills it with 0 to quadCount-1 before
        /// walking it.
        /// </summary>
        private int[] sortedQuadIndices;
        /// <summary>
        /// Parallel to quads; End clears the used entries so the batch keeps no texture references
        /// between frames.
        /// </summary>
        private Texture2D[] textures;
        /// <summary>
        /// Number of quads queued since the last End; also the slot the next Draw writes into.
        /// </summary>
        private int quadCount;
        /// <summary>
        /// Corners of a unit square in the XY plane centered on the origin, in top-left, top-right,
        /// bottom-right, bottom-left order.
        /// </summary>
        private Vector3[] quadCorners;
        private GraphicsDevice graphicsDevice;
        /// <summary>
        /// Holds a reference back to this batch so it can read the textures array by quad index.
        /// </summary>
        private TextureComparer textureComparer;
        /// <summary>
        /// These six are scratch vectors shared by the Draw overloads, kept as fields so they can
        /// be passed by ref to the corner overload.
        /// </summary>
        private Vector3 cachedRight;
        private Vector3 cachedUp;
        private Vector3 cachedTopLeft;
        private Vector3 cachedTopRight;
        private Vector3 cachedBottomRight;
        private Vector3 cachedBottomLeft;
        #endregion
        
        #region Methods
        /// <summary>
        /// The device is kept and used for every draw call and for binding textures.
        /// </summary>
        public QuadBatch(GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;
            this.textureComparer = new TextureComparer(this);
            // Starts room for 2048 quads; Draw doubles it when full.
            this.ResizeArrays(2048);
            // Corner order matters: DrawBatch takes the top edge and left edge from it for the
            // normal, and the index pattern makes triangles (0,1,2) and (0,2,3).
            this.quadCorners = new[]
            {
                new Vector3(-0.5f,  0.5f, 0),
                new Vector3( 0.5f,  0.5f, 0),
                new Vector3( 0.5f, -0.5f, 0),
                new Vector3(-0.5f, -0.5f, 0),
            };
        }

        /// <summary>
        /// resizeArrays
        /// </summary>
        private void ResizeArrays(int quadCount)
        {
            // quads
            Array.Resize(ref this.quads, quadCount);

            // textures
            Array.Resize(ref this.textures, quadCount);

            // sortedQuadIndices
            Array.Resize(ref this.sortedQuadIndices, quadCount);

            // vertices
            Array.Resize(ref this.vertices, quadCount * 4);

            // indices
            Array.Resize(ref this.indices, quadCount * 6);

            // Each quad i uses vertices 4i to 4i+3 as triangles (0,1,2) and (0,2,3); 16-bit
            // indices exceed 32767 from quad 8192 on.
            for (int index = 0; index < quadCount; index++)
            {
                // Writes the pattern for every slot up to the new capacity, not just the added
                // ones.
                this.indices[index * 6 + 0] = (short)(index * 4 + 0);
                this.indices[index * 6 + 1] = (short)(index * 4 + 1);
                this.indices[index * 6 + 2] = (short)(index * 4 + 2);
                this.indices[index * 6 + 3] = (short)(index * 4 + 0);
                this.indices[index * 6 + 4] = (short)(index * 4 + 2);
                this.indices[index * 6 + 5] = (short)(index * 4 + 3);
            }
        }

        /// <summary>
        /// Does nothing; the batch is ready to queue after construction and after each End.
        /// </summary>
        public void Begin()
        {
        }

        /// <summary>
        /// Device texture slot DrawBatch binds each run's texture to; 0 unless End(int) set it.
        /// </summary>
        private int textureSlot;

        /// <summary>
        /// Draws the batch with its textures bound at that texture slot.
        /// </summary>
        public void End(int textureSlot)
        {
            // The slot holds only for this End call and is put back to 0 afterwards, so a plain
            // End always binds slot 0.
            this.textureSlot = textureSlot;
            End();
            this.textureSlot = 0;
        }

        /// <summary>
        /// Draws every queued quad in runs of consecutive equal textures, then empties the queue.
        /// </summary>
        public void End()
        {
            // presort indices array
            for (int index = 0; index < this.quadCount; index++)
            {
                // An identity order, so runs follow the order in which Draw queued the quads.
                this.sortedQuadIndices[index] = index;
            }

            // Draw
            Texture2D currentTexture = null;
            Texture2D texture = null;
            int batchStart = 0;
            int quadIndex = 0;
            for (int index = 0; index < this.quadCount; index++)
            {
                // Maps the position in the draw order to the queued quad it refers to.
                quadIndex = this.sortedQuadIndices[index];
                texture = this.textures[quadIndex];
                // Textures are compared by reference; when one changes, the run before it is
                // drawn.
                if (texture != currentTexture)
                {
                    // For textures A, A, B this draws (A, 0, 2) when index reaches 2, then the
                    // final call below draws (B, 2, 1); at index 0 nothing is drawn yet.
                    if (index > batchStart)
                    {
                        this.DrawBatch(currentTexture, batchStart, index - batchStart);
                    }
                    batchStart = index;
                    currentTexture = texture;
                }
            }

            // Draws the last run; with no quads the count is 0 and DrawBatch returns.
            this.DrawBatch(currentTexture, batchStart, this.quadCount - batchStart);

            // free resources
            Array.Clear(this.textures, 0, this.quadCount);
            // The quads array is not cleared; the next Draw calls overwrite its entries.
            this.quadCount = 0;
        }

        /// <summary>
        /// Builds vertices for the run of count quads starting at position startIndex in
        /// sortedQuadIndices, then draws them with the given texture in one call.
        /// </summary>
        private void DrawBatch(Texture2D texture, int startIndex, int count)
        {
            // nothing to do
            if (count == 0)
            {
                return;
            }

            int vIndex = 0;
            Vector3 normal = Vector3.Zero;
            Vector3 sideEdge = Vector3.Zero;
            Vector3 frontEdge = Vector3.Zero;

            // Each pass writes the four vertices of one quad, all sharing one normal and one
            // color.
            int quadIndex = 0;
            for (int index = startIndex, loopTo = startIndex + count; index < loopTo; index++)
            {
                quadIndex = this.sortedQuadIndices[index];
                // The normal is the cross of the normalized top edge and left edge; a quad with a
                // zero-length edge gives NaN.
                Vector3.Subtract(ref this.quads[quadIndex].TopRight, ref this.quads[quadIndex].TopLeft, out sideEdge);
                Vector3.Subtract(ref this.quads[quadIndex].TopLeft, ref this.quads[quadIndex].BottomLeft, out frontEdge);
                Vector3.Normalize(ref sideEdge, out sideEdge);
                Vector3.Normalize(ref frontEdge, out frontEdge);
                // For the unit square corners the top edge is (1,0,0) and the left edge (0,1,0),
                // so the normal is (0,0,1).
                Vector3.Cross(ref sideEdge, ref frontEdge, out normal);
                Vector3.Normalize(ref normal, out normal);

                // vertex index
                vIndex = index * 4;

                // Vertex slot follows the draw position, not quadIndex, so the vertices of a run
                // sit next to each other.
                this.vertices[vIndex].Position.X = this.quads[quadIndex].TopLeft.X;
                this.vertices[vIndex].Position.Y = this.quads[quadIndex].TopLeft.Y;
                this.vertices[vIndex].Position.Z = this.quads[quadIndex].TopLeft.Z;
                this.vertices[vIndex].Normal.X = normal.X;
                this.vertices[vIndex].Normal.Y = normal.Y;
                this.vertices[vIndex].Normal.Z = normal.Z;
                this.vertices[vIndex].Color = this.quads[quadIndex].Color;
                this.vertices[vIndex].TextureCoordinate.X = this.quads[quadIndex].TextureCoordinateTopLeft.X;
                this.vertices[vIndex].TextureCoordinate.Y = this.quads[quadIndex].TextureCoordinateTopLeft.Y;

                vIndex++;
                // Top-right takes U from the bottom-right coordinate and V from the top-left one;
                // the other two corners mix them the same way.
                this.vertices[vIndex].Position.X = this.quads[quadIndex].TopRight.X;
                this.vertices[vIndex].Position.Y = this.quads[quadIndex].TopRight.Y;
                this.vertices[vIndex].Position.Z = this.quads[quadIndex].TopRight.Z;
                this.vertices[vIndex].Normal.X = normal.X;
                this.vertices[vIndex].Normal.Y = normal.Y;
                this.vertices[vIndex].Normal.Z = normal.Z;
                this.vertices[vIndex].Color = this.quads[quadIndex].Color;
                this.vertices[vIndex].TextureCoordinate.X = this.quads[quadIndex].TextureCoordinateBottomRight.X;
                this.vertices[vIndex].TextureCoordinate.Y = this.quads[quadIndex].TextureCoordinateTopLeft.Y;

                vIndex++;
                this.vertices[vIndex].Position.X = this.quads[quadIndex].BottomRight.X;
                this.vertices[vIndex].Position.Y = this.quads[quadIndex].BottomRight.Y;
                this.vertices[vIndex].Position.Z = this.quads[quadIndex].BottomRight.Z;
                this.vertices[vIndex].Normal.X = normal.X;
                this.vertices[vIndex].Normal.Y = normal.Y;
                this.vertices[vIndex].Normal.Z = normal.Z;
                this.vertices[vIndex].Color = this.quads[quadIndex].Color;
                this.vertices[vIndex].TextureCoordinate.X = this.quads[quadIndex].TextureCoordinateBottomRight.X;
                this.vertices[vIndex].TextureCoordinate.Y = this.quads[quadIndex].TextureCoordinateBottomRight.Y;

                vIndex++;
                this.vertices[vIndex].Position.X = this.quads[quadIndex].BottomLeft.X;
                this.vertices[vIndex].Position.Y = this.quads[quadIndex].BottomLeft.Y;
                this.vertices[vIndex].Position.Z = this.quads[quadIndex].BottomLeft.Z;
                this.vertices[vIndex].Normal.X = normal.X;
                this.vertices[vIndex].Normal.Y = normal.Y;
                this.vertices[vIndex].Normal.Z = normal.Z;
                this.vertices[vIndex].Color = this.quads[quadIndex].Color;
                // Bottom-left takes the left U and the bottom V.
                this.vertices[vIndex].TextureCoordinate.X = this.quads[quadIndex].TextureCoordinateTopLeft.X;
                this.vertices[vIndex].TextureCoordinate.Y = this.quads[quadIndex].TextureCoordinateBottomRight.Y;
            }

            // draw
            this.graphicsDevice.Textures[textureSlot] = texture;
            // The vertex offset moves to the start of the run, so the shared indices from 0 fit
            // every run.
            vIndex = startIndex * 4;
            // Only the run's vertices are passed as in use: 4 per quad and 2 triangles per quad.
            int verticesLength = count * 4;
            int primitiveCount = count * 2;
            // The index array is read from offset 0, and with the vertex offset a run of 3 quads
            // starting at position 5 uses vertices 20 to 31 through indices 0 to 17.
            this.graphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalColorTexture>(
                PrimitiveType.TriangleList,
                this.vertices,
                vIndex,
                verticesLength,
                this.indices,
                0,
                primitiveCount,
                VertexPositionNormalColorTexture.VertexDeclaration);
        }

        /// <summary>
        /// Draw
        /// </summary>
        public void Draw(Texture2D texture, Rectangle? rectangle,
            ref Vector3 topLeft, ref Vector3 topRight,
            ref Vector3 bottomRight, ref Vector3 bottomLeft,
            Color color)
        {
            // resize array if needed
            if (this.quadCount >= this.quads.Length)
            {
                // Doubles the capacity, so 2048 becomes 4096.
                int quadCount = this.quads.Length * 2;
                // Array.Resize keeps the quads and textures already queued, and the index pattern
                // is rebuilt for the whole new size.
                ResizeArrays(quadCount);

            }

            // copy positions to array
            this.quads[this.quadCount].TopLeft.X = topLeft.X;
            this.quads[this.quadCount].TopLeft.Y = topLeft.Y;
            this.quads[this.quadCount].TopLeft.Z = topLeft.Z;
            this.quads[this.quadCount].TopRight.X = topRight.X;
            this.quads[this.quadCount].TopRight.Y = topRight.Y;
            this.quads[this.quadCount].TopRight.Z = topRight.Z;
            this.quads[this.quadCount].BottomRight.X = bottomRight.X;
            this.quads[this.quadCount].BottomRight.Y = bottomRight.Y;
            this.quads[this.quadCount].BottomRight.Z = bottomRight.Z;
            this.quads[this.quadCount].BottomLeft.X = bottomLeft.X;
            this.quads[this.quadCount].BottomLeft.Y = bottomLeft.Y;
            this.quads[this.quadCount].BottomLeft.Z = bottomLeft.Z;
            // One color per quad; DrawBatch copies it to all four vertices.
            this.quads[this.quadCount].Color = color;

            // copy texture rect data to array
            if (texture != null)
            {
                // Texture coordinates are written only with a texture; with a null texture this
                // slot keeps whatever coordinates it held, and null still forms its own run in
                // End.
                if (rectangle.HasValue)
                {
                    // The source rectangle in pixels becomes 0 to 1 coordinates; x 64 on a
                    // 256-wide texture gives 0.25.
                    this.quads[this.quadCount].TextureCoordinateTopLeft.X = (float)rectangle.Value.X / (float)texture.Width;
                    this.quads[this.quadCount].TextureCoordinateTopLeft.Y = (float)rectangle.Value.Y / (float)texture.Height;
                    this.quads[this.quadCount].TextureCoordinateBottomRight.X = (float)(rectangle.Value.X + rectangle.Value.Width) / (float)texture.Width;
                    this.quads[this.quadCount].TextureCoordinateBottomRight.Y = (float)(rectangle.Value.Y + rectangle.Value.Height) / (float)texture.Height;
                }
                else
                {
                    // With no source rectangle the quad shows the whole texture.
                    this.quads[this.quadCount].TextureCoordinateTopLeft.X = 0f;
                    this.quads[this.quadCount].TextureCoordinateTopLeft.Y = 0f;
                    this.quads[this.quadCount].TextureCoordinateBottomRight.X = 1f;
                    this.quads[this.quadCount].TextureCoordinateBottomRight.Y = 1f;
                }
            }

            // copy texture data
            this.textures[this.quadCount] = texture;

            // increase count
            this.quadCount++;
        }

        /// <summary>
        /// Draw
        /// </summary>
        public void Draw(Texture2D texture, Rectangle? rectangle, ref Matrix transform, Color color)
        {
            // Maps the unit square through the matrix; a matrix scaling by 10 and then translating
            // gives a 10 by 10 quad centered at the translation.
            Vector3.Transform(
                ref this.quadCorners[0],
                ref transform,
                out this.cachedTopLeft);
            Vector3.Transform(
                ref this.quadCorners[1],
                ref transform,
                out this.cachedTopRight);
            Vector3.Transform(
                ref this.quadCorners[2],
                ref transform,
                out this.cachedBottomRight);
            Vector3.Transform(
                ref this.quadCorners[3],
                ref transform,
                out this.cachedBottomLeft);

            // The cached fields hold the corners only until this call copies them into the quads
            // array.
            this.Draw(texture, rectangle, ref this.cachedTopLeft, ref this.cachedTopRight, ref this.cachedBottomRight,
                      ref this.cachedBottomLeft, color);
        }

        /// <summary>
        /// Draw
        /// </summary>
        public void Draw(Texture2D texture, Rectangle? rectangle,
            ref Vector3 position, ref Vector3 normal, ref Vector3 up,
            float scale, Color color)
        {
            // Builds a square centered on position with side scale, facing along normal; the sides
            // equal scale only when up and normal are unit length and perpendicular.
            float dist = scale * 0.5f;

            // right
            Vector3.Cross(ref up, ref normal, out this.cachedRight);
            // Right is up crossed with normal: with up (0,1,0) and normal (0,0,1) it is (1,0,0),
            // and scale 2 makes it length 1.
            Vector3.Multiply(ref this.cachedRight, dist, out this.cachedRight);

            // up
            Vector3.Multiply(ref up, dist, out this.cachedUp);

            // top left
            Vector3.Subtract(ref position, ref this.cachedRight, out this.cachedTopLeft);
            // Continuing that example, the top-left corner is position plus (-1,1,0).
            Vector3.Add(ref this.cachedTopLeft, ref this.cachedUp, out this.cachedTopLeft);

            // top right
            Vector3.Add(ref position, ref this.cachedRight, out this.cachedTopRight);
            Vector3.Add(ref this.cachedTopRight, ref this.cachedUp, out this.cachedTopRight);

            // bottom right
            Vector3.Add(ref position, ref this.cachedRight, out this.cachedBottomRight);
            Vector3.Subtract(ref this.cachedBottomRight, ref this.cachedUp, out this.cachedBottomRight);

            // bottom left
            Vector3.Subtract(ref position, ref this.cachedRight, out this.cachedBottomLeft);
            Vector3.Subtract(ref this.cachedBottomLeft, ref this.cachedUp, out this.cachedBottomLeft);

            // Corners go in top-left, top-right, bottom-right, bottom-left order, matching the
            // other overloads.
            this.Draw(texture, rectangle, ref this.cachedTopLeft, ref this.cachedTopRight, ref this.cachedBottomRight,
                      ref this.cachedBottomLeft, color);
        }
        #endregion
        
        #region TextureCompare
        /// <summary>
        /// Orders quad indices by the textures they refer to.
        /// </summary>
        class TextureComparer : IComparer<int>
        {
            #region Fields
            QuadBatch parent;
            #endregion
            
            #region Methods
            public TextureComparer(QuadBatch parent)
            {
                this.parent = parent;
            }

            /// <summary>
            /// Takes two quad indices and compares their textures' hash codes, so quads with the
            /// same texture compare equal.
            /// </summary>
            public int Compare(int x, int y)
            {
                int xCode = this.parent.textures[x].GetHashCode();
                int yCode = this.parent.textures[y].GetHashCode();

                return xCode.CompareTo(yCode);
            }
            #endregion
        }
        #endregion
    }
}
