/*
 * Draws a frame onto an XNA graphics device through two paths. A SpriteBatch carries images, lines
 * and bitmap-font text. Paths, shapes and TrueType text are queued in a PathRenderer and drawn as
 * one indexed triangle batch whenever a sprite follows them, or at End or Clear. Clip, opacity and
 * transform each have their own stack, and a shared push stack records the order of pushes so that
 * one Pop undoes the latest push of any kind. Begin must come before drawing and End after it:
 * Begin saves device state and opens the batch, and End flushes paths, closes the batch and
 * restores that state. Stencil-based polygon and compiled-path drawing and a model drawer set
 * device state directly, outside the batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Alvatec.Framework
{
    public partial class RenderingContext
    {
        public bool EnableStringCaching { get; set; }

        /// <summary>
        /// The size of the window the pages are laid out in.
        /// </summary>
        public int DisplayWidth { get; set; }
        public int DisplayHeight { get; set; }

        /// <summary>
        /// The filter the scene behind the current page is to be shown through, e.g. blurred
        /// behind a dialog page.
        /// </summary>
        public Filter Filter { get; private set; }

        public void SetFilter(Filter filter)
        {
            Filter = filter;
        }

        /// <summary>
        /// Loads the bitmap fonts and the path effect by asset name.
        /// </summary>
        private ContentManager Content { get; set; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        private RenderTarget2D RenderTarget { get; set; }

        private SpriteBatch spriteBatch;
        /// <summary>
        /// A 1×1 white texture: DrawLine stretches it into lines, and DrawPathBatch binds it for
        /// path commands that carry no texture, so that only the tint or vertex colour shows.
        /// </summary>
        private Texture2D texel;
        private Vector2 cachedLineVector = Vector2.Zero;
        /// <summary>
        /// Rotation, position and scale are read out of cachedTransform by
        /// UpdateCachedPositionRotationScale, and only while cachedPositionRotationScaleDirty is
        /// set.
        /// </summary>
        private float cachedRotation = 0;
        /// <summary>
        /// Rectangle.Empty stands for no clip, which means the whole viewport. The values are in
        /// viewport coordinates and are not transformed.
        /// </summary>
        private Rectangle cachedClip = Rectangle.Empty;
        /// <summary>
        /// The product of all pushed opacities, or 1 with none pushed. Sprite and text colours are
        /// multiplied by it, and SyncPath hands it to the path renderer as its global alpha.
        /// </summary>
        private float cachedOpacity = 1.0f;
        private Vector2 cachedPosition = Vector2.Zero;
        private Vector2 cachedScale = Vector2.One;
        /// <summary>
        /// The top of transformStack, or identity when the stack is empty. Pop restores it from the
        /// stack, so nothing else should write it between a push and its Pop.
        /// </summary>
        private Matrix cachedTransform = Matrix.Identity;
        private bool cachedPositionRotationScaleDirty = true;
        /// <summary>
        /// Scissor on with default culling; UpdateClip reopens the batch with it after a scissor
        /// change.
        /// </summary>
        private RasterizerState rasterizerState = new RasterizerState() { ScissorTestEnable = true };
        private Dictionary<string, SpriteFont> fonts = new Dictionary<string, SpriteFont>();
        private Stack<Rectangle> clipStack = new Stack<Rectangle>();
        private Stack<Matrix> transformStack = new Stack<Matrix>();
        private Stack<float> opacityStack = new Stack<float>();
        /// <summary>
        /// One entry per push of any kind, so Pop knows which stack to unwind. The pushes and pops
        /// must pair up like brackets.
        /// </summary>
        private Stack<PushType> pushStack = new Stack<PushType>();
        private enum PushType { Clip, Opacity, Transform, PathState }
        /// <summary>
        /// Device state read by Begin and written back by End.
        /// </summary>
        private RasterizerState beginRasterizerState;
        private SamplerState beginSamplerState;
        /// <summary>
        /// No culling, so sprites turned or mirrored by the transform are not dropped, and scissor
        /// is on so clips hold. Begin and FlushPaths open the batch with it.
        /// </summary>
        private readonly RasterizerState rasterizerStateClip = new RasterizerState() { CullMode = CullMode.None, ScissorTestEnable = true };
        private Rectangle beginScissorRectangle;
        /// <summary>
        /// Reset to AlphaBlend by each End, so a blend state given to Begin lasts for one Begin/End
        /// pair only.
        /// </summary>
        private BlendState batchBlendState = BlendState.AlphaBlend;

        /// <summary>
        /// The context made last: the one the UI loads its textures and fonts through.
        /// </summary>
        public static RenderingContext Instance { get; private set; }

        /// <summary>
        /// Becomes Instance as soon as it is made, and builds its device resources at once so Begin
        /// can follow.
        /// </summary>
        internal RenderingContext(ContentManager content, GraphicsDevice graphicsDevice, RenderTarget2D renderTarget)
        {
            Instance = this;
            Content = content;
            GraphicsDevice = graphicsDevice;
            // The device resources built by LoadContent are made again after a device reset.
            GraphicsDevice.DeviceReset += new EventHandler<EventArgs>(GraphicsDevice_DeviceReset);
            RenderTarget = renderTarget;
            LoadContent();
        }

        void GraphicsDevice_DeviceReset(object sender, EventArgs e)
        {
            LoadContent();
        }

        /// <summary>
        /// Disposes any earlier texel, sprite batch and batch effect before making new ones, so the
        /// same code serves first setup and every device reset.
        /// </summary>
        private void LoadContent()
        {
            if (texel != null)
            {
                texel.Dispose();
                texel = null;
            }
            texel = new Texture2D(GraphicsDevice, 1, 1);
            texel.SetData(new Color[] { Color.White });

            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }
            spriteBatch = new SpriteBatch(GraphicsDevice);

            batchEffect?.Dispose();
            batchEffect = new BasicEffect(GraphicsDevice) { VertexColorEnabled = true, TextureEnabled = true };
        }

        /// <summary>
        /// Only the rasterizer state, the first sampler and the scissor rectangle are saved, and
        /// End restores only those; blend and depth-stencil state set by the draw calls stay
        /// changed.
        /// </summary>
        public void Begin()
        {
            beginRasterizerState = GraphicsDevice.RasterizerState;

            beginSamplerState = GraphicsDevice.SamplerStates[0];
            beginScissorRectangle = GraphicsDevice.ScissorRectangle;

            // In deferred mode the sprites reach the device only when the batch ends, with the
            // device state of that moment. For that reason UpdateClip has to end and reopen the
            // batch to change the scissor.
            spriteBatch.Begin(SpriteSortMode.Deferred, batchBlendState, SamplerState.LinearClamp, DepthStencilState.None, rasterizerStateClip);
        }

        /// <summary>
        /// As Begin, with images blended by the given state until End.
        /// </summary>
        public void Begin(BlendState blendState)
        {
            batchBlendState = blendState;
            Begin();
        }

        public void End()
        {
            // FlushPaths ends the batch, draws the queued paths and opens a new batch, which the
            // next call closes. Sprites drawn before the paths therefore end up under them.
            FlushPaths();
            spriteBatch.End();
            batchBlendState = BlendState.AlphaBlend;

            GraphicsDevice.RasterizerState = beginRasterizerState;

            GraphicsDevice.SamplerStates[0] = beginSamplerState;
            GraphicsDevice.ScissorRectangle = beginScissorRectangle;
        }


        /// <summary>
        /// Undoes the latest push of whatever kind pushStack holds and resets that kind's cached
        /// value to the new top, or to its default when its stack is empty. With nothing pushed,
        /// Stack.Pop throws InvalidOperationException.
        /// </summary>
        public void Pop()
        {
            PushType type = pushStack.Pop();
            switch (type)
            {
                case PushType.Clip: 
                    clipStack.Pop();
                    if (clipStack.Count > 0) cachedClip = clipStack.Peek();
                    else cachedClip = Rectangle.Empty;
                    break;
                case PushType.Opacity: 
                    opacityStack.Pop();
                    if (opacityStack.Count > 0) cachedOpacity = opacityStack.Peek();
                    else cachedOpacity = 1;
                    break;
                case PushType.Transform: 
                    transformStack.Pop();
                    if (transformStack.Count > 0) cachedTransform = transformStack.Peek();
                    else cachedTransform = Matrix.Identity;
                    // The next sprite or text call takes position, rotation and scale from the
                    // restored matrix.
                    cachedPositionRotationScaleDirty = true;
                    break;
                case PushType.PathState:
                    // Takes back the path renderer state saved by PushSnapImageToGrid or
                    // PushSamplerState.
                    pathRenderer.Restore();
                    break;
            }
        }

        public void PushClip(Rectangle rectangle)
        {
            // A clip inside another keeps to both (a control in a scrolled list draws only in the
            // list); where they don't meet nothing is drawn, which an empty clip can't say.
            if (!cachedClip.IsEmpty)
            {
                rectangle = Rectangle.Intersect(cachedClip, rectangle);
                if (rectangle.IsEmpty)
                    rectangle = new Rectangle(-1, -1, 0, 0);
            }
            // Example: with (0,0,100,100) pushed, pushing (50,50,100,100) stores (50,50,50,50),
            // and pushing (200,200,10,10) stores (-1,-1,0,0). That rectangle has no area but is
            // not IsEmpty, so it clips everything instead of meaning the whole viewport.
            cachedClip = rectangle;
            clipStack.Push(cachedClip);
            pushStack.Push(PushType.Clip);
        }

        /// <summary>
        /// Each opacity multiplies the one below it. Example: 0.5 pushed, then 0.4, gives 0.2;
        /// after one Pop it is 0.5 again.
        /// </summary>
        public void PushOpacity(float opacity)
        {
            cachedOpacity = opacity;
            if (opacityStack.Count > 0)
            {
                cachedOpacity *= opacityStack.Peek();
            }
            opacityStack.Push(cachedOpacity);
            pushStack.Push(PushType.Opacity);
        }

        /// <summary>
        /// The new matrix applies after the current one (XNA row vectors: Peek() * transform), so
        /// it acts in screen space. Example: parent translate (10,0), push scale 2: point (1,0)
        /// becomes (11,0) and then (22,0), so the parent's offset is scaled too. PushLocalTransform
        /// composes the other way round.
        /// </summary>
        public void PushTransform(Matrix transform)
        {
            cachedTransform = transform;
            if (transformStack.Count > 0)
            {
                cachedTransform = transformStack.Peek() * cachedTransform;
            }
            transformStack.Push(cachedTransform);
            cachedPositionRotationScaleDirty = true;
            pushStack.Push(PushType.Transform);
        }

        /// <summary>
        /// The rectangle is moved by the transform's translation and has its size scaled, and the
        /// sprite is then turned by the transform's rotation about its own top-left corner.
        /// Example: translation (10,20), scale 2: (5,5,10,10) becomes (15,25,20,20). The casts to
        /// int drop fractions.
        /// </summary>
        public void DrawImage(Texture2D image, Rectangle rectangle, Rectangle? sourceRectangle, Color color, SpriteEffects effects = SpriteEffects.None)
        {
            // UpdateClip may draw the queued paths and reopen the batch, so it has to run before
            // this sprite is queued.
            UpdateCachedPositionRotationScale();
            UpdateClip();
            rectangle.X = (int)(rectangle.X + cachedPosition.X);
            rectangle.Y = (int)(rectangle.Y + cachedPosition.Y);
            rectangle.Width = (int)(rectangle.Width * cachedScale.X);
            rectangle.Height = (int)(rectangle.Height * cachedScale.Y);

            spriteBatch.Draw(image, rectangle, sourceRectangle, color * cachedOpacity, cachedRotation, Vector2.Zero, effects, 0);
        }

        public void DrawImage(Texture2D image, Rectangle rectangle, Color color)
        {
            DrawImage(image, rectangle, null, color);
        }

        public void DrawImage(Texture2D image, Rectangle rectangle)
        {
            DrawImage(image, rectangle, null, Color.White);
        }

        public void DrawImage(Texture2D image, Rectangle rectangle, Rectangle? sourceRectangle)
        {
            DrawImage(image, rectangle, sourceRectangle, Color.White);
        }

        /// <summary>
        /// Points are placed every `steps` degrees, clockwise from the top (screen y points down),
        /// and each point is joined to the previous one by a sprite line. With the default 10 there
        /// are 37 points and 36 segments, and the last point lands on the first.
        /// </summary>
        public void DrawCircle(int x, int y, int radius, Color color, float width, int steps)
        {
            for (int i=0; i <= 360; i += steps)
            {
                currentPos.X = x + ((float)Math.Cos(MathHelper.ToRadians(i - 90)) * radius);
                currentPos.Y = y + ((float)Math.Sin(MathHelper.ToRadians(i - 90)) * radius);
                // The first point has no earlier point to join.
                if (i != 0)
                {
                    DrawLine(currentPos, lastPos, color, width);
                }
                lastPos.X = currentPos.X;
                lastPos.Y = currentPos.Y;
            }
        }

        public void DrawCircle(int x, int y, int radius, Color color, float width)
        {
            DrawCircle(x, y, radius, color, width, 10);
        }

        private Vector2 currentPos = Vector2.Zero;
        private Vector2 lastPos = Vector2.Zero;

        /// <summary>
        /// The fill is a single sprite line along the vertical middle, as thick as the rectangle is
        /// high. Example: (10,20,30,40) gives a line from (10,40) to (40,40) with thickness 40,
        /// which covers y from 20 to 60. Each side of the outline is shifted by half the thickness
        /// so that the four strips meet at the corners.
        /// </summary>
        public void DrawRectangle(Rectangle rectangle, Color fillColor, Color outlineColor, float thickness)
        {
            if (fillColor.A != 0)
            {
                startPoint.X = rectangle.X;
                startPoint.Y = rectangle.Y + rectangle.Height * 0.5f;
                endPoint.X = startPoint.X + rectangle.Width;
                endPoint.Y = startPoint.Y;
                DrawLine(ref startPoint, ref endPoint, fillColor, rectangle.Height);
            }

            if (outlineColor.A != 0)
            {
                // Each edge is moved back by half a thickness along its own direction, so that
                // each strip covers exactly one corner square. Example: thickness 2, rectangle
                // (0,0,10,10): the top strip spans x from -1 to 9, and the right strip, centred on
                // x=10, spans y from -1 to 9.
                float fixer = thickness * 0.5f;

                startPoint.X = rectangle.X - fixer;
                startPoint.Y = rectangle.Y;
                endPoint.X = rectangle.X + rectangle.Width - fixer;
                endPoint.Y = rectangle.Y;
                // DrawLine writes the transformed points back into startPoint and endPoint, so
                // both are set afresh before every side.
                DrawLine(ref startPoint, ref endPoint, outlineColor, thickness);

                startPoint.X = rectangle.X + rectangle.Width;
                startPoint.Y = rectangle.Y - fixer;
                endPoint.X = rectangle.X + rectangle.Width;
                endPoint.Y = rectangle.Y + rectangle.Height - fixer;
                DrawLine(ref startPoint, ref endPoint, outlineColor, thickness);

                startPoint.X = rectangle.X + rectangle.Width + fixer;
                startPoint.Y = rectangle.Y + rectangle.Height;
                endPoint.X = rectangle.X + fixer;
                endPoint.Y = rectangle.Y + rectangle.Height;

                DrawLine(ref startPoint, ref endPoint, outlineColor, thickness);

                startPoint.X = rectangle.X;
                startPoint.Y = rectangle.Y + rectangle.Height + fixer;
                endPoint.X = rectangle.X;
                endPoint.Y = rectangle.Y + fixer;
                DrawLine(ref startPoint, ref endPoint, outlineColor, thickness);
            }
        }

        public void DrawRectangle(Rectangle rectangle, Color fillColor, Color outlineColor)
        {
            DrawRectangle(rectangle, fillColor, outlineColor, 1);
        }

        /// <summary>
        /// Moves geometry half a pixel up and left before the orthographic projection in
        /// DrawPolygon.
        /// </summary>
        private static readonly Matrix halfPixelOffset = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
        /// <summary>
        /// Every triangle drawn over a pixel inverts its stencil value. Starting from 0, a pixel
        /// covered an odd number of times ends nonzero, which is the even-odd rule.
        /// </summary>
        private readonly DepthStencilState depthStencilStateFillMaskEvenOdd = new DepthStencilState() { DepthBufferWriteEnable = false, DepthBufferEnable = false, StencilEnable = true, StencilFail = StencilOperation.Keep, StencilDepthBufferFail = StencilOperation.Keep, StencilPass = StencilOperation.Invert, StencilFunction = CompareFunction.Always, ReferenceStencil = 0, StencilMask = unchecked((int)0xFFFFFFFF) };
        /// <summary>
        /// Two-sided: front faces add one and back faces take one away, so the stencil holds the
        /// winding count and is nonzero inside by the nonzero rule.
        /// </summary>
        private readonly DepthStencilState depthStencilStateFillMaskNonZero = new DepthStencilState() { DepthBufferWriteEnable = false, DepthBufferEnable = false, StencilEnable = true, StencilFail = StencilOperation.Keep, StencilDepthBufferFail = StencilOperation.Keep, StencilPass = StencilOperation.Increment, StencilFunction = CompareFunction.Always, CounterClockwiseStencilFail = StencilOperation.Keep, CounterClockwiseStencilDepthBufferFail = StencilOperation.Keep, CounterClockwiseStencilPass = StencilOperation.Decrement, CounterClockwiseStencilFunction = CompareFunction.Always, TwoSidedStencilMode = true, ReferenceStencil = 0, StencilMask = unchecked((int)0xFFFFFFFF) };
        /// <summary>
        /// The cover pass draws only where the mask left the stencil nonzero, and zeroes it there
        /// so that the next shape starts from a clear stencil.
        /// </summary>
        private readonly DepthStencilState depthStencilStateFill = new DepthStencilState() { DepthBufferWriteEnable = true, DepthBufferEnable = false, StencilEnable = true, StencilFail = StencilOperation.Keep, StencilDepthBufferFail = StencilOperation.Keep, StencilPass = StencilOperation.Zero, StencilFunction = CompareFunction.NotEqual, ReferenceStencil = 0, StencilMask = unchecked((int)0xFFFFFFFF) };
        /// <summary>
        /// Writes no colour, so the mask pass touches only the stencil.
        /// </summary>
        private readonly BlendState blendStateNone = new BlendState() { ColorWriteChannels = ColorWriteChannels.None, ColorWriteChannels1 = ColorWriteChannels.None, ColorWriteChannels2 = ColorWriteChannels.None, ColorWriteChannels3 = ColorWriteChannels.None, };

        /// <summary>
        /// Static and grown only, so they are shared by all instances and may be longer than the
        /// current polygon.
        /// </summary>
        private static VertexPosition2Color[] polygonVertices;
        private static short[] polygonIndices;
        private BasicEffect polygonEffect;

        /// <summary>
        /// Stencil-then-cover fill. The polygon is drawn as a fan from vertex 0 into the stencil
        /// with the even-odd inversion; every point inside is covered an odd number of times even
        /// when the polygon is concave. Its bounding rectangle is then drawn in the colour where
        /// the stencil is set. Neither the pushed opacity nor the pushed clip is read here, and the
        /// device needs a stencil buffer for the mask to take effect.
        /// </summary>
        public void DrawPolygon(Vector2D[] polygon, Color color)
        {
            int vertexCount = polygon.Length;
            // A polygon of n points makes n−2 fan triangles, so a triangle or more is needed for
            // anything to be drawn.
            int triangleCount = vertexCount - 2;
            int indexCount = triangleCount * 3;

            if (polygonVertices == null || polygonVertices.Length < vertexCount)
            {
                polygonVertices = new VertexPosition2Color[vertexCount];
            }

            Vector2D min = new Vector2D(double.MaxValue, double.MaxValue);
            Vector2D max = new Vector2D(double.MinValue, double.MinValue);
            for (int i = 0; i < vertexCount; ++i)
            {
                polygonVertices[i].Position.X = (float)(polygon[i].X);
                polygonVertices[i].Position.Y = (float)(polygon[i].Y);

                Vector2 vertex = polygonVertices[i].Position;
                min.X = Math.Min(vertex.X, min.X);
                min.Y = Math.Min(vertex.Y, min.Y);
                max.X = Math.Max(vertex.X, max.X);
                max.Y = Math.Max(vertex.Y, max.Y);
            }

            // Fan indices depend only on position, so a longer table already built serves shorter
            // polygons unchanged. Example: 5 points give (0,1,2), (0,2,3), (0,3,4).
            if (polygonIndices == null || polygonIndices.Length < indexCount)
            {
                polygonIndices = new short[indexCount];
                int index = 0;
                for (short i = 0; i < triangleCount; ++i)
                {
                    polygonIndices[index++] = 0;
                    polygonIndices[index++] = (short)(i + 1);
                    polygonIndices[index++] = (short)(i + 2);
                }
            }

            if (triangleCount > 0)
            {
                // The projection is built once, from the viewport size at the time the effect is
                // made.
                if (polygonEffect == null || polygonEffect.IsDisposed)
                {
                    polygonEffect = new BasicEffect(GraphicsDevice);
                    polygonEffect.VertexColorEnabled = true;
                    polygonEffect.Projection = halfPixelOffset * Matrix.CreateOrthographicOffCenter(0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 0, 0, 1);
                }

                polygonEffect.World = cachedTransform;
                polygonEffect.CurrentTechnique.Passes[0].Apply();
                // No culling in the mask pass, so triangles of either winding toggle the stencil.
                GraphicsDevice.RasterizerState = RasterizerState.CullNone;
                GraphicsDevice.BlendState = blendStateNone;
                GraphicsDevice.DepthStencilState = depthStencilStateFillMaskEvenOdd;
                GraphicsDevice.DrawUserIndexedPrimitives<VertexPosition2Color>(PrimitiveType.TriangleList, polygonVertices, 0, vertexCount, polygonIndices, 0, triangleCount);

                // Cover pass: the rectangle's two triangles wind so that CullCounterClockwise
                // keeps them, and blending is off, so the colour, alpha included, replaces the
                // pixels.
                GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                GraphicsDevice.BlendState = BlendState.Opaque;
                GraphicsDevice.DepthStencilState = depthStencilStateFill;

                // The bounding box of the untransformed points, rounded up in size. Example: min
                // (10.2,5), max (20.5,8) give width 11 and height 3 from (10.2,5). World applies
                // the transform to both passes alike.
                float width = (float)Math.Ceiling(max.X - min.X);
                float height = (float)Math.Ceiling(max.Y - min.Y);
                float left = (float)min.X;
                float top = (float)min.Y;
                rectangleVertices[0].Position.X = left; rectangleVertices[0].Position.Y = top; rectangleVertices[0].Color = color;
                rectangleVertices[1].Position.X = left + width; rectangleVertices[1].Position.Y = top; rectangleVertices[1].Color = color;
                rectangleVertices[2].Position.X = left + width; rectangleVertices[2].Position.Y = top + height; rectangleVertices[2].Color = color;
                rectangleVertices[3].Position.X = left; rectangleVertices[3].Position.Y = top + height; rectangleVertices[3].Color = color;

                GraphicsDevice.DrawUserIndexedPrimitives<VertexPosition2Color>(PrimitiveType.TriangleList, rectangleVertices, 0, 4, rectangleIndices, 0, 2);
            }
        }

        private static VertexPosition2Color[] rectangleVertices = new VertexPosition2Color[4];
        /// <summary>
        /// Two triangles over the corners top-left, top-right, bottom-right, bottom-left.
        /// </summary>
        private static short[] rectangleIndices = new short[] { 0, 1, 3, 3, 1, 2 };

        /// <summary>
        /// Mask 0 tests no stencil bits, so the path is drawn anywhere.
        /// </summary>
        public void DrawPath(PathGeometry path, Effect fill, EffectParameter fillWorldViewProjParam, Effect stroke, EffectParameter strokeWorldViewProjParam)
        {
            DrawPath(path, fill, fillWorldViewProjParam, stroke, strokeWorldViewProjParam, 0);
        }

        private Effect pathEffect;
        private EffectParameter pathEffectWorldViewProjParam;
        private EffectTechnique pathEffectStencilTechnique;
        private readonly BlendState pathStencilBlendState = new BlendState() { ColorWriteChannels = ColorWriteChannels.None };
        /// <summary>
        /// Passes where (stencil &amp; mask) equals mask, which is inside an earlier mask region,
        /// and leaves the mask bits unwritten through StencilWriteMask ~mask. With mask 0 the test
        /// always passes and all bits are written.
        /// </summary>
        private readonly DepthStencilState pathStencilEvenOddDepthStencilState = new DepthStencilState() { DepthBufferWriteEnable = false, DepthBufferEnable = false, StencilEnable = true, StencilFail = StencilOperation.Keep, StencilDepthBufferFail = StencilOperation.Keep, StencilPass = StencilOperation.Invert, StencilFunction = CompareFunction.Equal };
        private readonly DepthStencilState pathStencilNonZeroDepthStencilState = new DepthStencilState() { DepthBufferWriteEnable = false, DepthBufferEnable = false, StencilEnable = true, StencilFail = StencilOperation.Keep, StencilDepthBufferFail = StencilOperation.Keep, StencilPass = StencilOperation.Increment, StencilFunction = CompareFunction.Equal, CounterClockwiseStencilFail = StencilOperation.Keep, CounterClockwiseStencilDepthBufferFail = StencilOperation.Keep, CounterClockwiseStencilPass = StencilOperation.Decrement, CounterClockwiseStencilFunction = CompareFunction.Equal, TwoSidedStencilMode = true };
        /// <summary>
        /// Draws where the bits outside the mask are nonzero, then clears those bits and keeps the
        /// mask bits.
        /// </summary>
        private readonly DepthStencilState pathCoverDepthStencilState = new DepthStencilState() { DepthBufferWriteEnable = false, DepthBufferEnable = false, StencilEnable = true, StencilFail = StencilOperation.Keep, StencilDepthBufferFail = StencilOperation.Keep, StencilPass = StencilOperation.Zero, StencilFunction = CompareFunction.NotEqual };
        private readonly RasterizerState pathStencilRasterizerState = new RasterizerState() { CullMode = CullMode.None };
        /// <summary>
        /// Stencil-then-cover for a compiled PathGeometry. The fill's anchor triangles (pass 0) and
        /// curve triangles (pass 1) mark the stencil, then the cover triangles are drawn with the
        /// caller's fill effect. The stroke marks its line triangles and covers with the stroke
        /// effect. Each draw is skipped when its primitive count is 0, and a null effect or
        /// parameter skips that whole half.
        /// </summary>
        public void DrawPath(PathGeometry path, Effect fill, EffectParameter fillWorldViewProjParam, Effect stroke, EffectParameter strokeWorldViewProjParam, int mask)
        {
            if (!path.Compiled)
            {
                // Compiled on first use only; the flag says whether fill geometry is wanted.
                path.Compile(GraphicsDevice, fill != null);
            }

            if (pathEffect == null || pathEffect.IsDisposed)
            {
                pathEffect = Content.Load<Effect>(@"Common\Effects\Path");
                pathEffectWorldViewProjParam = pathEffect.Parameters["WorldViewProj"];
                pathEffectStencilTechnique = pathEffect.Techniques["Stencil"];
                pathEffect.CurrentTechnique = pathEffectStencilTechnique;
            }

            // The current transform is passed as the whole WorldViewProj matrix; no projection is
            // added here.
            pathEffectWorldViewProjParam.SetValue(cachedTransform);

            RasterizerState beginRasterizerState = GraphicsDevice.RasterizerState;
            BlendState beginBlendState = GraphicsDevice.BlendState;
            DepthStencilState beginDepthStencilState = GraphicsDevice.DepthStencilState;

            GraphicsDevice.SetVertexBuffer(path.vertexBuffer);
            GraphicsDevice.Indices = path.indexBuffer;

            // The three state objects are shared fields, so their masks are set again on every
            // call for this call's mask.
            pathStencilEvenOddDepthStencilState.ReferenceStencil = mask;
            pathStencilEvenOddDepthStencilState.StencilMask = mask;
            pathStencilEvenOddDepthStencilState.StencilWriteMask = ~mask;

            pathStencilNonZeroDepthStencilState.ReferenceStencil = mask;
            pathStencilNonZeroDepthStencilState.StencilMask = mask;
            pathStencilNonZeroDepthStencilState.StencilWriteMask = ~mask;

            pathCoverDepthStencilState.ReferenceStencil = mask;
            pathCoverDepthStencilState.StencilMask = ~mask;
            pathCoverDepthStencilState.StencilWriteMask = ~mask;

            int minVertexIndex = 0;
            int numVertices = 0;
            int startIndex = 0;
            int primitiveCount = 0;

            if (fill != null && fillWorldViewProjParam != null)
            {
                GraphicsDevice.RasterizerState = pathStencilRasterizerState;
                GraphicsDevice.BlendState = pathStencilBlendState;
                GraphicsDevice.DepthStencilState = path.FillRule == FillRule.EvenOdd ? pathStencilEvenOddDepthStencilState : pathStencilNonZeroDepthStencilState;

                // Each DrawParams tuple holds minimum vertex index, vertex count, start index and
                // primitive count, in that order.
                primitiveCount = path.anchorStencilDrawParams.Item4;
                if (primitiveCount > 0)
                {
                    minVertexIndex = path.anchorStencilDrawParams.Item1;
                    numVertices = path.anchorStencilDrawParams.Item2;
                    startIndex = path.anchorStencilDrawParams.Item3;
                    pathEffect.CurrentTechnique.Passes[0].Apply();
                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, minVertexIndex, 0, numVertices, startIndex, primitiveCount);
                }

                primitiveCount = path.curveStencilDrawParams.Item4;
                if (primitiveCount > 0)
                {
                    minVertexIndex = path.curveStencilDrawParams.Item1;
                    numVertices = path.curveStencilDrawParams.Item2;
                    startIndex = path.curveStencilDrawParams.Item3;
                    pathEffect.CurrentTechnique.Passes[1].Apply();
                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, minVertexIndex, 0, numVertices, startIndex, primitiveCount);
                }

                primitiveCount = path.coverDrawParams.Item4;
                if (primitiveCount > 0)
                {
                    minVertexIndex = path.coverDrawParams.Item1;
                    numVertices = path.coverDrawParams.Item2;
                    startIndex = path.coverDrawParams.Item3;
                    fillWorldViewProjParam.SetValue(cachedTransform);
                    fill.CurrentTechnique.Passes[0].Apply();
                    GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                    // The cover draws with the blend state that was current when DrawPath was
                    // called.
                    GraphicsDevice.BlendState = beginBlendState;
                    GraphicsDevice.DepthStencilState = pathCoverDepthStencilState;
                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, minVertexIndex, 0, numVertices, startIndex, primitiveCount);
                }
            }

            if (stroke != null && strokeWorldViewProjParam != null)
            {
                GraphicsDevice.RasterizerState = pathStencilRasterizerState;
                GraphicsDevice.BlendState = pathStencilBlendState;
                // The stroke's stencil uses the path's fill rule as well.
                GraphicsDevice.DepthStencilState = path.FillRule == FillRule.EvenOdd ? pathStencilEvenOddDepthStencilState : pathStencilNonZeroDepthStencilState;

                primitiveCount = path.lineStrokeStencilDrawParams.Item4;
                if (primitiveCount > 0)
                {
                    minVertexIndex = path.lineStrokeStencilDrawParams.Item1;
                    numVertices = path.lineStrokeStencilDrawParams.Item2;
                    startIndex = path.lineStrokeStencilDrawParams.Item3;
                    pathEffect.CurrentTechnique.Passes[0].Apply();
                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, minVertexIndex, 0, numVertices, startIndex, primitiveCount);
                }

                primitiveCount = path.coverDrawParams.Item4;
                if (primitiveCount > 0)
                {
                    minVertexIndex = path.coverDrawParams.Item1;
                    numVertices = path.coverDrawParams.Item2;
                    startIndex = path.coverDrawParams.Item3;
                    strokeWorldViewProjParam.SetValue(cachedTransform);
                    stroke.CurrentTechnique.Passes[0].Apply();
                    GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
                    GraphicsDevice.BlendState = beginBlendState;
                    GraphicsDevice.DepthStencilState = pathCoverDepthStencilState;
                    GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, minVertexIndex, 0, numVertices, startIndex, primitiveCount);
                }
            }

            // Depth-stencil and blend state go back to what they were on entry.
            GraphicsDevice.DepthStencilState = beginDepthStencilState;
            GraphicsDevice.BlendState = beginBlendState;
        }

        /// <summary>
        /// (0,0) unless set; passed by ref where no origin is given.
        /// </summary>
        static Vector2 Zero;

        public void DrawString(string text, string fontName, Vector2 origin, Color color)
        {
            DrawString(text, fontName, ref origin, color);
        }

        /// <summary>
        /// Each font name is loaded once through the ContentManager from
        /// RendererComponent.FontDirectory and then kept in fonts; MeasureString shares the same
        /// cache.
        /// </summary>
        public void DrawString(string text, string fontName, ref Vector2 origin, Color color)
        {
            SpriteFont font;
            if (!fonts.TryGetValue(fontName, out font))
            {
                font = Content.Load<SpriteFont>(RendererComponent.FontDirectory + fontName);
                fonts.Add(fontName, font);
            }
            DrawString(text, font, ref origin, color);
        }

        public void DrawString(string text, SpriteFont font, Vector2 origin, Color color)
        {
            DrawString(text, font, ref origin, color);
        }

        /// <summary>
        /// The origin is pushed as a translation after the current transform, so it is added in
        /// screen pixels and is neither turned nor scaled. Example: parent scale 2 and translation
        /// (100,50), origin (10,10): the text is drawn at (110,60) at twice its size. Null or empty
        /// text draws nothing and pushes nothing.
        /// </summary>
        public void DrawString(string text, SpriteFont font, ref Vector2 origin, Color color)
        {
            if (string.IsNullOrEmpty(text))
                return;

            Matrix.CreateTranslation(origin.X, origin.Y, 0, out cachedTextTranslation);
            PushTransform(cachedTextTranslation);
            
            // The push above marked the cache dirty, so position, rotation and scale are taken
            // again from the combined matrix.
            UpdateCachedPositionRotationScale();

            UpdateClip();

            spriteBatch.DrawString(font, text, cachedPosition, color * cachedOpacity, cachedRotation, Vector2.Zero, cachedScale, SpriteEffects.None, 0);

            Pop();
        }

        /// <summary>
        /// Reused by every BuildLines call; the result handed out is a copy made by ToArray.
        /// </summary>
        private List<string> lines = new List<string>();
        /// <summary>
        /// Splits at '\n' into paragraphs, then at spaces, and fills each line greedily while its
        /// measured width fits the bounds. Each paragraph's last line is added even when empty, so
        /// "a\n\nb" yields "a", "" and "b". wordsPerLine carries over from one paragraph to the
        /// next.
        /// </summary>
        private string[] BuildLines(string font, string str, ref Rectangle bounds)
        {
            lines.Clear();

            string[] intialLines = str.Split(new char[] { '\n' });

            int wordsPerLine = 1;

            foreach (string intialLine in intialLines)
            {
                string[] split = intialLine.Split(new char[] { ' ' });

                string buildLine = string.Empty;

                foreach (string word in split)
                {
                    string newLine = buildLine + " " + word;

                    Vector2 measurement = MeasureString(font, newLine);

                    // A paragraph of one word is kept whole, whatever its width.
                    if (measurement.X <= bounds.Width || split.Length == 1)
                    {
                        buildLine = buildLine + word + " ";
                        wordsPerLine++;
                        continue;
                    }
                    else
                    {
                        // A word that doesn't fit while wordsPerLine is 1 becomes a line of its
                        // own, cut to the width with "..." by GetNonWrappableText.
                        if (wordsPerLine == 1)
                        {
                            buildLine = GetNonWrappableText(font, word, bounds.Width);
                            lines.Add(buildLine.Trim());
                            buildLine = string.Empty;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(buildLine) == false)
                            {
                                lines.Add(buildLine.Trim());
                            }

                            // The word that didn't fit starts the next line.
                            buildLine = word + " ";
                            wordsPerLine = 1;
                        }
                        continue;
                    }
                }

                lines.Add(buildLine.Trim());
            }

            return lines.ToArray();

        }

        /// <summary>
        /// Tries prefixes from the longest down and returns the first one that fits with "..."
        /// added; each try measures the string again. Example: if "Altitude" is too wide but
        /// "Alti..." fits, "Alti..." comes back.
        /// </summary>
        public string GetNonWrappableText(string font, string str, int width)
        {
            if (MeasureString(font, str).X <= width)
            {
                return str;
            }

            for (int i = str.Length; i > 0; --i)
            {
                string buildStr = str.Substring(0, i) + "...";

                if (MeasureString(font, buildStr).X <= width)
                {
                    return buildStr;
                }
            }

            // If not even a one-character prefix with "..." fits, the string comes back uncut.
            return str;
        }

        /// <summary>
        /// As for a font name: the string if it fits, else its longest prefix with "..." that
        /// fits.
        /// </summary>
        public string GetNonWrappableText(int font, string str, int width)
        {
            if (MeasureString(font, str).X <= width)
            {
                return str;
            }
            for (int i = str.Length; i > 0; --i)
            {
                string buildStr = str.Substring(0, i) + "...";
                if (MeasureString(font, buildStr).X <= width)
                {
                    return buildStr;
                }
            }
            return str;
        }

        public void DrawString(string font, ref Rectangle bounds, Color color, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment, bool wrap, string str)
        {
            DrawString(font, ref bounds, color, verticalAlignment, horizontalAlignment, wrap, str, false);
        }

        /// <summary>
        /// Every line is given the height of "...", and the total block height sets where the first
        /// line starts for Center and Bottom. Without wrap, the text is cut to an estimated length
        /// and starts at the left edge, whatever the horizontal alignment.
        /// </summary>
        public void DrawString(string font, ref Rectangle bounds, Color color, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment, bool wrap, string str, bool shadow)
        {
            string[] lines = null;
            int lineCount = 1;
            if (wrap)
            {
                lines = BuildLines(font, str, ref bounds);
                lineCount = lines.Length;
            }


            // A one-line string, whose measured height serves as the line height.
            Vector2 lineMeasurement = MeasureString(font, "...");
            Vector2 sizeMeasurement = lineMeasurement * lineCount;

            float startY = bounds.Y;
            if (verticalAlignment == VerticalAlignment.Center)
            {
                // Example: bounds height 100 and three lines of 20 give a start 20 below the top.
                startY = startY + (bounds.Height - sizeMeasurement.Y) * 0.5f;
            }
            else if (verticalAlignment == VerticalAlignment.Bottom)
            {
                startY = bounds.Bottom - sizeMeasurement.Y;
            }

            Vector2 pos = Vector2.Zero;

            if (wrap == false)
            {
                Vector2 strMeasurement = MeasureString(font, str);

                pos.Y = (int)startY;
                pos.X = bounds.X;

                if (strMeasurement.X > bounds.Width)
                {
                    // The share of the text that fits, used to guess a length. Example: 20
                    // characters measuring 200 in a width of 100: ratio 0.5, floor(20×0.5−3)=7, so
                    // 7 characters plus "..." are kept. The result never drops below 3 characters
                    // or goes past the string's length.
                    float ratio = bounds.Width / (float)strMeasurement.X;

                    int maxChars = (int)Math.Min(str.Length, Math.Max(3, Math.Floor(str.Length * ratio - 3)));

                    str = str.Substring(0, maxChars) + "...";
                }

                if (shadow)
                {
                    // The shadow goes first, one pixel right and down in black, so the text lands
                    // over it.
                    DrawString(font, new Vector2(pos.X + 1, pos.Y + 1), Color.Black, str);
                }
                DrawString(font, pos, color, str);

                return;
            }

            for (int i = 0; i < lines.Length; ++i)
            {
                string line = lines[i];
                Vector2 lineSize = MeasureString(font, line);
                if (horizontalAlignment == HorizontalAlignment.Center)
                {
                    // Cast to int so centred lines start on whole pixels.
                    pos.X = (int)(bounds.X + ((bounds.Width - lineSize.X) * 0.5f));
                }
                else if (horizontalAlignment == HorizontalAlignment.Right)
                {
                    // Not rounded, unlike the centred case.
                    pos.X = bounds.Right - lineSize.X;
                }
                else
                {
                    pos.X = bounds.X;
                }

                // Lines stack by the single-line height from the top worked out above.
                pos.Y = (int)(startY + (lineMeasurement.Y * i));
                if (shadow)
                {
                    DrawString(font, new Vector2(pos.X + 1, pos.Y + 1), Color.Black, line);
                }
                DrawString(font, pos, color, line);
            }

        }

        /// <summary>
        /// Wraps and draws no shadow.
        /// </summary>
        public void DrawString(string font, ref Rectangle bounds, Color color, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment, string str)
        {
            DrawString(font, ref bounds, color, verticalAlignment, horizontalAlignment, true, str, false);
        }

        public void DrawString(string font, Vector2 position, Color color, float rotationInDegrees, string str)
        {
            DrawString(font, ref position, color, str, rotationInDegrees, ref Zero);
        }

        public void DrawString(string font, ref Vector2 position, Color color, float rotationInDegrees, string str)
        {
            DrawString(font, ref position, color, str, rotationInDegrees, ref Zero);
        }

        public void DrawString(string font, Vector2 position, Color color, float rotationInDegrees, Vector2 origin, string str)
        {
            DrawString(font, position, color, str, rotationInDegrees, origin);
        }

        public void DrawString(string font, ref Vector2 position, Color color, float rotationInDegrees, ref Vector2 origin, string str)
        {
            DrawString(font, ref position, color, str, rotationInDegrees, ref origin);
        }

        public void DrawString(string font, ref Vector2 position, Color color, string str)
        {
            DrawString(font, ref position, color, str, 0, ref Zero);
        }

        public void DrawString(string font, Vector2 position, Color color, string str)
        {
            DrawString(font, ref position, color, str, 0, ref Zero);
        }

        public void DrawString(string font, Vector2 position, Color color, string str, float rotationInDegrees, Vector2 origin)
        {
            DrawString(font, ref position, color, str, rotationInDegrees, ref origin);
        }

        /// <summary>
        /// Rotation is pushed after the current transform, and the position is then pushed as a
        /// translation by the inner DrawString. With an identity current transform, the text sits
        /// at position and turns about its top-left corner; a current translation is itself turned
        /// about the screen origin.
        /// </summary>
        public void DrawString(string font, ref Vector2 position, Color color, string str, float rotationInDegrees, ref Vector2 origin)
        {
            PushTransform(Matrix.CreateRotationZ(MathHelper.ToRadians(rotationInDegrees)));
            DrawString(str, font, ref position, color);
            Pop();
            return;
        }

        public void DrawShadowString(string font, Vector2 position, Color color, string str)
        {
            DrawShadowString(font, position, color, Color.Black, 1, str);
        }

        /// <summary>
        /// The shadow is drawn first so the text covers it; textShadowPosition is reused for its
        /// position.
        /// </summary>
        public void DrawShadowString(string fontName, Vector2 position, Color color, Color shadowColor, float offset, string str)
        {
            textShadowPosition.X = position.X + offset;
            textShadowPosition.Y = position.Y + offset;
            DrawString(fontName, textShadowPosition, shadowColor, str);
            DrawString(fontName, position, color, str);
        }

        /// <summary>
        /// Fonts missing from the cache are loaded and kept, as in DrawString; the size comes from
        /// SpriteFont.MeasureString.
        /// </summary>
        public Vector2 MeasureString(string fontName, string text)
        {
            SpriteFont font = null;
            if (!fonts.TryGetValue(fontName, out font))
            {
                font = Content.Load<SpriteFont>(RendererComponent.FontDirectory + fontName);
                fonts.Add(fontName, font);
            }

            return font.MeasureString(text);
        }

        public void RenderCenteredText(string fontName, Rectangle localBounds, Color foreground, string text)
        {
            RenderCenteredText(fontName, localBounds, foreground, text, false);
        }

        /// <summary>
        /// '|' splits the text into lines. The size of the whole text, '|' included, gives the
        /// per-line height used to centre the block and to step from line to line.
        /// </summary>
        public void RenderCenteredText(string fontName, Rectangle localBounds, Color foreground, string text, bool shadow)
        {
            string[] lines;
            if(text.Contains('|'))
            {
                lines = text.Split('|');
            }
            else
            {
                lines = new string[] { text };
            }
            Vector2 lineMeasure;
            lineMeasure = MeasureString(fontName, text);
            Vector2 sizeMeasure = lineMeasure * lines.Length;

            float startY = localBounds.Y + (localBounds.Height - sizeMeasure.Y) * 0.5f;

            Vector2 pos = Vector2.Zero;

            for (int i = 0; i < lines.Length; ++i)
            {
                string line = lines[i];
                Vector2 lineSize = MeasureString(fontName, line);
                // The +1 here puts the shadow one pixel right and down; the decrements below bring
                // the text back to the centred place.
                pos.X = (int)(localBounds.X + ((localBounds.Width - lineSize.X) * 0.5f)) + 1;
                pos.Y = (int)(startY + (lineMeasure.Y * i)) + 1;
                if (shadow)
                {
                    DrawString(fontName, pos, Color.Black, line);
                }
                pos.X--;
                pos.Y--;
                DrawString(fontName, pos, foreground, line);
            }
        }

        protected Dictionary<string, string[]> cachedLines = new Dictionary<string, string[]>();

        private string[] line = new string[1];
        private Vector2 cachedLineScale = Vector2.One;
        /// <summary>
        /// The texel's left edge at mid-height, so a line's thickness is centred on its
        /// start-to-end segment.
        /// </summary>
        private Vector2 cachedLineOrigin = new Vector2(0, 0.5f);
        /// <summary>
        /// Decomposes the matrix only when dirty. The position is the translation, the scale comes
        /// from Decompose, and the rotation is the angle of the unit X axis once the translation is
        /// removed. Example: a 90° turn maps (1,0) to (0,1), and atan2(1,0) gives π/2.
        /// </summary>
        private void UpdateCachedPositionRotationScale()
        {
            if (cachedPositionRotationScaleDirty)
            {
                Matrix tempMatrix = cachedTransform;
                Vector3 scaling;
                Quaternion rotation;
                Vector3 position;

                tempMatrix.Decompose(out scaling, out rotation, out position);

                tempMatrix.Translation = Vector3.Zero;
                cachedPosition.X = position.X;
                cachedPosition.Y = position.Y;
                Vector2 localXAxis = Vector2.Transform(Vector2.UnitX, tempMatrix);
                cachedRotation = (float)Math.Atan2(localXAxis.Y, localXAxis.X);
                cachedScale.X = scaling.X;
                cachedScale.Y = scaling.Y;
                cachedPositionRotationScaleDirty = false;
            }
        }

        private void UpdateClip()
        {
            // Paths queued before this sprite are drawn first.
            if (pathPending)
            {
                FlushPaths();
            }

            // An empty clip stands for the whole viewport. Clips are in viewport coordinates and
            // the scissor in render target ones, as for paths.
            Viewport viewport = GraphicsDevice.Viewport;
            // Example: viewport at (100,50) sized 800×600 and clip (10,10,20,20) give the scissor
            // (110,60,20,20). A clip of (-1,-1,0,0) gives an empty scissor.
            Rectangle scissor = cachedClip.IsEmpty ? viewport.Bounds : Rectangle.Intersect(new Rectangle(cachedClip.X + viewport.X, cachedClip.Y + viewport.Y, cachedClip.Width, cachedClip.Height), viewport.Bounds);

            // The comparison is with the device's current scissor, so a scissor left by path
            // drawing is caught as well. The batch is reopened with rasterizerState, not
            // rasterizerStateClip.
            if (scissor != GraphicsDevice.ScissorRectangle)
            {
                spriteBatch.End();
                GraphicsDevice.ScissorRectangle = scissor;
                spriteBatch.Begin(SpriteSortMode.Deferred, batchBlendState, SamplerState.LinearClamp, DepthStencilState.None, rasterizerState);
            }
        }

        /// <summary>
        /// Scratch points for DrawRectangle; DrawLine writes transformed values back into them.
        /// </summary>
        Vector2 startPoint = new Vector2();
        Vector2 endPoint = new Vector2();
        /// <summary>
        /// Both ends go through the full transform and are written back into the caller's vectors.
        /// The texel is then stretched to length × thickness and turned to the segment's angle, and
        /// the thickness is not scaled. Example: (0,0) to (3,4) with thickness 2 gives length 5 at
        /// atan2(4,3) ≈ 0.927 rad.
        /// </summary>
        public void DrawLine(ref Vector2 start, ref Vector2 end, Color color, float thickness)
        {
            UpdateCachedPositionRotationScale();
            UpdateClip();

            Vector2.Transform(ref start, ref cachedTransform, out start);
            Vector2.Transform(ref end, ref cachedTransform, out end);
            float dx = end.X - start.X;
            float dy = end.Y - start.Y;
            float rad = (float)Math.Atan2(dy, dx);
            float length = (float)Math.Sqrt((dx * dx) + (dy * dy));
            cachedLineScale.X = length;
            cachedLineScale.Y = thickness;
            spriteBatch.Draw(texel, start, null, color * cachedOpacity, rad, cachedLineOrigin, cachedLineScale, SpriteEffects.None, 0);
        }

        public void DrawLine(Vector2 start, Vector2 end, Color color, float thickness)
        {
            DrawLine(ref start, ref end, color, thickness);
        }

        private Matrix cachedTextTranslation;
        public Vector2 textShadowPosition;

        private Matrix meshWorld;
        private Matrix[] boneTransforms;
        private readonly string transparentMeshString = "transparent";
        private List<ModelMesh> transparentMeshes = new List<ModelMesh>();

        /// <summary>
        /// Opaque meshes are drawn first with depth testing. Meshes whose names end in
        /// "transparent", in any case, are drawn after them with alpha blending, so they blend over
        /// what lies behind them. The rasterizer, depth and blend states set here stay set after
        /// return.
        /// </summary>
        public void DrawModel(Model model, Matrix world, Matrix view, Matrix projection)
        {
            // Grown only, and shared by every model drawn.
            if(boneTransforms == null || boneTransforms.Length < model.Bones.Count)
            {
                boneTransforms = new Matrix[model.Bones.Count];
            }
			model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;
            transparentMeshes.Clear();
            foreach (ModelMesh mesh in model.Meshes)
            {
                if (mesh.Name.EndsWith(transparentMeshString, StringComparison.InvariantCultureIgnoreCase))
                {
                    transparentMeshes.Add(mesh);
                    continue;
                }

                // The bone's absolute transform applies first, then the world matrix.
                Matrix.Multiply(ref boneTransforms[mesh.ParentBone.Index], ref world, out meshWorld);
                DrawMesh(mesh, ref meshWorld, ref view, ref projection);
            }

            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            foreach (var mesh in transparentMeshes)
            {
                Matrix.Multiply(ref boneTransforms[mesh.ParentBone.Index], ref world, out meshWorld);
                DrawMesh(mesh, ref meshWorld, ref view, ref projection);
            }
        }

        /// <summary>
        /// Every effect on the mesh must be a BasicEffect, or the cast throws InvalidCastException;
        /// lighting is turned off on each one.
        /// </summary>
        private void DrawMesh(ModelMesh mesh, ref Matrix world, ref Matrix view, ref Matrix projection)
        {
            for (int i = 0; i < mesh.Effects.Count; ++i)
            {
                BasicEffect effect = (BasicEffect)mesh.Effects[i];
                effect.LightingEnabled = false;
                effect.World = world;
                effect.View = view;
                effect.Projection = projection;
            }

            mesh.Draw();
        }
    

        // Paths, shapes and text in the instruments' style: geometry is built by a PathRenderer in
        // the current transform, opacity and clip, and drawn when a sprite, End or Clear comes.
        private readonly PathRenderer pathRenderer = new PathRenderer(SamplerState.LinearClamp);
        /// <summary>
        /// Made from DrawPathBatch at the first flush and reused after that.
        /// </summary>
        private Action<PathRenderer.DrawCommand[], int, PathRenderer.Vertex[], int, int[], int> drawPathBatch;
        /// <summary>
        /// Does nothing; Clear submits through it so the queued paths are used up unseen.
        /// </summary>
        private readonly Action<PathRenderer.DrawCommand[], int, PathRenderer.Vertex[], int, int[], int> dropPathBatch = (c, cc, v, vc, i, ic) => { };
        /// <summary>
        /// Set by SyncPath; UpdateClip then flushes paths before the next sprite so the order of
        /// drawing holds.
        /// </summary>
        private bool pathPending;
        /// <summary>
        /// Path vertices are divided by this in DrawPathBatch; it is 1 except during End(float).
        /// </summary>
        private float pathScale = 1;
        private BasicEffect batchEffect;
        /// <summary>
        /// Grown only, to the largest vertex count seen.
        /// </summary>
        private VertexPositionColorTexture[] batchVertices = new VertexPositionColorTexture[256];
        /// <summary>
        /// Created by the first GetFont; the int-font MeasureString and DrawString calls need a
        /// GetFont first.
        /// </summary>
        private TextRenderer textRenderer;
        /// <summary>
        /// Type faces by name, and fonts by name and size, so each file is opened once per name and
        /// each size is built once.
        /// </summary>
        private readonly Dictionary<string, int> typeFaces = new Dictionary<string, int>();
        private readonly Dictionary<string, int> textFonts = new Dictionary<string, int>();
        /// <summary>
        /// Shared scratch: the string overloads copy their text into it before drawing.
        /// </summary>
        private readonly StringBuilder textBuilder = new StringBuilder();
        /// <summary>
        /// Fonts are looked up first among the game's fonts, then among Debian's DejaVu fonts,
        /// and a missing one is replaced by DejaVu Sans.
        /// </summary>
        public static string[] FontDirectories = { "Content/UI/Fonts/", "/usr/share/fonts/truetype/dejavu/" };
        /// <summary>
        /// Used when the file is found in none of FontDirectories.
        /// </summary>
        public static string FallbackFont = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        /// <summary>
        /// Draws the queued paths at viewportScale times smaller, then ends as End does.
        /// </summary>
        public void End(float viewportScale)
        {
            // Example: viewportScale 2 makes the World scale 0.5, so a path at x=200 is drawn at
            // 100. The scale returns to 1 afterwards.
            pathScale = viewportScale;
            End();
            pathScale = 1;
        }

        /// <summary>
        /// Drops the queued paths unseen and ends the batch.
        /// </summary>
        public void Clear()
        {
            pathRenderer.Submit(dropPathBatch);
            pathPending = false;
            End();
        }

        /// <summary>
        /// The batch is ended first, so sprites queued before the paths are drawn under them. It is
        /// then reopened as Begin opens it, with the path commands' last scissor left on the device
        /// for UpdateClip to compare.
        /// </summary>
        private void FlushPaths()
        {
            pathPending = false;
            spriteBatch.End();
            pathRenderer.Submit(drawPathBatch ??= DrawPathBatch);
            spriteBatch.Begin(SpriteSortMode.Deferred, batchBlendState, SamplerState.LinearClamp, DepthStencilState.None, rasterizerStateClip);
        }

        /// <summary>
        /// Copies the renderer's vertices into XNA vertices, then draws each command's index range
        /// over that one vertex array with its own scissor, texture and sampler. Commands with no
        /// indices are skipped, and a call with no vertices draws nothing.
        /// </summary>
        private void DrawPathBatch(PathRenderer.DrawCommand[] commands, int commandCount, PathRenderer.Vertex[] vertices, int vertexCount, int[] indices, int indexCount)
        {
            if (vertexCount == 0)
            {
                return;
            }
            if (batchVertices.Length < vertexCount)
            {
                batchVertices = new VertexPositionColorTexture[vertexCount];
            }
            for (int i = 0; i < vertexCount; i++)
            {
                batchVertices[i].Position = new Vector3(vertices[i].X, vertices[i].Y, 0);
                batchVertices[i].Color = vertices[i].Color;
                batchVertices[i].TextureCoordinate = new Vector2(vertices[i].U, vertices[i].V);
            }

            // Pixel coordinates inside the viewport, origin top left and y down.
            Viewport viewport = GraphicsDevice.Viewport;
            batchEffect.World = Matrix.CreateScale(1 / pathScale);
            // Top at 0 and bottom at the viewport height, so y grows downward.
            batchEffect.Projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, 1);
            GraphicsDevice.BlendState = BlendState.AlphaBlend;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.RasterizerState = rasterizerStateClip;
            for (int i = 0; i < commandCount; i++)
            {
                PathRenderer.DrawCommand command = commands[i];
                if (command.IndexCount == 0)
                {
                    continue;
                }
                // Clips are in viewport coordinates and the scissor in render target ones.
                Rectangle clip = command.ClipRectangle.IsEmpty ? viewport.Bounds : new Rectangle(command.ClipRectangle.X + viewport.X, command.ClipRectangle.Y + viewport.Y, command.ClipRectangle.Width, command.ClipRectangle.Height);
                GraphicsDevice.ScissorRectangle = Rectangle.Intersect(clip, viewport.Bounds);
                batchEffect.Texture = command.Texture ?? texel;
                batchEffect.CurrentTechnique.Passes[0].Apply();
                GraphicsDevice.SamplerStates[0] = command.SamplerState ?? SamplerState.LinearClamp;
                // IndexCount / 3 triangles from the command's start index.
                GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, batchVertices, 0, vertexCount, indices, command.StartIndex, command.IndexCount / 3);
            }
        }

        /// <summary>
        /// Hands the current transform, opacity and clip to the path renderer before it adds
        /// geometry.
        /// </summary>
        private void SyncPath()
        {
            // Marked pending even before any geometry is added.
            pathPending = true;
            Matrix m = cachedTransform;
            // Copied element by element, in the same order, into the renderer's double-precision
            // matrix.
            pathRenderer.SetTransform(new MatrixD(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44));
            pathRenderer.GlobalAlpha = cachedOpacity;
            pathRenderer.ClipRectangle = cachedClip;
        }

        /// <summary>
        /// Unlike PushTransform, the new transform acts on local coordinates before the current
        /// one, as in a canvas: translate to a centre, rotate, then draw about the origin.
        /// </summary>
        private void PushLocalTransform(Matrix transform)
        {
            // The new matrix applies before the current one. Example: parent translate (100,100),
            // push rotation 90°: (10,0) turns to (0,10) and lands at (100,110). PushTransform
            // would instead give (110,100) turned about the screen origin, which is (-100,110).
            cachedTransform = transformStack.Count > 0 ? transform * transformStack.Peek() : transform;
            transformStack.Push(cachedTransform);
            cachedPositionRotationScaleDirty = true;
            pushStack.Push(PushType.Transform);
        }

        public void PushTranslation(float x, float y)
        {
            PushLocalTransform(Matrix.CreateTranslation(x, y, 0));
        }

        /// <summary>
        /// Radians, clockwise on screen.
        /// </summary>
        public void PushRotation(float angle)
        {
            PushLocalTransform(Matrix.CreateRotationZ(angle));
        }

        public void PushScale(float scale)
        {
            PushScale(scale, scale);
        }

        public void PushScale(float x, float y)
        {
            PushLocalTransform(Matrix.CreateScale(x, y, 1));
        }

        /// <summary>
        /// Saves the renderer's state first, so that Pop puts the earlier setting back.
        /// </summary>
        public void PushSnapImageToGrid(bool enabled = true)
        {
            pathRenderer.Save();
            pathRenderer.SnapImageToGridEnabled = enabled;
            pushStack.Push(PushType.PathState);
        }

        public void PushSamplerState(SamplerState samplerState)
        {
            pathRenderer.Save();
            pathRenderer.SamplerState = samplerState;
            pushStack.Push(PushType.PathState);
        }

        public void BeginPath()
        {
            SyncPath();
            pathRenderer.BeginPath();
        }

        public void MoveTo(double x, double y)
        {
            SyncPath();
            pathRenderer.MoveTo(x, y);
        }

        public void LineTo(double x, double y)
        {
            SyncPath();
            pathRenderer.LineTo(x, y);
        }

        /// <summary>
        /// Passes the convex flag to the renderer; there is no SyncPath here, since nothing new is
        /// placed.
        /// </summary>
        public void ClosePath(bool convex = false)
        {
            pathRenderer.ClosePath(convex);
        }

        /// <summary>
        /// Leaves an open subpath, suited to Stroke.
        /// </summary>
        public void AddLine(double x1, double y1, double x2, double y2)
        {
            MoveTo(x1, y1);
            LineTo(x2, y2);
        }

        public void AddTriangle(double x1, double y1, double x2, double y2, double x3, double y3)
        {
            MoveTo(x1, y1);
            LineTo(x2, y2);
            LineTo(x3, y3);
            ClosePath(true);
        }

        public void AddRectangle(double x, double y, double width, double height)
        {
            SyncPath();
            pathRenderer.Rect(x, y, width, height);
        }

        public void AddCircle(double x, double y, double radius)
        {
            SyncPath();
            pathRenderer.Circle(x, y, radius);
        }

        /// <summary>
        /// Angles in radians from the +x axis, clockwise on screen.
        /// </summary>
        public void AddArc(double x, double y, double radius, double startAngle, double endAngle)
        {
            SyncPath();
            pathRenderer.Arc(x, y, radius, startAngle, endAngle);
        }

        /// <summary>
        /// Corner radii from the top left, clockwise.
        /// </summary>
        public void AddRoundedRectangle(double x, double y, double width, double height, double topLeft, double topRight, double bottomRight, double bottomLeft)
        {
            // Starts after the top-left corner on the top edge and goes clockwise through four
            // quarter arcs, one per corner. Example: (0,0,100,50) with radius 10 starts at (10,0),
            // with corner centres (90,10), (90,40), (10,40) and (10,10). A radius of 0 puts the
            // arc on the corner point.
            SyncPath();
            pathRenderer.MoveTo(x + topLeft, y);
            pathRenderer.Arc(x + width - topRight, y + topRight, topRight, -MathHelper.PiOver2, 0);
            pathRenderer.Arc(x + width - bottomRight, y + height - bottomRight, bottomRight, 0, MathHelper.PiOver2);
            pathRenderer.Arc(x + bottomLeft, y + height - bottomLeft, bottomLeft, MathHelper.PiOver2, MathHelper.Pi);
            pathRenderer.Arc(x + topLeft, y + topLeft, topLeft, MathHelper.Pi, MathHelper.Pi * 1.5);
            pathRenderer.ClosePath(true);
        }

        /// <summary>
        /// Colour and width are set on the renderer and stay there until the next Stroke.
        /// </summary>
        public void Stroke(Color color, float width = 1)
        {
            SyncPath();
            pathRenderer.StrokeStyleColor = color;
            pathRenderer.LineWidth = width;
            pathRenderer.Stroke();
        }

        /// <summary>
        /// Tessellated with the even-odd rule, so concave paths and holes fill correctly.
        /// </summary>
        public void Fill(Color color)
        {
            SyncPath();
            pathRenderer.FillStyleColor = color;
            pathRenderer.Fill(true);
        }

        public void FillRectangle(float x, float y, float width, float height, Color color, float cornerRadius = 0)
        {
            // The transparent outline leaves only the fill.
            DrawRectangle(x, y, width, height, color, Color.Transparent, 0, cornerRadius);
        }

        public void FillCircle(float x, float y, float radius, Color color)
        {
            BeginPath();
            AddCircle(x, y, radius);
            Fill(color);
        }

        /// <summary>
        /// Degrees clockwise from the top, as in the other DrawCircle; an end at or before the
        /// start goes on through 360.
        /// </summary>
        public void DrawCircle(float x, float y, float radius, Color color, float width, float startAngle = 0, float endAngle = 360)
        {
            // Example: start 300 and end 60 become 300 to 420, an arc of 120°. Equal angles such
            // as 90 and 90 become a full circle.
            if (endAngle <= startAngle)
            {
                endAngle += 360;
            }
            BeginPath();
            if (endAngle - startAngle >= 360)
            {
                AddCircle(x, y, radius);
            }
            else
            {
                // Subtracting 90° turns angles measured from the top into the renderer's angles
                // from +x.
                AddArc(x, y, radius, MathHelper.ToRadians(startAngle - 90), MathHelper.ToRadians(endAngle - 90));
            }
            Stroke(color, width);
        }

        public void DrawRectangle(Rectangle rectangle, Color fillColor)
        {
            DrawRectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, fillColor, Color.Transparent, 0, 0);
        }

        public void DrawRectangle(Rectangle rectangle, Color fillColor, Color outlineColor, float thickness, float cornerRadius)
        {
            DrawRectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, fillColor, outlineColor, thickness, cornerRadius);
        }

        public void DrawRectangle(float x, float y, float width, float height, Color fillColor, Color outlineColor, float thickness = 1, float cornerRadius = 0)
        {
            DrawRectangle(x, y, width, height, fillColor, outlineColor, thickness, cornerRadius, cornerRadius, cornerRadius, cornerRadius);
        }

        /// <summary>
        /// A colour with alpha 0 skips that part; the outline is centred on the edges.
        /// </summary>
        public void DrawRectangle(float x, float y, float width, float height, Color fillColor, Color outlineColor, float thickness, float topLeft, float topRight, float bottomRight, float bottomLeft)
        {
            // One path serves both: the fill first, then the outline stroked over it.
            BeginPath();
            AddRoundedRectangle(x, y, width, height, topLeft, topRight, bottomRight, bottomLeft);
            if (fillColor.A != 0)
            {
                Fill(fillColor);
            }
            if (outlineColor.A != 0)
            {
                Stroke(outlineColor, thickness);
            }
        }

        /// <summary>
        /// A sprite line one pixel thick, not a path.
        /// </summary>
        public void DrawLine(Vector2 start, Vector2 end, Color color)
        {
            DrawLine(ref start, ref end, color, 1);
        }

        /// <summary>
        /// A font is a TrueType file by name, with or without its .ttf, at a size in points (96 dpi).
        /// </summary>
        public int GetFont(string name, float size)
        {
            // Example: ("Sans", 12) gives the key "Sans/12" and the file "Sans.ttf", looked for in
            // each of FontDirectories in order.
            string key = name + "/" + size;
            if (!textFonts.TryGetValue(key, out int font))
            {
                textRenderer ??= new TextRenderer(GraphicsDevice, 96, 32, 128, 512);
                if (!typeFaces.TryGetValue(name, out int typeFace))
                {
                    string file = name.EndsWith(".ttf", StringComparison.OrdinalIgnoreCase) ? name : name + ".ttf";
                    // The first directory that holds the file wins.
                    string path = FontDirectories.Select(d => d + file).FirstOrDefault(System.IO.File.Exists) ?? FallbackFont;
                    typeFace = textRenderer.CreateTypeFace(path);
                    // Cached by name without size, so every size of one name shares one type face.
                    typeFaces.Add(name, typeFace);
                }
                font = textRenderer.CreateFont(typeFace, size);
                textFonts.Add(key, font);
            }
            return font;
        }

        public Vector2 MeasureString(int font, string text)
        {
            return textRenderer.MeasureString(font, text);
        }

        public Vector2 MeasureString(int font, StringBuilder text)
        {
            return textRenderer.MeasureString(font, text);
        }

        /// <summary>
        /// The size of the text in a box of that width and height; lines are not broken, so a
        /// longer text takes the whole box.
        /// </summary>
        public Vector2 MeasureString(int font, StringBuilder text, float width, float height)
        {
            // Each axis is capped separately by the box.
            return Vector2.Min(textRenderer.MeasureString(font, text), new Vector2(width, height));
        }

        public void DrawString(string text, float x, float y, int font, Color color)
        {
            // NoClipping with an empty box draws the text with its top left at (x, y).
            DrawString(textBuilder.Clear().Append(text), x, y, 0, 0, font, color, TextFormatFlags.NoClipping);
        }

        public void DrawString(int font, Vector2 position, Color color, string text)
        {
            DrawString(text, position.X, position.Y, font, color);
        }

        public void DrawString(StringBuilder text, float x, float y, int font, Color color)
        {
            DrawString(text, x, y, 0, 0, font, color, TextFormatFlags.NoClipping);
        }

        /// <summary>
        /// With shadow, the text goes first in the shadow colour, moved right and down by the
        /// offset.
        /// </summary>
        public void DrawString(string text, float x, float y, int font, Color color, bool shadow, Color shadowColor, float shadowOffset)
        {
            DrawString(textBuilder.Clear().Append(text), x, y, font, color, shadow, shadowColor, shadowOffset);
        }

        public void DrawString(StringBuilder text, float x, float y, int font, Color color, bool shadow, Color shadowColor, float shadowOffset)
        {
            if (shadow)
            {
                // The shadow is drawn first so the text covers it.
                DrawString(text, x + shadowOffset, y + shadowOffset, font, shadowColor);
            }
            DrawString(text, x, y, font, color);
        }

        public void DrawString(string text, float x, float y, float width, float height, int font, Color color)
        {
            DrawString(textBuilder.Clear().Append(text), x, y, width, height, font, color, TextFormatFlags.Default);
        }

        public void DrawString(StringBuilder text, float x, float y, float width, float height, int font, Color color)
        {
            DrawString(text, x, y, width, height, font, color, TextFormatFlags.Default);
        }

        public void DrawString(string text, float x, float y, float width, float height, int font, Color color, TextFormatFlags flags)
        {
            DrawString(textBuilder.Clear().Append(text), x, y, width, height, font, color, flags);
        }

        public void DrawString(string text, ref Rectangle bounds, int font, Color color, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment)
        {
            DrawString(textBuilder.Clear().Append(text), bounds, font, color, verticalAlignment, horizontalAlignment);
        }

        public void DrawString(StringBuilder text, ref Rectangle bounds, int font, Color color, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment)
        {
            DrawString(text, bounds, font, color, verticalAlignment, horizontalAlignment);
        }

        /// <summary>
        /// Lines are not broken here, so wrap has no effect.
        /// </summary>
        public void DrawString(string text, ref Rectangle bounds, int font, Color color, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment, bool wrap)
        {
            DrawString(text, ref bounds, font, color, verticalAlignment, horizontalAlignment);
        }

        public void DrawString(StringBuilder text, Rectangle bounds, int font, Color color, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment)
        {
            // Example: Center and Right give VerticalCenter | Right.
            TextFormatFlags flags = verticalAlignment == VerticalAlignment.Center ? TextFormatFlags.VerticalCenter : verticalAlignment == VerticalAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.Top;
            flags |= horizontalAlignment == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : horizontalAlignment == HorizontalAlignment.Right ? TextFormatFlags.Right : TextFormatFlags.Left;
            DrawString(text, bounds.X, bounds.Y, bounds.Width, bounds.Height, font, color, flags);
        }

        /// <summary>
        /// Places the text in the box by the flags (top left by default) and clips it to the box
        /// unless NoClipping is given. WordBreak and the ellipses are not applied.
        /// </summary>
        public void DrawString(StringBuilder text, float x, float y, float width, float height, int font, Color color, TextFormatFlags flags)
        {
            // Offsets come from the measured size of the text, so text wider than the box gets a
            // negative offset and overhangs both sides when centred. Example: box width 100, text
            // 60 wide, HorizontalCenter: x moves by 20.
            Vector2 size = textRenderer.MeasureString(font, text);
            if ((flags & TextFormatFlags.HorizontalCenter) != 0)
            {
                x += (width - size.X) * 0.5f;
            }
            else if ((flags & TextFormatFlags.Right) != 0)
            {
                x += width - size.X;
            }
            if ((flags & TextFormatFlags.VerticalCenter) != 0)
            {
                y += (height - size.Y) * 0.5f;
            }
            else if ((flags & TextFormatFlags.Bottom) != 0)
            {
                y += height - size.Y;
            }

            bool clip = (flags & TextFormatFlags.NoClipping) == 0;
            if (clip)
            {
                // The box as the transform turns it (a map's aircraft glyph is drawn rotated): the rectangle around its corners.
                float right = x + Math.Max(width, size.X), bottom = y + Math.Max(height, size.Y);
                Vector2[] corners = { new Vector2(x, y), new Vector2(right, y), new Vector2(x, bottom), new Vector2(right, bottom) };
                // The corners are taken to screen space and their bounding box is pushed as the
                // clip; PushClip then cuts it to any outer clip. Example: under a 90° turn, a box
                // 40 wide and 10 high becomes a clip 10 wide and 40 high.
                Vector2.Transform(corners, ref cachedTransform, corners);
                Vector2 topLeft = Vector2.Min(Vector2.Min(corners[0], corners[1]), Vector2.Min(corners[2], corners[3]));
                Vector2 bottomRight = Vector2.Max(Vector2.Max(corners[0], corners[1]), Vector2.Max(corners[2], corners[3]));
                PushClip(new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)Math.Ceiling(bottomRight.X - topLeft.X), (int)Math.Ceiling(bottomRight.Y - topLeft.Y)));
            }
            // The text is queued with the paths under the clip pushed above, and is drawn at the
            // next flush.
            SyncPath();
            // Rotation 0 and scale one here; the transform reaches the text through SyncPath.
            textRenderer.DrawText(pathRenderer, text, font, x, y, 0, Vector2.One, color);
            if (clip)
            {
                // Only the clip pushed above is undone; the text already keeps that clip in the
                // queue.
                Pop();
            }
        }
    }
}
