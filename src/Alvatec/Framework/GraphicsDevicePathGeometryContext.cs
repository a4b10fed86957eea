/*
 * Turns path figures into triangles for stencil drawing. BeginFigure, AddPoint, the Bézier methods
 * and EndFigure grow the fill and stroke vertex and index lists. SetData then packs those lists,
 * plus a cover quad over their bounds, into buffers on a PathGeometry. Fill is a triangle fan from
 * each figure's start point, and each stroked segment becomes its own four-vertex quad. Curves are
 * flattened into pieces that all go through AddPoint, which tracks the pen in currentPoint. The
 * lists are never cleared, so one instance serves one compile.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    internal class GraphicsDevicePathGeometryContext
    {
        #region Members
        Vector2 currentFigureStartPoint;

        /// <summary>
        /// Pen position: the start of the next segment, and the value AddPoint compares against to
        /// drop repeated points.
        /// </summary>
        Vector2 currentPoint;

        /// <summary>
        /// Index of the first 2D position of the current figure.
        /// </summary>
        int currentFigureFillStartIndex;

        /// <summary>
        /// =StrokeWidth/2
        /// </summary>
        float strokeWidthOver2;

        bool currentFigureIsClosed;

        bool currentFigureIsFilled;

        /// <summary>
        /// Fill vertices of all figures in order; each filled figure adds its start point, then
        /// each distinct point added after it.
        /// </summary>
        List<VertexPosition2Texture> fillStencilVertices = new List<VertexPosition2Texture>();

        /// <summary>
        /// Triples of indices into fillStencilVertices, one fan triangle (figure start, previous
        /// point, new point) per added point from the third on.
        /// </summary>
        List<short> lineFillStencilIndices = new List<short>();

        List<short> curveFillStencilIndices = new List<short>();

        List<VertexPosition2Texture> strokeStencilVertices = new List<VertexPosition2Texture>();

        /// <summary>
        /// Six indices per stroked segment, counted from the start of strokeStencilVertices rather
        /// than from the combined buffer.
        /// </summary>
        List<short> lineStrokeStencilIndices = new List<short>();

        List<short> curveStrokeStencilIndices = new List<short>();

        #region Properties
        public GraphicsDevice GraphicsDevice { get; private set; }
        #endregion
        #endregion

        #region Methods
        public GraphicsDevicePathGeometryContext(GraphicsDevice graphicsDevice, float strokeWidth)
        {
            GraphicsDevice = graphicsDevice;
            strokeWidthOver2 = strokeWidth * 0.5f;
        }

        public void BeginFigure(Vector2 startPoint, bool isFilled, bool isClosed)
        {
            currentFigureIsFilled = isFilled;
            currentFigureIsClosed = isClosed;
            // Every fan triangle of this figure uses this index as its hub; an unfilled figure
            // still sets it but adds no vertex.
            currentFigureFillStartIndex = fillStencilVertices.Count;

            if (currentFigureIsFilled)
            {
                fillStencilVertices.Add(new VertexPosition2Texture(startPoint));
            }

            currentFigureStartPoint = startPoint;
            currentPoint = startPoint;
        }

        public void EndFigure()
        {
            if (currentFigureIsClosed)
            {
                // The closing segment is always stroked, whatever the figure's own segments said;
                // if the pen already sits at the start, AddPoint drops it.
                AddPoint(currentFigureStartPoint, true);
            }
        }

        public void AddPoint(Vector2 point, bool isStroked)
        {
            // Skipping a repeat keeps the direction computed below from being a zero vector when
            // it is normalized.
            if (point != currentPoint)
            {
                if (currentFigureIsFilled)
                {
                    // A triangle needs the hub plus at least one earlier point. Example: start at
                    // index 0 and one added point at index 1 gives Count 2; the next point passes
                    // 1 > 0, emits (0, 1, 2) and is then stored at index 2.
                    if (fillStencilVertices.Count - 1 > currentFigureFillStartIndex)
                    { 
                        lineFillStencilIndices.Add((short)currentFigureFillStartIndex);
                        lineFillStencilIndices.Add((short)(fillStencilVertices.Count - 1));
                        lineFillStencilIndices.Add((short)(fillStencilVertices.Count));
                    }

                    fillStencilVertices.Add(new VertexPosition2Texture(point));
                }

                if (isStroked)
                {
                    Vector2 line0 = currentPoint;
                    Vector2 line1 = point;
                    Vector2 diff1 = Vector2.Zero;
                    Vector2 lineDiff = Vector2.Zero;
                    // diff1 becomes the segment's unit direction and lineDiff its perpendicular
                    // (-y, x). The perpendicular is scaled to half the stroke width and the
                    // direction to an eighth of it, so both ends of the quad reach slightly past
                    // the segment's endpoints.
                    Vector2.Subtract(ref line1, ref line0, out diff1);
                    Vector2.Normalize(ref diff1, out diff1);
                    lineDiff.X = -diff1.Y;
                    lineDiff.Y = diff1.X;
                    Vector2.Multiply(ref diff1, strokeWidthOver2 * 0.25f, out diff1);
                    Vector2.Multiply(ref lineDiff, strokeWidthOver2, out lineDiff);
                    
                    // line
                    lineStrokeStencilIndices.Add((short)(strokeStencilVertices.Count + 0));
                    lineStrokeStencilIndices.Add((short)(strokeStencilVertices.Count + 1));
                    lineStrokeStencilIndices.Add((short)(strokeStencilVertices.Count + 3));
                    lineStrokeStencilIndices.Add((short)(strokeStencilVertices.Count + 3));
                    lineStrokeStencilIndices.Add((short)(strokeStencilVertices.Count + 1));
                    lineStrokeStencilIndices.Add((short)(strokeStencilVertices.Count + 2));
                    // Indices above were taken from Count before these Adds, so they point at the
                    // corners appended here: start+normal, end+normal, end-normal, start-normal.
                    // Example: (0,0) to (10,0) with stroke width 4 gives (-0.5,2), (10.5,2),
                    // (10.5,-2), (-0.5,-2).
                    strokeStencilVertices.Add(new VertexPosition2Texture(new Vector2(line0.X + lineDiff.X - diff1.X, line0.Y + lineDiff.Y - diff1.Y)));
                    strokeStencilVertices.Add(new VertexPosition2Texture(new Vector2(line1.X + lineDiff.X + diff1.X, line1.Y + lineDiff.Y + diff1.Y)));
                    strokeStencilVertices.Add(new VertexPosition2Texture(new Vector2(line1.X - lineDiff.X + diff1.X, line1.Y - lineDiff.Y + diff1.Y)));
                    strokeStencilVertices.Add(new VertexPosition2Texture(new Vector2(line0.X - lineDiff.X - diff1.X, line0.Y - lineDiff.Y - diff1.Y)));
                }

                currentPoint = point;
            }
        }

        public void QuadraticBezierTo(Vector2 cp, Vector2 p, bool isStroked)
        {
            // To convert a quadratic Bézier to a cubic Bézier, 
            // you start at the same end points Pstart and Pend as your original 
            // Bézier curve, but you'll need to add two control points 
            // Pctrl1and Pctrl2 based on the original curve's single control point:
            //
            //     Pctrl1 = Pstart + 2/3(Pctrl - Pstart)
            //     Pctrl2 = Pend + 2/3(Pctrl - Pend)

            float x1 = this.currentPoint.X;
            float y1 = this.currentPoint.Y;
            float x2 = cp.X;
            float y2 = cp.Y;
            float x3 = p.X;
            float y3 = p.Y;
            // Example: pen (0,0), control (3,3) and end (6,0) give cubic controls (2,2) and (4,2).
            Vector2 p2 = new Vector2(x1 + 0.6666667f * (x2 - x1), y1 + 0.6666667f * (y2 - y1));
            Vector2 p3 = new Vector2(x3 + 0.6666667f * (x2 - x3), y3 + 0.6666667f * (y2 - y3));
            this.CubicBezier(this.currentPoint, p2, p3, p, isStroked, 0);
        }

        /// <summary>
        /// Flattens a cubic by recursive halving until a piece is flat enough, then adds only that
        /// piece's end point, since its start is already the pen.
        /// </summary>
        void CubicBezier(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, bool isStroked, int level)
        {
            // A piece still not flat at level 10 splits into calls that return here without adding
            // a point, so one curve yields at most 1024 points.
            if (level > 10)
            {
                return;
            }

            float x1 = p1.X;
            float y1 = p1.Y;
            float x2 = p2.X;
            float y2 = p2.Y;
            float x3 = p3.X;
            float y3 = p3.Y;
            float x4 = p4.X;
            float y4 = p4.Y;

            float dx = x4 - x1;
            float dy = y4 - y1;
            // d2 and d3 are cross products: each control point's distance from the chord times the
            // chord length. Comparing their squared sum with 0.125 times the squared length
            // cancels the length, so a piece counts as flat when the two distances sum to under
            // about 0.354 units; e.g. 0.1 and 0.2 give 0.09 < 0.125.
            float d2 = (float)System.Math.Abs(((x2 - x4) * dy - (y2 - y4) * dx));
            float d3 = (float)System.Math.Abs(((x3 - x4) * dy - (y3 - y4) * dx));
            if ((d2 + d3) * (d2 + d3) < 0.125f * (dx * dx + dy * dy))
            {
                Vector2 p = new Vector2(x4, y4);
                AddPoint(p, isStroked);
                return;
            }

            // Subdivide into 2 sub-segments
            float x12 = (x1 + x2) / 2;
            float y12 = (y1 + y2) / 2;
            float x23 = (x2 + x3) / 2;
            float y23 = (y2 + y3) / 2;
            float x34 = (x3 + x4) / 2;
            float y34 = (y3 + y4) / 2;
            float x123 = (x12 + x23) / 2;
            float y123 = (y12 + y23) / 2;
            float x234 = (x23 + x34) / 2;
            float y234 = (y23 + y34) / 2;
            float x1234 = (x123 + x234) / 2;
            float y1234 = (y123 + y234) / 2;
            // These are the de Casteljau points at t = 0.5: mp lies on the curve, (p1, c1, c3, mp)
            // is the first half and (mp, c4, c2, p4) the second.
            Vector2 c1 = new Vector2(x12, y12);
            Vector2 c2 = new Vector2(x34, y34);
            Vector2 c3 = new Vector2(x123, y123);
            Vector2 c4 = new Vector2(x234, y234);
            Vector2 mp = new Vector2(x1234, y1234);

            // draw each sub-segment
            CubicBezier(p1, c1, c3, mp, isStroked, level + 1);
            // The first half runs first so points are added in order along the curve.
            CubicBezier(mp, c4, c2, p4, isStroked, level + 1);
        }

        public void CubicBezierTo(Vector2 p2, Vector2 p3, Vector2 p4, bool isStroked)
        {
            this.CubicBezier(this.currentPoint, p2, p3, p4, isStroked, 0);
        }

        internal void SetData(PathGeometry pathGeometry)
        {
            // compute bounds
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            // Bounds span both fill and stroke vertices, so stroke quads widen them past the path
            // itself; with neither, min and max keep their starting extremes.
            foreach (var v in fillStencilVertices)
            {
                VertexPosition2Texture p = v;
                min.X = Math.Min(p.Position.X, min.X);
                min.Y = Math.Min(p.Position.Y, min.Y);
                max.X = Math.Max(p.Position.X, max.X);
                max.Y = Math.Max(p.Position.Y, max.Y);
            }

            foreach (var v in strokeStencilVertices)
            {
                VertexPosition2Texture p = v;
                min.X = Math.Min(p.Position.X, min.X);
                min.Y = Math.Min(p.Position.Y, min.Y);
                max.X = Math.Max(p.Position.X, max.X);
                max.Y = Math.Max(p.Position.Y, max.Y);
            }

            pathGeometry.Bounds = new RectangleF(min.X, min.Y, max.X - min.X, max.Y - min.Y);

            // add cover/anchor stencil
            var coverStencilVertices = new VertexPosition2Texture[4];
            // The cover quad spans the bounds with texture coordinates running 0 to 1 across it.
            coverStencilVertices[0].Position.X = (float)min.X; coverStencilVertices[0].Position.Y = (float)min.Y;
            coverStencilVertices[0].TextureCoordinate = new Vector2(0.0f, 0.0f);
            coverStencilVertices[1].Position.X = (float)max.X; coverStencilVertices[1].Position.Y = (float)min.Y;
            coverStencilVertices[1].TextureCoordinate = new Vector2(1.0f, 0.0f);
            coverStencilVertices[2].Position.X = (float)max.X; coverStencilVertices[2].Position.Y = (float)max.Y;
            coverStencilVertices[2].TextureCoordinate = new Vector2(1.0f, 1.0f);
            coverStencilVertices[3].Position.X = (float)min.X; coverStencilVertices[3].Position.Y = (float)max.Y;
            coverStencilVertices[3].TextureCoordinate = new Vector2(0.0f, 1.0f);
            var coverStencilIndices = new short[] { 0, 1, 3, 3, 1, 2 };

            // build vertex buffer
            if (pathGeometry.vertexBuffer != null && !pathGeometry.vertexBuffer.IsDisposed)
            {
                pathGeometry.vertexBuffer.Dispose();
            }

            // The cover quad alone makes this at least 4, and the index count below at least 6.
            int vertexCount = fillStencilVertices.Count + strokeStencilVertices.Count + coverStencilVertices.Length;
            if (vertexCount > 0)
            {
                var vertices = new List<VertexPosition2Texture>(vertexCount);
                vertices.AddRange(fillStencilVertices);
                vertices.AddRange(strokeStencilVertices);
                vertices.AddRange(coverStencilVertices);
                pathGeometry.vertexBuffer = new VertexBuffer(GraphicsDevice, VertexPosition2Texture.VertexDeclaration, vertexCount, BufferUsage.None);
                pathGeometry.vertexBuffer.SetData(vertices.ToArray());
            }

            // build index buffer
            if (pathGeometry.indexBuffer != null && !pathGeometry.indexBuffer.IsDisposed)
            {
                pathGeometry.indexBuffer.Dispose();
            }

            int indicesCount = lineFillStencilIndices.Count + curveFillStencilIndices.Count + lineStrokeStencilIndices.Count + coverStencilIndices.Length;
            if (indicesCount > 0)
            {
                var indices = new List<short>(indicesCount);

                // Each tuple holds the range's first vertex in the combined buffer, its vertex
                // count, its start in the index buffer (indices.Count before its AddRange) and its
                // triangle count. Fill indices already count from 0, while stroke and cover
                // indices count from their own list's start, so Item1 is the offset they need.
                pathGeometry.anchorStencilDrawParams = Tuple.Create(0, fillStencilVertices.Count, indices.Count, lineFillStencilIndices.Count / 3);
                indices.AddRange(lineFillStencilIndices);
                
                pathGeometry.curveStencilDrawParams = Tuple.Create(0, fillStencilVertices.Count, indices.Count, curveFillStencilIndices.Count / 3);
                indices.AddRange(curveFillStencilIndices);
                
                pathGeometry.lineStrokeStencilDrawParams = Tuple.Create(fillStencilVertices.Count, strokeStencilVertices.Count, indices.Count, lineStrokeStencilIndices.Count / 3);
                indices.AddRange(lineStrokeStencilIndices);
                
                pathGeometry.coverDrawParams = Tuple.Create(fillStencilVertices.Count + strokeStencilVertices.Count, coverStencilVertices.Length, indices.Count, coverStencilIndices.Length / 3);
                indices.AddRange(coverStencilIndices);
                
                pathGeometry.indexBuffer = new IndexBuffer(GraphicsDevice, IndexElementSize.SixteenBits, indicesCount, BufferUsage.None);
                pathGeometry.indexBuffer.SetData(indices.ToArray());
            }
        }

        #endregion
    }
}
