/*
 * Turns canvas-style 2D drawing calls into batches of triangles. Path calls store points, already
 * multiplied by the current transform, in subpaths, and curves and arcs are flattened into line
 * points. Stroke, Fill and DrawImage then turn those points or image quads into vertices and
 * indices, grouped into draw commands. Styles, transform, clip and sampler live in one State value
 * that Save and Restore push and pop. A typical sequence is BeginPath, MoveTo/LineTo/curve calls,
 * ClosePath, then Stroke or Fill, repeated, and finally Submit, which hands the shared arrays to a
 * callback and empties them. Without tessellation, a non-convex fill becomes Stencil geometry plus
 * a Cover quad; a convex one becomes directly drawn triangles with a soft edge.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LibTessDotNet;

namespace Alvatec.Framework
{
    public class PathRenderer
    {
        /// <summary>
        /// A path point in output (transformed) coordinates. X and Y are set when the point is
        /// added. The other fields are scratch values that Stroke and Fill overwrite in place each
        /// time they run: dx and dy hold the unit direction of the segment leaving this point, dmx
        /// and dmy an extrusion or normal vector, Length that segment's length, and CosAngle a
        /// projection that Stroke uses for pattern coordinates.
        /// </summary>
        private struct Point
        {
            public double X;
            public double Y;

            public double dx;
            public double dy;
            public double dmx;
            public double dmy;
            public double Length;
            public double CosAngle;

            /// <summary>
            /// Only the position is given; the scratch fields start at zero and mean nothing until
            /// a Stroke or Fill pass sets them.
            /// </summary>
            public Point(double x, double y)
            {
                this.X = x;
                this.Y = y;
                this.dx = 0;
                this.dy = 0;
                this.dmx = 0;
                this.dmy = 0;
                this.Length = 0;
                this.CosAngle = 0;
            }
        }

        /// <summary>
        /// One output vertex in output coordinates. Every producer here stores either a color
        /// already multiplied by GlobalAlpha or a transparent color. U and V are texture
        /// coordinates whose scale depends on which method made the vertex.
        /// </summary>
        public struct Vertex
        {
            public float X;
            public float Y;
            public Color Color;
            public float U;
            public float V;
            public Vertex(float x, float y, Color color, float u, float v)
            {
                this.X = x;
                this.Y = y;
                this.Color = color;
                this.U = u;
                this.V = v;
            }
        }

        /// <summary>
        /// Stroke, DrawImage and the convex or tessellated Fill paths emit Default commands. A
        /// non-convex Fill emits Stencil commands followed by one Cover command holding its
        /// bounding quad.
        /// </summary>
        public enum DrawCommandType
        {
            Default,
            Stencil,
            Cover
        }

        /// <summary>
        /// A run of triangles sharing type, texture, clip rectangle and sampler. IndexCount indices
        /// starting at StartIndex are read from the shared index array, and those indices are
        /// absolute positions in the shared vertex array.
        /// </summary>
        public struct DrawCommand
        {
            // metadata
            public int BaseVertex;
            public int StartVertex;
            public int VertexCount;
            public int StartIndex;
            public int IndexCount;
            public DrawCommandType Type;
            public Texture2D Texture;
            public Rectangle ClipRectangle;
            public SamplerState SamplerState;
            public Vector3D MinBound;
            public Vector3D MaxBound;
            public uint Id;
        }

        /// <summary>
        /// Only the first drawCommandCount entries are live. The last entry is the one Stroke, Fill
        /// and DrawImage extend by adding to its IndexCount and VertexCount after
        /// EnsureDrawCommand.
        /// </summary>
        private DrawCommand[] drawCommands;
        private int drawCommandCount;

        /// <summary>
        /// A run of consecutive entries in points. Convex is whatever the caller passed to
        /// ClosePath and is not checked against the geometry.
        /// </summary>
        private struct Subpath
        {
            public int FirstPoint;
            public int PointCount;
            public bool Closed;
            public bool Convex;
            /// <summary>
            /// MoveTo starts the bounds inverted (MinX at double.MaxValue, MaxX at double.MinValue)
            /// so the first point sets them. They are in output coordinates and feed Fill's texture
            /// mapping and cover quad.
            /// </summary>
            public double MinX;
            public double MinY;
            public double MaxX;
            public double MaxY;
        }

        /// <summary>
        /// BeginPath sets subpathCount to zero without clearing the array, so entries past the
        /// count are stale.
        /// </summary>
        private Subpath[] subpaths;
        private int subpathCount;

        /// <summary>
        /// Flat store of every subpath's points. Each subpath owns the contiguous range FirstPoint
        /// to FirstPoint + PointCount - 1, in the order the points were added.
        /// </summary>
        private Point[] points;
        private int pointCount;

        /// <summary>
        /// Every setting that Save and Restore snapshot together, including the transform and its
        /// cached inverse.
        /// </summary>
        private struct State
        {
            public double GlobalAlpha;
            public Color StrokeStyleColor;
            public Texture2D StrokeStylePattern;
            public double StrokeStyleScaleX;
            public double StrokeStyleScaleY;
            public double StrokeStyleOffsetX;
            public double StrokeStyleOffsetY;
            public double LineWidth;
            public Color FillStyleColor;
            public Texture2D FillStylePattern;
            public double FillStyleScaleX;
            public double FillStyleScaleY;
            public double FillStyleOffsetX;
            public double FillStyleOffsetY;
            public double FillStyleRotation;
            /// <summary>
            /// Transform maps local coordinates to output coordinates using row vectors (x' = x*M11
            /// + y*M21 + M41). InverseTransform is recomputed only when InverseTransformDirty is
            /// set and a curve call needs it.
            /// </summary>
            public MatrixD Transform;
            public MatrixD InverseTransform;
            public bool InverseTransformDirty;
            public Rectangle ClipRectangle;
            public SamplerState SamplerState;
            public TextAlign TextAlign;
            public double ShadowOffsetX;
            public double ShadowOffsetY;
            public Color ShadowColor;
            public bool ImageSmoothingEnabled;
            public bool SnapImageToGridEnabled;
            public bool EdgeSmoothingEnabled;
            public bool CoverageToAlphaEnabled;
            public bool StrokeStylePatternAlongPath;
        }

        /// <summary>
        /// Save/Restore stack; only the first stateCount entries are meaningful.
        /// </summary>
        private State[] states;
        private int stateCount;

        /// <summary>
        /// The live settings that every property reads and writes. Being a value type, it is copied
        /// field by field on Save; texture and sampler references in it point to the same objects
        /// in both copies.
        /// </summary>
        private State state;

        /// <summary>
        /// Batch vertices; only the first vertexCount are live until Submit resets the count.
        /// </summary>
        private Vertex[] vertices;
        private int vertexCount;

        private int[] indices;
        private int indexCount;

        /// <summary>
        /// Every growable array here resizes to the larger of the exact size needed and 1.5 times
        /// its current length, so 256 entries grow to 384. Sizes never shrink.
        /// </summary>
        private const float ArrayGrowthFactor = 1.5f;

        /// <summary>
        /// Shared scratch matrix used by Scale, Rotate and Translate to build the step they compose
        /// onto the transform.
        /// </summary>
        private MatrixD scratchTransform;

        /// <summary>
        /// One tessellator shared by every Fill(true) call; contours are added to it and
        /// tessellated within the same call.
        /// </summary>
        private Tess tess = new Tess() { UsePooling = false };

        /// <summary>
        /// Initial capacities are 64 saved states and 256 points, subpaths, commands and vertices.
        /// The defaults below go through the public properties, which all store into state, so the
        /// current state starts with them.
        /// </summary>
        public PathRenderer(SamplerState samplerState)
        {
            states = new State[64];
            points = new Point[256];
            subpaths = new Subpath[256];
            drawCommands = new DrawCommand[256];
            vertices = new Vertex[256];
            // With 256 vertices this is (256 / 2 - 1) * 6 = 762 entries.
            indices = new int[(vertices.Length / 2 - 1) * 6]; // max triangles each with 3 indices

            GlobalAlpha = 1;
            LineWidth = 1;
            StrokeStyleColor = Color.Black;
            StrokeStyleOffsetY = 0;
            StrokeStyleScaleX = 1;
            StrokeStyleScaleY = 1;

            // With 1, a new point closer than distance 1 to the previous one is dropped. A curve
            // piece counts as flat once its two control points' distances from the chord add up to
            // less than 1.
            DistanceToleranceSquared = 1.0f;

            FillStyleColor = Color.Black;
            FillStyleOffsetX = 0;
            FillStyleOffsetY = 0;
            FillStyleScaleX = 1;
            FillStyleScaleY = 1;
            FillStyleRotation = 0;

            ShadowColor = Color.TransparentBlack;
            ShadowOffsetX = 0;
            ShadowOffsetY = 0;

            EdgeSmoothingEnabled = true;
            CoverageToAlphaEnabled = true;
            SnapImageToGridEnabled = true;

            // The sampler passed in becomes the current state's sampler and is copied into each
            // new draw command.
            SamplerState = samplerState;

            // Sets an identity transform with a clean inverse. Without it the default State would
            // hold all-zero matrices, and AddPoint would send every point to the origin.
            ResetTransform();
        }

        /// <summary>
        /// Squared so comparisons avoid a square root. AddPoint drops a point whose squared
        /// distance to the previous stored point, in output coordinates, is strictly below it.
        /// TesselateCubicBezier uses it as the flatness bound in local coordinates.
        /// </summary>
        public double DistanceToleranceSquared { get; set; }

        // Public methods

        public void Save()
        {
            // The stack grows by the shared growth rule, so nesting depth is limited only by
            // memory.
            if (stateCount + 1 > states.Length)
            {
                Array.Resize(ref this.states, Math.Max(stateCount + 1, (int)(states.Length * ArrayGrowthFactor)));
            }
            // The whole State value is copied, including the transform, its cached inverse and the
            // dirty flag.
            states[stateCount++] = state; // save state
        }

        public void Restore()
        {
            // A Restore with an empty stack is ignored and leaves the current state unchanged.
            if (stateCount > 0)
            {
                this.state = this.states[--stateCount];
            }
        }

        public void BeginPath()
        {
            // Only the counts reset. The arrays keep their capacity and stale contents, and
            // geometry already emitted into the batch is untouched.
            subpathCount = 0;
            pointCount = 0;
        }

        public void ClosePath(bool convex = false)
        {
            // With no subpath this does nothing.
            if (subpathCount > 0)
            {
                // No closing point is appended; Stroke and Fill draw the last-to-first edge from
                // the Closed flag. The convex flag decides between the direct and stencil fill
                // paths.
                subpaths[subpathCount - 1].Closed = true;
                subpaths[subpathCount - 1].Convex = convex;
                // MoveTo then opens a new subpath whose single point comes from the stored
                // first-point coordinates, so later LineTo calls do not extend the closed subpath.
                // Stroke and Fill both skip one-point subpaths.
                Point firstPoint = points[subpaths[subpathCount - 1].FirstPoint];
                MoveTo(firstPoint.X, firstPoint.Y);
            }
        }

        public int GetPathPointCount()
        {
            // Counts only the last subpath. After ClosePath that is the one-point subpath MoveTo
            // just opened, so the result is 1, not the closed shape's count.
            if (subpathCount > 0)
            {
                return subpaths[subpathCount - 1].PointCount;
            }
            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static void TransformPoint(ref Point point, ref MatrixD transform, ref Point result)
        {
            // Row-vector 2D affine multiply. x and y go into locals before result is written, so
            // point and result may be the same variable, as AddPoint and the curve methods pass
            // them. Only X and Y of result change.
            double x = point.X * transform.M11 + point.Y * transform.M21 + transform.M41;
            double y = point.X * transform.M12 + point.Y * transform.M22 + transform.M42;
            result.X = x;
            result.Y = y;
        }

        /// <summary>
        /// Appends one local-space point to the current subpath after transforming it, and keeps
        /// the subpath's point count and bounds up to date.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private void AddPoint(double x, double y)
        {
            // Points are transformed as they are added, so a later transform change affects only
            // points added afterwards, not the path already built.
            Point newPoint = new Point(x, y);
            TransformPoint(ref newPoint, ref this.state.Transform, ref newPoint);
            // Precondition: a subpath exists; every caller goes through MoveTo or EnsureSubpath
            // first. The Subpath is copied out because it is a struct, and it is written back at
            // the end.
            Subpath currentSubpath = subpaths[subpathCount - 1];

            // Only the previous point of the same subpath is compared. A point that returns to the
            // subpath's first point, as a closed curve does, is kept.
            if (subpathCount > 0 && currentSubpath.PointCount > 0)
            {
                Point lastPoint = points[pointCount - 1];
                if (PointEquals(newPoint.X, newPoint.Y, lastPoint.X, lastPoint.Y, DistanceToleranceSquared))
                {
                    return;
                }
            }

            if (pointCount + 1 > points.Length)
            {
                Array.Resize(ref points, Math.Max(pointCount + 1, (int)(points.Length * ArrayGrowthFactor)));
            }

            points[pointCount++] = newPoint;

            // Bounds grow in output coordinates, so they describe the shape as drawn, after
            // transform.
            currentSubpath.MinX = Math.Min(currentSubpath.MinX, newPoint.X);
            currentSubpath.MinY = Math.Min(currentSubpath.MinY, newPoint.Y);
            currentSubpath.MaxX = Math.Max(currentSubpath.MaxX, newPoint.X);
            currentSubpath.MaxY = Math.Max(currentSubpath.MaxY, newPoint.Y);
            currentSubpath.PointCount++;

            // Without this write-back the PointCount and bounds changes would stay in the local
            // copy and be lost.
            subpaths[subpathCount - 1] = currentSubpath;
        }

        public void MoveTo(double x, double y)
        {
            // Non-finite coordinates are ignored, leaving the path unchanged.
            if (double.IsNaN(x) || double.IsNaN(y) || double.IsInfinity(x) || double.IsInfinity(y))
            {
                return;
            }

            var subpath = new Subpath();
            subpath.MinX = double.MaxValue;
            subpath.MinY = double.MaxValue;
            subpath.MaxX = double.MinValue;
            subpath.MaxY = double.MinValue;

            // The new subpath starts at the current end of the points array. Its first point,
            // added by AddPoint below, is not tested for duplicates because the subpath is still
            // empty.
            subpath.FirstPoint = pointCount;
            if (subpathCount + 1 > subpaths.Length)
            {
                Array.Resize(ref subpaths, Math.Max(subpathCount + 1, (int)(subpaths.Length * ArrayGrowthFactor)));
            }
            subpaths[subpathCount++] = subpath;
            this.AddPoint(x, y);
        }

        private void EnsureSubpath(double x, double y)
        {
            // Without a current subpath, a line or curve starts at the given point. For LineTo,
            // the following AddPoint with the same coordinates is then dropped as a duplicate
            // whenever the tolerance is positive.
            if (subpathCount == 0)
            {
                this.MoveTo(x, y);
            }
        }

        public void LineTo(double x, double y)
        {
            if (double.IsNaN(x) || double.IsNaN(y) || double.IsInfinity(x) || double.IsInfinity(y))
            {
                return;
            }
            EnsureSubpath(x, y);
            AddPoint(x, y);
        }

        public void BezierCurveTo(double cp1x, double cp1y, double cp2x, double cp2y, double x, double y)
        {
            // Any NaN or infinite argument makes the call do nothing.
            if (double.IsNaN(cp1x) || double.IsNaN(cp1y) || double.IsNaN(cp2x) || double.IsNaN(cp2y) || double.IsNaN(x) || double.IsNaN(y))
            {
                return;
            }

            if (double.IsInfinity(cp1x) || double.IsInfinity(cp1y) || double.IsInfinity(cp2x) || double.IsInfinity(cp2y) || double.IsInfinity(x) || double.IsInfinity(y))
            {
                return;
            }

            // With no current subpath the curve starts at its first control point.
            this.EnsureSubpath(cp1x, cp1y);

            // The last stored point is where the curve starts, but it is in output coordinates
            // while the arguments are local, hence the inverse transform below.
            Point startPoint = points[pointCount - 1];

            // The inverse is computed lazily: transform calls only set the dirty flag, and the
            // first curve after them pays for MatrixD.Invert.
            if (state.InverseTransformDirty)
            {
                MatrixD.Invert(ref state.Transform, out state.InverseTransform);
                state.InverseTransformDirty = false;
            }
            // Transform starting point to local space before tesselating and transform back before exiting
            TransformPoint(ref startPoint, ref state.InverseTransform, ref startPoint);
            double x1 = startPoint.X;
            double y1 = startPoint.Y;

            // Level 0 starts the subdivision. Only the end of each flat piece is added, because
            // the start is already the last stored point.
            this.TesselateCubicBezier(x1, y1, cp1x, cp1y, cp2x, cp2y, x, y, 0);
        }

        public void QuadraticCurveTo(double cpx, double cpy, double x, double y)
        {
            if (double.IsNaN(cpx) || double.IsNaN(cpy) || double.IsNaN(x) || double.IsNaN(y))
            {
                return;
            }

            if (double.IsInfinity(cpx) || double.IsInfinity(cpy) || double.IsInfinity(x) || double.IsInfinity(y))
            {
                return;
            }

            // With no current subpath the curve starts at its control point.
            this.EnsureSubpath(cpx, cpy);

            Point startPoint = points[pointCount - 1];
            if (state.InverseTransformDirty)
            {
                MatrixD.Invert(ref state.Transform, out state.InverseTransform);
                state.InverseTransformDirty = false;
            }
            TransformPoint(ref startPoint, ref state.InverseTransform, ref startPoint);
            double x1 = startPoint.X;
            double y1 = startPoint.Y;

            // quadratic bezier parametization to cubic
            double xfrac1 = 2.0 / 3.0;
            // Each cubic control lies two thirds of the way from an endpoint toward the quadratic
            // control. Start (0,0), control (3,3) and end (6,0) give cubic controls (2,2) and
            // (4,2).
            double cp1x = x1 + xfrac1 * (cpx - x1);
            double cp1y = y1 + xfrac1 * (cpy - y1);
            double cp2x = x + xfrac1 * (cpx - x);
            double cp2y = y + xfrac1 * (cpy - y);
            this.TesselateCubicBezier(x1, y1, cp1x, cp1y, cp2x, cp2y, x, y, 0);
        }

        /// <summary>
        /// Flattens a cubic by recursive midpoint subdivision. A piece that is flat enough adds its
        /// end point through AddPoint, which transforms it. Otherwise it is split at t = 0.5 and
        /// both halves are processed in order, so points arrive from start to end.
        /// </summary>
        private void TesselateCubicBezier(double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4, int level)
        {
            // Calls past level 10 return without adding anything, so one curve adds at most 2^10 =
            // 1024 points.
            if (level > 10)
                return;

            double dx = x4 - x1;
            double dy = y4 - y1;

            // d2 and d3 are the cross products of each control point (relative to the end) with
            // the chord, that is, its distance from the chord line times the chord length.
            double d2 = Math.Abs(((x2 - x4) * dy - (y2 - y4) * dx));
            double d3 = Math.Abs(((x3 - x4) * dy - (y3 - y4) * dx));

            // The test (d2 + d3)^2 < tolerance * chord^2 means the summed control distances are
            // below sqrt(tolerance). With tolerance 1 and chord (0,0)-(10,0), controls at height
            // 0.3 give d2 = d3 = 3 and 36 < 100, so the end is added; controls at height 1 give
            // 400 > 100 and the piece splits. When start and end coincide both sides are 0, so the
            // piece splits.
            if ((d2 + d3) * (d2 + d3) < this.DistanceToleranceSquared * (dx * dx + dy * dy))
            {
                this.AddPoint(x4, y4);
                return;
            }

            // Continue subdivision
            double x12 = (x1 + x2) * 0.5;
            double y12 = (y1 + y2) * 0.5;
            double x23 = (x2 + x3) * 0.5;
            double y23 = (y2 + y3) * 0.5;
            double x34 = (x3 + x4) * 0.5;
            double y34 = (y3 + y4) * 0.5;
            double x123 = (x12 + x23) * 0.5;
            double y123 = (y12 + y23) * 0.5;
            double x234 = (x23 + x34) * 0.5;
            double y234 = (y23 + y34) * 0.5;
            // x1234, y1234 is the curve point at t = 0.5. The midpoints above become the control
            // points of the two halves (de Casteljau).
            double x1234 = (x123 + x234) * 0.5;
            double y1234 = (y123 + y234) * 0.5;

            // The first half runs from the start to the midpoint and the second from the midpoint
            // to the end, in that order, so points are appended along the curve.
            this.TesselateCubicBezier(x1, y1, x12, y12, x123, y123, x1234, y1234, level + 1);
            this.TesselateCubicBezier(x1234, y1234, x234, y234, x34, y34, x4, y4, level + 1);
        }

        public static double PointDistanceSquared(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Strict less-than: points exactly sqrt(tolerance) apart count as different.
        /// </summary>
        public static bool PointEquals(double x1, double y1, double x2, double y2, double distanceToleranceSquared)
        {
            return PointDistanceSquared(x1, y1, x2, y2) < distanceToleranceSquared;
        }

        public void Ellipse(double x, double y, double radiusX, double radiusY, double startAngle, double endAngle, bool ccw = false)
        {
            // Non-finite arguments make the call do nothing, unlike negative radii, which throw
            // below.
            if (double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(radiusX) || double.IsNaN(radiusY) || double.IsNaN(startAngle) || double.IsNaN(endAngle))
            {
                return;
            }

            if (double.IsInfinity(x) || double.IsInfinity(y) || double.IsInfinity(radiusX) || double.IsInfinity(radiusY) || double.IsInfinity(startAngle) || double.IsInfinity(endAngle))
            {
                return;
            }

            // Zero radii are allowed and collapse the arc along that axis.
            if (radiusX < 0)
            {
                throw new ArgumentOutOfRangeException("radiusX");
            }
            if (radiusY < 0)
            {
                throw new ArgumentOutOfRangeException("radiusY");
            }

            // Equal angles add nothing, not even a line to the arc start.
            if (startAngle == endAngle)
            {
                return;
            }

            // The sweep is normalized to its direction: clockwise (ccw false) ends up in (0, 2π]
            // and counterclockwise in [-2π, 0). A sweep of 2π or more becomes exactly one turn.
            // For example, start 0 and end -π/2 clockwise give -π/2 + 2π = 3π/2.
            double deltaAngle = endAngle - startAngle;
            if (ccw)
            {
                if (Math.Abs(deltaAngle) >= Math.PI * 2)
                {
                    deltaAngle = -Math.PI * 2;
                }
                else
                {
                    while (deltaAngle > 0)
                    {
                        deltaAngle -= Math.PI * 2;
                    }
                }
            }
            else
            {
                if (Math.Abs(deltaAngle) >= Math.PI * 2)
                {
                    deltaAngle = Math.PI * 2;
                }
                else
                {
                    while (deltaAngle < 0)
                    {
                        deltaAngle += Math.PI * 2;
                    }
                }
            }

            // One cubic per quarter turn, rounded and clamped to 1..5. A sweep of 3π/2 gives
            // (int)(3 + 0.5) = 3 curves, and a full circle gives (int)(4.5) = 4.
            int bezierCurveCount = Math.Max(1, Math.Min((int)(Math.Abs(deltaAngle) / (Math.PI * 0.5) + 0.5), 5));
            double halfDeltaAngle = deltaAngle / bezierCurveCount * 0.5;
            // Handle length factor for a circular piece of angle 2*halfDeltaAngle; it equals
            // 4/3·tan of a quarter of that angle. For a quarter-circle piece it is (4/3)(1 - cos
            // π/4)/sin π/4 ≈ 0.5523 of the radius. Abs drops the angle's sign, and the ccw branch
            // restores it so the handles point along the direction of travel.
            double bcp = Math.Abs((4 / 3d) * (1 - Math.Cos(halfDeltaAngle)) / Math.Sin(halfDeltaAngle));
            if (ccw)
            {
                bcp = -bcp;
            }

            double xStart = 0;
            double yStart = 0;
            double ctrlX1 = 0;
            double ctrlY1 = 0;
            // Steps 0 to bezierCurveCount sample evenly spaced angles. Each step's tangent is kept
            // in ctrlX1, ctrlY1 and becomes the outgoing handle at the next step.
            for (int step = 0; step <= bezierCurveCount; step++)
            {
                double angle = startAngle + deltaAngle * ((double)step / (double)bezierCurveCount);
                double cosAngle = Math.Cos(angle);
                double sinAngle = Math.Sin(angle);

                // A point on the axis-aligned ellipse in local coordinates; any rotation comes
                // only from the current transform.
                double x1 = x + (cosAngle * radiusX);
                double y1 = y + (sinAngle * radiusY);

                // Tangent direction (-sin, cos), scaled per axis by the radius and the handle
                // factor.
                double ctrlX2 = -sinAngle * radiusX * bcp;
                double ctrlY2 = cosAngle * radiusY * bcp;

                // The first point joins an existing path with a straight line, or starts a path
                // when there is none.
                if (step == 0)
                {
                    if (subpathCount == 0)
                        MoveTo(x1, y1);
                    else
                        LineTo(x1, y1);
                }
                else
                {
                    // A cubic from the previous step's point, with handles at previous point +
                    // previous tangent and current point - current tangent.
                    BezierCurveTo(xStart + ctrlX1, yStart + ctrlY1, x1 - ctrlX2, y1 - ctrlY2, x1, y1);
                }

                xStart = x1;
                yStart = y1;

                ctrlX1 = ctrlX2;
                ctrlY1 = ctrlY2;
            }
        }

        public void Arc(double x, double y, double radius, double startAngle, double endAngle, bool ccw = false)
        {
            this.Ellipse(x, y, radius, radius, startAngle, endAngle, ccw);
        }

        public void Circle(double x, double y, double radius)
        {
            // A full turn from angle 0 in four cubic pieces, closed and flagged convex so Fill can
            // take the direct path instead of the stencil path.
            Ellipse(x, y, radius, radius, 0, Math.PI * 2, false);
            ClosePath(true);
        }

        public void Rect(double x, double y, double w, double h)
        {
            // Flagged convex whatever the signs of w and h, which only change the corner order.
            // Zero-sized rectangles are not rejected here; FillRect does that itself.
            MoveTo(x, y);
            LineTo(x + w, y);
            LineTo(x + w, y + h);
            LineTo(x, y + h);
            ClosePath(true);
        }

        public void RoundedRect(double x, double y, double w, double h, double r)
        {
            // Each corner is a quadratic curve whose control point is the sharp corner, running
            // from r before the corner to r after it, with the same r on both axes.
            MoveTo(x + r, y);

            LineTo(x + w - r, y);
            QuadraticCurveTo(x + w, y, x + w, y + r);

            LineTo(x + w, y + h - r);
            QuadraticCurveTo(x + w, y + h, x + w - r, y + h);

            LineTo(x + r, y + h);
            QuadraticCurveTo(x, y + h, x, y + h - r);

            LineTo(x, y + r);
            QuadraticCurveTo(x, y, x + r, y);
            // The last curve ends at the start point (x + r, y). That repeated point stays in the
            // subpath, since only the previous point is checked, and Stroke drops it because the
            // subpath is closed.
            ClosePath(true);
        }

        public void Polygon(double x, double y, double sideCount, double radius1, double radius2)
        {
            // Unequal radii make a star: the side count doubles and points alternate between
            // radius1 (even i) and radius2 (odd i). sideCount 5 with radii 10 and 4 gives 10
            // points.
            if (radius1 != radius2)
            {
                sideCount *= 2;
            }

            // iterate sides
            MoveTo(x, y - radius1);
            // Point 0, at (x, y - radius1), is what the formula gives for i = 0, an angle of -π/2,
            // so the loop continues evenly from it.
            for (int i = 1; i < sideCount; i++)
            {
                double angle = i * 2 * Math.PI / sideCount - (Math.PI * 0.5);
                double ra = i % 2 == 0 ? radius1 : radius2;
                LineTo(x + ra * Math.Cos(angle), y + ra * Math.Sin(angle));
            }
            // Closed as non-convex, so a non-tessellated Fill uses the stencil path even for a
            // regular polygon.
            ClosePath(false);
        }

        /// <summary>
        /// GlobalAlpha multiplies all four channels of stroke, fill, image and shadow colors when
        /// geometry is emitted; it does not change geometry already in the batch. Like every
        /// property below, it reads and writes the current state, so Save and Restore cover it.
        /// </summary>
        public double GlobalAlpha
        {
            get { return state.GlobalAlpha; }
            set { state.GlobalAlpha = value; }
        }

        public Color StrokeStyleColor
        {
            get { return state.StrokeStyleColor; }
            set { state.StrokeStyleColor = value; }
        }

        /// <summary>
        /// Texture given to stroke draw commands; null is passed through as the command texture.
        /// </summary>
        public Texture2D StrokeStylePattern
        {
            get { return state.StrokeStylePattern; }
            set { state.StrokeStylePattern = value; }
        }

        /// <summary>
        /// When true, Stroke puts distance along the path in U and a range across the line in V;
        /// when false, stroke U and V are 0.
        /// </summary>
        public bool StrokeStylePatternAlongPath
        {
            get { return state.StrokeStylePatternAlongPath; }
            set { state.StrokeStylePatternAlongPath = value; }
        }

        /// <summary>
        /// Stroke divides along-path distance by StrokeStyleScaleX to get U. Across the line, V
        /// runs from StrokeStyleOffsetY on the plus side to StrokeStyleOffsetY + StrokeStyleScaleY
        /// on the minus side.
        /// </summary>
        public double StrokeStyleScaleX
        {
            get { return state.StrokeStyleScaleX; }
            set { state.StrokeStyleScaleX = value; }
        }

        public double StrokeStyleScaleY
        {
            get { return state.StrokeStyleScaleY; }
            set { state.StrokeStyleScaleY = value; }
        }

        public double StrokeStyleOffsetX
        {
            get { return state.StrokeStyleOffsetX; }
            set { state.StrokeStyleOffsetX = value; }
        }

        public double StrokeStyleOffsetY
        {
            get { return state.StrokeStyleOffsetY; }
            set { state.StrokeStyleOffsetY = value; }
        }

        /// <summary>
        /// Full width in output units. Extrusion happens after the points are transformed, so Scale
        /// does not thicken lines. Stroke halves this for the extrusion.
        /// </summary>
        public double LineWidth
        {
            get { return state.LineWidth; }
            set { state.LineWidth = value; }
        }

        public Color FillStyleColor
        {
            get { return state.FillStyleColor; }
            set { state.FillStyleColor = value; }
        }

        public Texture2D FillStylePattern
        {
            get { return state.FillStylePattern; }
            set { state.FillStylePattern = value; }
        }

        /// <summary>
        /// Fill uses the scale differently per mode. The direct convex path maps each subpath's box
        /// to U 0..FillStyleScaleX. The cover quad maps the combined box to Offset..Offset + Scale.
        /// The tessellated path divides distance from the box corner by the scale.
        /// </summary>
        public double FillStyleScaleX
        {
            get { return state.FillStyleScaleX; }
            set { state.FillStyleScaleX = value; }
        }

        public double FillStyleScaleY
        {
            get { return state.FillStyleScaleY; }
            set { state.FillStyleScaleY = value; }
        }

        public double FillStyleOffsetX
        {
            get { return state.FillStyleOffsetX; }
            set { state.FillStyleOffsetX = value; }
        }

        public double FillStyleOffsetY
        {
            get { return state.FillStyleOffsetY; }
            set { state.FillStyleOffsetY = value; }
        }

        public double FillStyleRotation
        {
            get { return state.FillStyleRotation; }
            set { state.FillStyleRotation = value; }
        }

        /// <summary>
        /// Clip rectangle and sampler are copied into each new draw command, and a change in either
        /// starts a new command on the next emit.
        /// </summary>
        public Rectangle ClipRectangle
        {
            get { return state.ClipRectangle; }
            set { state.ClipRectangle = value; }
        }

        public SamplerState SamplerState
        {
            get { return state.SamplerState; }
            set { state.SamplerState = value; }
        }

        public TextAlign TextAlign
        {
            get { return state.TextAlign; }
            set { state.TextAlign = value; }
        }

        /// <summary>
        /// Shadow offsets are in output units and are added after the transform in DrawImage; only
        /// DrawImage draws shadows.
        /// </summary>
        public double ShadowOffsetX
        {
            get { return state.ShadowOffsetX; }
            set { state.ShadowOffsetX = value; }
        }

        public double ShadowOffsetY
        {
            get { return state.ShadowOffsetY; }
            set { state.ShadowOffsetY = value; }
        }

        public Color ShadowColor
        {
            get { return state.ShadowColor; }
            set { state.ShadowColor = value; }
        }

        public bool ImageSmoothingEnabled
        {
            get { return state.ImageSmoothingEnabled; }
            set { state.ImageSmoothingEnabled = value; }
        }

        /// <summary>
        /// When set, DrawImage truncates its transformed corners to whole numbers.
        /// </summary>
        public bool SnapImageToGridEnabled
        {
            get { return state.SnapImageToGridEnabled; }
            set { state.SnapImageToGridEnabled = value; }
        }

        /// <summary>
        /// Selects the 8-vertex stroke with a transparent fringe over the 4-vertex hard-edged
        /// strip; Fill's fringe does not depend on it.
        /// </summary>
        public bool EdgeSmoothingEnabled
        {
            get { return state.EdgeSmoothingEnabled; }
            set { state.EdgeSmoothingEnabled = value; }
        }

        /// <summary>
        /// When set, Stroke draws widths below 1 at width 1 and reduces alpha instead.
        /// </summary>
        public bool CoverageToAlphaEnabled
        {
            get { return state.CoverageToAlphaEnabled; }
            set { state.CoverageToAlphaEnabled = value; }
        }

        public void Scale(double x, double y)
        {
            MatrixD.CreateScale(x, y, 1, out scratchTransform); // make scaling transformation
            MatrixD.Multiply(ref scratchTransform, ref state.Transform, out state.Transform); // apply scaling to current transformation matrix
            // The new matrix multiplies on the left, so it acts on local coordinates before the
            // existing transform: Translate(10, 0) after Scale(2, 2) moves points 20 output units.
            // Only points added after this call are affected.
            state.InverseTransformDirty = true;
        }

        public void Rotate(double angleInRadians)
        {
            MatrixD.CreateRotationZ(angleInRadians, out scratchTransform); // make rotation transformation
            MatrixD.Multiply(ref scratchTransform, ref state.Transform, out state.Transform); // apply rotation to current transformation matrix
            // Marks the cached inverse stale so the next curve call recomputes it.
            state.InverseTransformDirty = true;
        }

        public void Translate(double x, double y)
        {
            MatrixD.CreateTranslation(x, y, 0, out scratchTransform); // make translation transformation
            MatrixD.Multiply(ref scratchTransform, ref state.Transform, out state.Transform); // apply translation to current transformation matrix
            // Marks the cached inverse stale so the next curve call recomputes it.
            state.InverseTransformDirty = true;
        }

        public void Transform(MatrixD transform)
        {
            MatrixD.Multiply(ref transform, ref state.Transform, out state.Transform); // apply transformation to current transformation matrix
            // Composes in the same order as Scale, Rotate and Translate, acting on local
            // coordinates first.
            state.InverseTransformDirty = true;
        }

        public void SetTransform(MatrixD transform)
        {
            // Replaces rather than composes; points already stored keep the mapping they were
            // added with.
            state.Transform = transform;
            state.InverseTransformDirty = true;
        }

        public MatrixD GetTransform()
        {
            return state.Transform;
        }

        public void ResetTransform()
        {
            // Identity is its own inverse, so the flag can be cleared without inverting.
            state.Transform = MatrixD.Identity;
            state.InverseTransform = MatrixD.Identity;
            state.InverseTransformDirty = false;
        }

        /// <summary>
        /// Makes room for a request and picks the draw command it lands in. Callers write their
        /// vertices and indices at the returned offset, then add their counts to vertexCount,
        /// indexCount and the last command themselves.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private int EnsureDrawCommand(DrawCommandType type, Texture2D texture, int vertexCount, int indexCount)
        {
            if (this.vertexCount + vertexCount > vertices.Length)
            {
                Array.Resize(ref this.vertices, Math.Max(this.vertexCount + vertexCount, (int)(this.vertices.Length * ArrayGrowthFactor)));
            }

            if (this.indexCount + indexCount > indices.Length)
            {
                Array.Resize(ref this.indices, Math.Max(this.indexCount + indexCount, (int)(this.indices.Length * ArrayGrowthFactor)));
            }

            bool pushDrawCommand = false;
            if (drawCommandCount == 0)
            {
                pushDrawCommand = true;
            }
            else
            {
                DrawCommand command = drawCommands[drawCommandCount - 1];
                // A new command starts when there is none yet, or when the last one differs in
                // type, clip rectangle or sampler, or holds a different texture (not checked for
                // Stencil), or would pass 32767 ((1 << 15) - 1) vertices. A fresh command takes a
                // request of any size.
                pushDrawCommand =
                    command.Type != type ||
                    command.VertexCount + vertexCount > (1 << 15) - 1 ||
                    (type != DrawCommandType.Stencil && command.Texture != texture) ||
                    command.ClipRectangle != state.ClipRectangle ||
                    command.SamplerState != state.SamplerState;
            }

            if (pushDrawCommand)
            {
                DrawCommand command = new DrawCommand();
                command.Type = type;
                command.Texture = texture;
                command.ClipRectangle = this.ClipRectangle;
                // StartIndex and BaseVertex mark where this command's data begins in the shared
                // arrays; the indices written into it are already absolute vertex positions.
                command.StartIndex = this.indexCount;
                command.StartVertex = 0;
                command.BaseVertex = this.vertexCount;
                command.SamplerState = this.SamplerState;
                if (drawCommandCount + 1 > drawCommands.Length)
                {
                    Array.Resize(ref drawCommands, Math.Max(drawCommandCount + 1, (int)(drawCommands.Length * ArrayGrowthFactor)));
                }
                drawCommands[drawCommandCount++] = command;
            }

            // Absolute position of the next free vertex, which callers add to their own vertex
            // numbers.
            return this.vertexCount;
        }

        public unsafe void Stroke()
        {
            // Alpha and width are copied so that the width adjustment does not change the state.
            double mGlobalAlpha = state.GlobalAlpha;
            double mLineWidth = state.LineWidth;

            // A width of 0.5 is drawn at width 1 with alpha scaled by 0.25.
            if (state.CoverageToAlphaEnabled && mLineWidth < 1)
            {
                mGlobalAlpha *= mLineWidth * mLineWidth; // effective alpha for sub-pixel lines (doesn't have expected results on subpixel rectangle)
                mLineWidth = 1;
            }

            Color mStrokeStyleColor = state.StrokeStyleColor;
            // Channels are premultiplied by alpha and truncated: A = 255 at alpha 0.5 becomes 127.
            mStrokeStyleColor.R = (byte)(mStrokeStyleColor.R * mGlobalAlpha);
            mStrokeStyleColor.G = (byte)(mStrokeStyleColor.G * mGlobalAlpha);
            mStrokeStyleColor.B = (byte)(mStrokeStyleColor.B * mGlobalAlpha);
            mStrokeStyleColor.A = (byte)(mStrokeStyleColor.A * mGlobalAlpha);

            // A fully transparent stroke emits nothing.
            if (mStrokeStyleColor.A == 0)
            {
                return;
            }

            for (int s = 0; s < subpathCount; s++)
            {
                Subpath subpath = subpaths[s];
                // This local points count shadows the field; the array is reached as this.points.
                int points = subpath.PointCount;

                // Subpaths with a single point, such as the one ClosePath leaves behind, produce
                // no stroke.
                if (points > 1)
                {
                    // Sanitize closed path
                    Point firstPoint = this.points[subpath.FirstPoint];
                    Point lastPoint = this.points[subpath.FirstPoint + points - 1];
                    // A closed subpath whose last point repeats its first loses that point, so the
                    // implied closing edge is not a zero-length segment.
                    if (subpath.Closed && PointEquals(firstPoint.X, firstPoint.Y, lastPoint.X, lastPoint.Y, this.DistanceToleranceSquared))
                    {
                        points--;
                    }

                    int vertexCount = 0;
                    int indexCount = 0;

                    if (state.EdgeSmoothingEnabled)
                    {
                        // A closed subpath of n points has n segments, an open one n - 1. Fringed
                        // strokes use 8 vertices and 18 indices per segment, hard-edged ones 4 and
                        // 6. A closed rectangle has 4 segments, 32 vertices and 72 indices.
                        vertexCount = subpath.Closed ? points * 8 : (points - 1) * 8;
                        indexCount = subpath.Closed ? points * 18 : (points - 1) * 18;
                    }
                    else
                    {
                        vertexCount = subpath.Closed ? points * 4 : (points - 1) * 4;
                        indexCount = subpath.Closed ? points * 6 : (points - 1) * 6;
                    }

                    int baseVertex = EnsureDrawCommand(DrawCommandType.Default, state.StrokeStylePattern, vertexCount, indexCount);

                    int p0 = 0;
                    int p1 = 1;
                    // Closed subpaths start with the wrapping segment from the last point back to
                    // the first.
                    if (subpath.Closed)
                    {
                        p0 = points - 1;
                        p1 = 0;
                    }

                    double totalPathLength = 0;


                    // First pass: each segment's unit direction and length are stored on its start
                    // point, and the total length is summed for pattern wrapping. A zero-length
                    // segment gets direction (0, 0) and length 0.
                    while (p1 < points)
                    {
                        Point point0 = this.points[subpath.FirstPoint + p0];
                        Point point1 = this.points[subpath.FirstPoint + p1];

                        // Direction
                        point0.dx = point1.X - point0.X;
                        point0.dy = point1.Y - point0.Y;

                        double lengthSquared = point0.dx * point0.dx + point0.dy * point0.dy;
                        point0.Length = 0;
                        double invLength = 1f;
                        if (lengthSquared > 0)
                        {
                            point0.Length = Math.Sqrt(lengthSquared);
                            invLength = 1 / point0.Length;
                        }

                        totalPathLength += point0.Length;

                        point0.dx *= invLength;
                        point0.dy *= invLength;

                        this.points[subpath.FirstPoint + p0] = point0;

                        p0 = p1++;
                    }

                    // On an open path the last point has no outgoing segment, so it copies the
                    // previous direction. The first point has no incoming segment, so its
                    // extrusion is the plain left normal (dy, -dx), and the join loop starts at
                    // point 1 so that this value survives.
                    if (!subpath.Closed)
                    {
                        this.points[subpath.FirstPoint + p1 - 1].dx = this.points[subpath.FirstPoint + p1 - 2].dx;
                        this.points[subpath.FirstPoint + p1 - 1].dy = this.points[subpath.FirstPoint + p1 - 2].dy;

                        // For a point without a connection, the extrusion should be perpendicular to the point direction
                        this.points[subpath.FirstPoint].dmx = this.points[subpath.FirstPoint].dy;
                        this.points[subpath.FirstPoint].dmy = -this.points[subpath.FirstPoint].dx;
                        p0 = 0;
                        p1 = 1;
                    }
                    else
                    {
                        p0 = points - 1;
                        p1 = 0;
                    }

                    // Second pass: at each joint the left normals of the incoming and outgoing
                    // segments are averaged into the point's extrusion.
                    while (p1 < points)
                    {
                        // normale = 1 / 2*(n0+n1)
                        // Process joints
                        Point joinPoint0 = this.points[subpath.FirstPoint + p0];
                        Point joinPoint1 = this.points[subpath.FirstPoint + p1];

                        double dlx0 = joinPoint0.dy;
                        double dly0 = -joinPoint0.dx;
                        double dlx1 = joinPoint1.dy;
                        double dly1 = -joinPoint1.dx;

                        joinPoint1.dmx = (dlx0 + dlx1) * 0.5f;
                        joinPoint1.dmy = (dly0 + dly1) * 0.5f;

                        // Extrusion factor, find the bisector of the angle between the extruded lines, and the angle
                        // between the bisector and the original line, and take the inverse cosine. The inverse cosine
                        // tells us how much to move along the bisector to avoid distortion. Don't want to divide by 
                        // zero, and don't want an infinite miter for small angles.

                        // m = (n0+n1)/2
                        // cosAngle = cosine between the bisector and the extruded line
                        // opposite/hypotenuse = (1/m.Length) / 1
                        // inverseCosineAngle(opposite/hypotenuse) = angle
                        // Move 1/cosine(angle) along m to avoid distortion

                        double m2 = joinPoint1.dmx * joinPoint1.dmx + joinPoint1.dmy * joinPoint1.dmy;
                        // Scaling by 1/|m|^2 gives length 1/|m|, the miter length for a unit
                        // half-width. A 90° turn from (1,0) to (0,1) averages normals (0,-1) and
                        // (1,0) to (0.5,-0.5); m2 = 0.5 scales it to (1,-1), of length √2, and
                        // CosAngle = (0,1)·(1,-1) = -1. The 600 cap limits the miter to about √600
                        // ≈ 24.5 half-widths. Near-reversals with m2 ≤ 0.000001 keep the tiny
                        // average, so that joint is almost zero width.
                        if (m2 > 0.000001)
                        {
                            double s2 = 1 / m2;
                            // miter limit
                            if (s2 > 600.0f)
                            {
                                s2 = 600.0f;
                            }
                            joinPoint1.dmx *= s2;
                            joinPoint1.dmy *= s2;

                            // Projection of the miter onto the outgoing direction, 0 on a straight
                            // line. Only the hard-edged pattern stroke reads it.
                            double cosAngle = joinPoint1.dx * joinPoint1.dmx + joinPoint1.dy * joinPoint1.dmy;
                            joinPoint1.CosAngle = cosAngle;
                        }

                        // Only the join fields are written back, so direction and length from the
                        // first pass stay intact.
                        this.points[subpath.FirstPoint + p1].dmx = joinPoint1.dmx;
                        this.points[subpath.FirstPoint + p1].dmy = joinPoint1.dmy;
                        this.points[subpath.FirstPoint + p1].CosAngle = joinPoint1.CosAngle;
                        p0 = p1++;
                    }

                    // Calculate vertices and uvs        
                    p0 = 0;
                    p1 = 1;
                    // uvLength is the path distance at each segment's start. Closed paths start at
                    // total minus the wrap segment's length, so once that segment is done the
                    // modulo below brings the first real segment back to 0.
                    double uvLength = 0;
                    if (subpath.Closed)
                    {
                        p0 = points - 1;
                        p1 = 0;
                        uvLength = totalPathLength - this.points[subpath.FirstPoint + p0].Length;
                    }

                    // Vertices are written through a pointer into space that EnsureDrawCommand
                    // reserved for this subpath's vertexCount, so the loops must emit exactly that
                    // many.
                    fixed (Vertex* vf = &this.vertices[this.vertexCount])
                    {
                        Vertex* v = vf;
                        // Draw each line segment
                        if (this.state.EdgeSmoothingEnabled)
                        {
                            // The solid core spans ±strokeWidth along each point's extrusion, and
                            // a transparent fringe reaches one unit further. LineWidth 3 gives a
                            // solid band of ±1 and a fringe to ±2. LineWidth 1 gives strokeWidth
                            // 0, so color fades from the centerline out to ±1.
                            double smoothingWidth = 1;
                            double strokeWidth = Math.Max(0, (mLineWidth - smoothingWidth) * 0.5);
                            double extrusionDist = 0;
                            double sdx = 0;
                            double sdy = 0;
                            double edx = 0;
                            double edy = 0;
                            double perp = 0;
                            double ctr = 0;
                            double endPerp = 0;
                            double endCtr = 0;
                            if (this.state.StrokeStylePatternAlongPath)
                            {
                                while (p1 < points)
                                {
                                    Point startPoint = this.points[subpath.FirstPoint + p0];
                                    Point endPoint = this.points[subpath.FirstPoint + p1];
                                    sdx = startPoint.dmx * strokeWidth;
                                    sdy = startPoint.dmy * strokeWidth;
                                    edx = endPoint.dmx * strokeWidth;
                                    edy = endPoint.dmy * strokeWidth;

                                    perp = startPoint.dmx * smoothingWidth;
                                    ctr = startPoint.dmy * smoothingWidth;
                                    endPerp = endPoint.dmx * smoothingWidth;
                                    endCtr = endPoint.dmy * smoothingWidth;

                                    // Eight vertices per segment: 0 and 1 are the transparent
                                    // outer edge on the minus side (start, end); 2 to 5 are the
                                    // solid core (start minus, start plus, end minus, end plus); 6
                                    // and 7 are the transparent outer edge on the plus side.
                                    v->X = (float)(startPoint.X - sdx - perp);
                                    v->Y = (float)(startPoint.Y - sdy - ctr);
                                    // U is path distance plus or minus the x part of the scaled
                                    // extrusion, divided by StrokeStyleScaleX.
                                    v->U = (float)((uvLength - sdx) / state.StrokeStyleScaleX);
                                    v->V = (float)(state.StrokeStyleOffsetY + state.StrokeStyleScaleY);
                                    v->Color = Color.TransparentBlack;
                                    v++;

                                    v->X = (float)(endPoint.X - edx - endPerp);
                                    v->Y = (float)(endPoint.Y - edy - endCtr);
                                    v->U = (float)((uvLength + edx) / state.StrokeStyleScaleX);
                                    v->V = (float)(state.StrokeStyleOffsetY + state.StrokeStyleScaleY);
                                    v->Color = Color.TransparentBlack;
                                    v++;

                                    v->X = (float)(startPoint.X - sdx);
                                    v->Y = (float)(startPoint.Y - sdy);
                                    v->U = (float)((uvLength - sdx) / state.StrokeStyleScaleX);
                                    v->V = (float)(state.StrokeStyleOffsetY + state.StrokeStyleScaleY);
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(startPoint.X + sdx);
                                    v->Y = (float)(startPoint.Y + sdy);
                                    v->U = (float)((uvLength + sdx) / state.StrokeStyleScaleX);
                                    v->V = (float)state.StrokeStyleOffsetY;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    // uvLength moves to the segment end before the end vertices
                                    // are written.
                                    uvLength += startPoint.Length;

                                    v->X = (float)(endPoint.X - edx);
                                    v->Y = (float)(endPoint.Y - edy);
                                    v->U = (float)((uvLength + edx) / state.StrokeStyleScaleX);
                                    v->V = (float)(state.StrokeStyleOffsetY + state.StrokeStyleScaleY);
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(endPoint.X + edx);
                                    v->Y = (float)(endPoint.Y + edy);
                                    v->U = (float)((uvLength - edx) / state.StrokeStyleScaleX);
                                    v->V = (float)state.StrokeStyleOffsetY;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(startPoint.X + sdx + perp);
                                    v->Y = (float)(startPoint.Y + sdy + ctr);
                                    v->U = (float)((uvLength + sdx) / state.StrokeStyleScaleX);
                                    v->V = (float)state.StrokeStyleOffsetY;
                                    v->Color = Color.TransparentBlack;
                                    v++;

                                    v->X = (float)(endPoint.X + edx + endPerp);
                                    v->Y = (float)(endPoint.Y + edy + endCtr);
                                    v->U = (float)((uvLength - edx) / state.StrokeStyleScaleX);
                                    v->V = (float)state.StrokeStyleOffsetY;
                                    v->Color = Color.TransparentBlack;
                                    v++;

                                    // U restarts at 0 each time the running distance reaches the
                                    // total path length.
                                    uvLength %= totalPathLength;

                                    this.vertexCount += 8;

                                    // Six triangles: (0,2,1) and (1,2,4) cover the minus fringe,
                                    // (2,3,4) and (4,3,5) the core, and (3,6,5) and (5,6,7) the
                                    // plus fringe, each offset by p0 * 8 from baseVertex.
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 2;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 1;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 1;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 2;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 4;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 2;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 3;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 4;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 4;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 3;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 5;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 3;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 6;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 5;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 5;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 6;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 7;

                                    p0 = p1++;
                                }
                            }
                            else
                            {
                                // Same fringed geometry and indices, with U and V left at 0.
                                while (p1 < points)
                                {
                                    Point startPoint = this.points[subpath.FirstPoint + p0];
                                    Point endPoint = this.points[subpath.FirstPoint + p1];
                                    sdx = startPoint.dmx * strokeWidth;
                                    sdy = startPoint.dmy * strokeWidth;
                                    edx = endPoint.dmx * strokeWidth;
                                    edy = endPoint.dmy * strokeWidth;

                                    perp = startPoint.dmx * smoothingWidth;
                                    ctr = startPoint.dmy * smoothingWidth;
                                    endPerp = endPoint.dmx * smoothingWidth;
                                    endCtr = endPoint.dmy * smoothingWidth;

                                    v->X = (float)(startPoint.X - sdx - perp);
                                    v->Y = (float)(startPoint.Y - sdy - ctr);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = Color.TransparentBlack;
                                    v++;

                                    v->X = (float)(endPoint.X - edx - endPerp);
                                    v->Y = (float)(endPoint.Y - edy - endCtr);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = Color.TransparentBlack;
                                    v++;

                                    v->X = (float)(startPoint.X - sdx);
                                    v->Y = (float)(startPoint.Y - sdy);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(startPoint.X + sdx);
                                    v->Y = (float)(startPoint.Y + sdy);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(endPoint.X - edx);
                                    v->Y = (float)(endPoint.Y - edy);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(endPoint.X + edx);
                                    v->Y = (float)(endPoint.Y + edy);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(startPoint.X + sdx + perp);
                                    v->Y = (float)(startPoint.Y + sdy + ctr);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = Color.TransparentBlack;
                                    v++;

                                    v->X = (float)(endPoint.X + edx + endPerp);
                                    v->Y = (float)(endPoint.Y + edy + endCtr);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = Color.TransparentBlack;
                                    v++;

                                    this.vertexCount += 8;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 2;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 1;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 1;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 2;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 4;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 2;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 3;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 4;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 4;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 3;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 5;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 3;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 6;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 5;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 5;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 6;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 8 + 7;

                                    p0 = p1++;
                                }
                            }
                        }
                        else
                        {
                            // No fringe, just draw a rectangular strip of pixels with either a solid color or texture
                            double strokeWidth = mLineWidth * 0.5;
                            double ndy = 0;
                            // Half of LineWidth on each side along the extrusion, with no fringe.
                            if (this.state.StrokeStylePatternAlongPath)
                            {
                                while (p1 < points)
                                {
                                    Point startPoint = this.points[subpath.FirstPoint + p0];
                                    Point endPoint = this.points[subpath.FirstPoint + p1];
                                    double sdx = startPoint.dmx * strokeWidth;
                                    double sdy = startPoint.dmy * strokeWidth;
                                    double edx = endPoint.dmx * strokeWidth;
                                    double edy = endPoint.dmy * strokeWidth;
                                    // Here the strip ends shift U by CosAngle times the half-width
                                    // rather than by the extrusion's x part.
                                    double sEdx = startPoint.CosAngle * strokeWidth;
                                    double eEdx = endPoint.CosAngle * strokeWidth;

                                    // Four vertices per segment: start minus, start plus, end
                                    // minus, end plus.
                                    v->X = (float)(startPoint.X - sdx);
                                    v->Y = (float)(startPoint.Y - sdy);
                                    v->U = (float)((uvLength - sEdx) / state.StrokeStyleScaleX);
                                    v->V = (float)(state.StrokeStyleOffsetY + state.StrokeStyleScaleY);
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(startPoint.X + sdx);
                                    v->Y = (float)(startPoint.Y + sdy);
                                    v->U = (float)((uvLength + sEdx) / state.StrokeStyleScaleX);
                                    v->V = (float)state.StrokeStyleOffsetY;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    uvLength += startPoint.Length;

                                    v->X = (float)(endPoint.X - edx);
                                    v->Y = (float)(endPoint.Y - edy);
                                    v->U = (float)((uvLength + eEdx) / state.StrokeStyleScaleX);
                                    v->V = (float)(state.StrokeStyleOffsetY + state.StrokeStyleScaleY);
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(endPoint.X + edx);
                                    v->Y = (float)(endPoint.Y + edy);
                                    v->U = (float)((uvLength - eEdx) / state.StrokeStyleScaleX);
                                    v->V = (float)state.StrokeStyleOffsetY;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    uvLength %= totalPathLength;

                                    this.vertexCount += 4;

                                    // Triangles (0,1,2) and (2,1,3) form the segment's quad.
                                    this.indices[this.indexCount++] = baseVertex + p0 * 4;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 1;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 2;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 2;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 1;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 3;

                                    p0 = p1++;
                                }
                            }
                            else
                            {
                                while (p1 < points)
                                {
                                    Point startPoint = this.points[subpath.FirstPoint + p0];
                                    Point endPoint = this.points[subpath.FirstPoint + p1];
                                    // Each end is offset by ± half the width along its own point's
                                    // extrusion, so neighbouring segments meet on the miter.
                                    ndy = startPoint.dmy * strokeWidth;
                                    double sEdx = startPoint.dmx * strokeWidth;
                                    double eEdx = endPoint.dmx * strokeWidth;
                                    double eEdy = endPoint.dmy * strokeWidth;
                                    v->X = (float)(startPoint.X - sEdx);
                                    v->Y = (float)(startPoint.Y - ndy);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(startPoint.X + sEdx);
                                    v->Y = (float)(startPoint.Y + ndy);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(endPoint.X - eEdx);
                                    v->Y = (float)(endPoint.Y - eEdy);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    v->X = (float)(endPoint.X + eEdx);
                                    v->Y = (float)(endPoint.Y + eEdy);
                                    v->U = 0;
                                    v->V = 0;
                                    v->Color = mStrokeStyleColor;
                                    v++;

                                    this.vertexCount += 4;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 4;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 1;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 2;

                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 2;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 1;
                                    this.indices[this.indexCount++] = baseVertex + p0 * 4 + 3;

                                    p0 = p1++;
                                }
                            }
                        }
                    }
                    // The counts go to the last command, which EnsureDrawCommand matched to this
                    // subpath's type, texture, clip and sampler.
                    this.drawCommands[this.drawCommandCount - 1].IndexCount += indexCount;
                    this.drawCommands[this.drawCommandCount - 1].VertexCount += vertexCount;
                }
            }
        }

        public void StrokeRect(double x, double y, double width, double height)
        {
            // Rect is appended to whatever path exists, and Stroke draws every subpath, so earlier
            // subpaths are stroked too; call BeginPath first to stroke only the rectangle.
            this.Rect(x, y, width, height);
            this.Stroke();
        }

        public void Fill(bool tesselate = false)
        {
            double globalAlpha = state.GlobalAlpha;

            // Premultiplied and truncated like the stroke color; a transparent fill color still
            // emits geometry.
            Color fillStyleColor = state.FillStyleColor;
            fillStyleColor.R = (byte)(fillStyleColor.R * globalAlpha);
            fillStyleColor.G = (byte)(fillStyleColor.G * globalAlpha);
            fillStyleColor.B = (byte)(fillStyleColor.B * globalAlpha);
            fillStyleColor.A = (byte)(fillStyleColor.A * globalAlpha);

            // Union of the bounds of the filled subpaths, used by the tessellated UVs and the
            // cover quad.
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            // All subpaths must be convex for the fastpath (textured polygons with no stencil buffer)
            // otherwise falls back to stencil (for solid color or complex paths with texture fill).
            DrawCommandType drawCommandType = DrawCommandType.Default;
            Texture2D texture = this.FillStylePattern;
            // Tessellated mode: every subpath with more than two points goes to LibTessDotNet as a
            // contour, and the triangles that come back are drawn directly, with no fringe or
            // stencil.
            if (tesselate)
            {
                bool fill = false;
                for (int s = 0; s < subpathCount; s++)
                {
                    Subpath subpath = subpaths[s];
                    if (subpath.PointCount > 2)
                    {
                        fill = true;
                        ContourVertex[] contourVertex = new ContourVertex[subpath.PointCount];
                        for (int p = subpath.FirstPoint; p < subpath.PointCount + subpath.FirstPoint; p++)
                        {
                            // Positions are narrowed to float; the tessellator's Vec3 needs a Z,
                            // set to 0 for flat input.
                            contourVertex[p - subpath.FirstPoint].Position = new Vec3() { X = (float)this.points[p].X, Y = (float)this.points[p].Y, Z = 0 };
                        }
                        tess.AddContour(contourVertex);
                        minX = Math.Min(minX, subpath.MinX);
                        minY = Math.Min(minY, subpath.MinY);
                        maxX = Math.Max(maxX, subpath.MaxX);
                        maxY = Math.Max(maxY, subpath.MaxY);
                    }
                }

                // No subpath has three or more points, so there is nothing to fill.
                if (!fill)
                {
                    return;
                }

                // Even-odd rule: areas covered an even number of times stay empty, such as a
                // square drawn inside another square. With polygon size 3, Elements holds three
                // vertex numbers per triangle.
                tess.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);

                // no shapes tesselated, return early
                if (tess.Vertices == null || tess.Elements == null)
                {
                    return;
                }

                int baseVertex = EnsureDrawCommand(drawCommandType, texture, tess.Vertices.Length, tess.Elements.Length);

                // U = (x - minX) / FillStyleScaleX + FillStyleOffsetX, so the scale is output
                // units per texture repeat: with scale 100, a point 250 units right of the box
                // edge gets U = 2.5 plus the offset.
                double FillScaleXInv = 1.0 / state.FillStyleScaleX;
                double FillScaleYInv = 1.0 / state.FillStyleScaleY;

                for (int i = 0; i < tess.Vertices.Length; i++)
                {
                    double u = (tess.Vertices[i].Position.X - minX) * FillScaleXInv + state.FillStyleOffsetX;
                    double v = (tess.Vertices[i].Position.Y - minY) * FillScaleYInv + state.FillStyleOffsetY;
                    this.vertices[this.vertexCount++] = new Vertex(
                        tess.Vertices[i].Position.X,
                        tess.Vertices[i].Position.Y,
                        fillStyleColor,
                        (float)u,
                        (float)v);
                }

                for (int i = 0; i < tess.Elements.Length; i++)
                {
                    // Element numbers index tess.Vertices, which were just appended in order
                    // starting at baseVertex.
                    this.indices[this.indexCount++] = baseVertex + tess.Elements[i];
                }

                this.drawCommands[this.drawCommandCount - 1].IndexCount += tess.Elements.Length;
                this.drawCommands[this.drawCommandCount - 1].VertexCount += tess.Vertices.Length;
                return;
            }

            // Any non-convex subpath with three or more points switches the whole fill to Stencil
            // with no texture; the fill texture is applied only by the Cover quad.
            for (int s = 0; s < subpathCount; s++)
            {
                Subpath subpath = subpaths[s];
                if (subpath.PointCount > 2)
                {
                    if (!subpath.Convex)
                    {
                        drawCommandType = DrawCommandType.Stencil;
                        texture = null;
                        break;
                    }
                }
            }

            for (int s = 0; s < subpathCount; s++)
            {
                Subpath subpath = subpaths[s];
                if (subpath.PointCount > 2)
                {
                    // Each point gets one inner and one outer vertex. The indices are a fan of n -
                    // 2 triangles over the inner vertices plus two fringe triangles per edge. A
                    // rectangle takes 8 vertices and 2·3 + 4·6 = 30 indices.
                    int vertices = subpath.PointCount * 2;
                    int indices = (subpath.PointCount - 2) * 3 + subpath.PointCount * 6;
                    int baseVertex = EnsureDrawCommand(drawCommandType, texture, vertices, indices);

                    // Fill treats every subpath as closed, whatever its Closed flag. Starting at
                    // the last point makes the first edge the closing one, so each point ends up
                    // holding the normal of its outgoing edge.
                    int p0 = subpath.PointCount - 1;
                    int p1 = 0;

                    // Calibrate point direction and miter
                    while (p1 < subpath.PointCount)
                    {
                        Point startPoint = this.points[subpath.FirstPoint + p0];
                        Point endPoint = this.points[subpath.FirstPoint + p1];

                        // Direction
                        startPoint.dx = endPoint.X - startPoint.X;
                        startPoint.dy = endPoint.Y - startPoint.Y;
                        double d = startPoint.dx * startPoint.dx + startPoint.dy * startPoint.dy;
                        // The stored value is the unit left normal (dy, -dx); a zero-length edge
                        // gives (0, 0).
                        d = d > 0 ? (1 / (double)Math.Sqrt((double)d)) : 1;
                        startPoint.dmx = startPoint.dy * d;
                        startPoint.dmy = -startPoint.dx * d;

                        this.points[subpath.FirstPoint + p0] = startPoint;

                        p0 = p1++;
                    }

                    // Fan from point 0: triangles (0, t+1, t+2) in point numbers. The inner vertex
                    // of point k sits at slot 2k and the outer at 2k + 1, matching the write order
                    // below.
                    for (int t = 0; t < subpath.PointCount - 2; t++)
                    {
                        this.indices[this.indexCount++] = baseVertex;
                        this.indices[this.indexCount++] = baseVertex + (t + 1) * 2;
                        this.indices[this.indexCount++] = baseVertex + (t + 2) * 2;
                    }

                    // Calculate vertices and uvs
                    double FillScaleXInv = 1.0 / (subpath.MaxX - subpath.MinX) * state.FillStyleScaleX;
                    double FillScaleYInv = 1.0 / (subpath.MaxY - subpath.MinY) * state.FillStyleScaleY;

                    p0 = subpath.PointCount - 1;
                    p1 = 0;
                    while (p1 < subpath.PointCount)
                    {
                        Point point0 = this.points[subpath.FirstPoint + p0];
                        Point point1 = this.points[subpath.FirstPoint + p1];

                        // At each point, the normals of the incoming edge (stored on point0) and
                        // the outgoing edge (on point1) are averaged and scaled by 1/|m|^2, capped
                        // at 100, which limits the result to 10 units.
                        Vector2D dm = Vector2D.Zero;
                        dm.X = (point0.dmx + point1.dmx) * 0.5f;
                        dm.Y = (point0.dmy + point1.dmy) * 0.5f;
                        double dmr2 = dm.X * dm.X + dm.Y * dm.Y;
                        if (dmr2 > 0.000001)
                        {
                            double scale = 1 / dmr2;
                            if (scale > 100.0f)
                            {
                                scale = 100.0f;
                            }
                            dm *= scale;
                        }

                        // Halving places the vertices half of that vector to each side of the
                        // point, giving a one-unit soft edge along straight edges.
                        dm.X *= 0.5f;
                        dm.Y *= 0.5f;

                        // inner vertex
                        double u = (point1.X - dm.X - subpath.MinX) * FillScaleXInv + state.FillStyleOffsetX;
                        double v = (point1.Y - dm.Y - subpath.MinY) * FillScaleYInv + state.FillStyleOffsetY;
                        // The inner vertex carries the fill color.
                        this.vertices[this.vertexCount++] = new Vertex(
                            (float)(point1.X - dm.X),
                            (float)(point1.Y - dm.Y),
                            fillStyleColor,
                            (float)u,
                            (float)v);

                        // outer vertex
                        u = (point1.X + dm.X - subpath.MinX) * FillScaleXInv + state.FillStyleOffsetX;
                        v = (point1.Y + dm.Y - subpath.MinY) * FillScaleYInv + state.FillStyleOffsetY;
                        // The outer vertex is transparent, so color fades across the fringe. It
                        // lies on the left-normal (dy, -dx) side, which points away from the shape
                        // for corners ordered the way Rect orders them with positive width and
                        // height.
                        this.vertices[this.vertexCount++] = new Vertex(
                            (float)(point1.X + dm.X),
                            (float)(point1.Y + dm.Y),
                            Color.Transparent,
                            (float)u,
                            (float)v);

                        // note: these vertices must be clockwise or counter-clockwise
                        this.indices[this.indexCount++] = baseVertex + 1 + p0 * 2;
                        // Two triangles per edge join the outer and inner vertices of p0 and p1
                        // into a quad.
                        this.indices[this.indexCount++] = baseVertex + 1 + p1 * 2;
                        this.indices[this.indexCount++] = baseVertex + p0 * 2;

                        this.indices[this.indexCount++] = baseVertex + p0 * 2;
                        this.indices[this.indexCount++] = baseVertex + 1 + p1 * 2;
                        this.indices[this.indexCount++] = baseVertex + p1 * 2;

                        p0 = p1++;
                    }
                    minX = Math.Min(minX, subpath.MinX);
                    minY = Math.Min(minY, subpath.MinY);
                    maxX = Math.Max(maxX, subpath.MaxX);
                    maxY = Math.Max(maxY, subpath.MaxY);
                    // A later subpath may have started a new command, so each subpath adds its
                    // counts to whichever command is last at that moment.
                    this.drawCommands[this.drawCommandCount - 1].IndexCount += indices;
                    this.drawCommands[this.drawCommandCount - 1].VertexCount += vertices;
                }
            }

            // A stencil fill ends with its own Cover command: a quad over the union of the filled
            // subpaths' bounds, carrying the fill color and FillStylePattern. It is pushed without
            // EnsureDrawCommand, so the arrays grow by hand here. Since no caller asks
            // EnsureDrawCommand for a Cover command, later geometry always starts a new command.
            if (drawCommandType == DrawCommandType.Stencil)
            {
                if (this.vertexCount + 4 > this.vertices.Length)
                {
                    Array.Resize(ref this.vertices, Math.Max(this.vertexCount + 4, (int)(this.vertices.Length * ArrayGrowthFactor)));
                }
                if (this.indexCount + 6 > this.indices.Length)
                {
                    Array.Resize(ref this.indices, Math.Max(this.indexCount + 6, (int)(this.indices.Length * ArrayGrowthFactor)));
                }
                if (this.drawCommandCount + 1 > this.drawCommands.Length)
                {
                    Array.Resize(ref this.drawCommands, Math.Max(this.drawCommandCount + 1, (int)(this.drawCommands.Length * ArrayGrowthFactor)));
                }
                int quadBaseVertex = this.vertexCount;
                // Cover with cached quad
                DrawCommand command = new DrawCommand();
                command.Type = DrawCommandType.Cover;
                command.Texture = FillStylePattern;
                command.ClipRectangle = this.ClipRectangle;
                command.SamplerState = this.SamplerState;
                command.StartIndex = this.indexCount;
                command.StartVertex = 0;
                command.BaseVertex = quadBaseVertex;
                command.IndexCount = 6;
                command.VertexCount = 4;
                this.drawCommands[this.drawCommandCount++] = command;

                // UVs run from FillStyleOffset at the box's min corner to Offset + Scale at its
                // max corner.
                double minU = FillStyleOffsetX;
                double minV = FillStyleOffsetY;
                double maxU = FillStyleOffsetX + FillStyleScaleX;
                double maxV = FillStyleOffsetY + FillStyleScaleY;
                // Corners go (min,min), (max,min), (max,max), (min,max); triangles (0,1,3) and
                // (3,1,2) split the quad along its 1-3 diagonal.
                this.indices[this.indexCount++] = quadBaseVertex;
                this.indices[this.indexCount++] = quadBaseVertex + 1;
                this.indices[this.indexCount++] = quadBaseVertex + 3;
                this.indices[this.indexCount++] = quadBaseVertex + 3;
                this.indices[this.indexCount++] = quadBaseVertex + 1;
                this.indices[this.indexCount++] = quadBaseVertex + 2;

                this.vertices[this.vertexCount++] = new Vertex((float)minX, (float)minY, fillStyleColor, (float)minU, (float)minV);
                this.vertices[this.vertexCount++] = new Vertex((float)maxX, (float)minY, fillStyleColor, (float)maxU, (float)minV);
                this.vertices[this.vertexCount++] = new Vertex((float)maxX, (float)maxY, fillStyleColor, (float)maxU, (float)maxV);
                this.vertices[this.vertexCount++] = new Vertex((float)minX, (float)maxY, fillStyleColor, (float)minU, (float)maxV);
            }
        }

        public void FillRect(double x, double y, double width, double height)
        {
            // Zero width or height returns before the path changes. Otherwise the rectangle joins
            // the current path, and the whole path is filled without tessellation.
            if (width == 0 || height == 0)
            {
                return;
            }

            Rect(x, y, width, height);
            Fill(false);
        }

        public void DrawImage(Texture2D image, double sx, double sy, double swidth, double sheight, double x, double y, double width, double height, Color color)
        {
            // Destination corners in local coordinates. Corner (x, y) gets (minU, minV) and the
            // opposite corner gets (maxU, maxV) below.
            Vector2D point0 = new Vector2D(x, y);
            Vector2D point1 = new Vector2D(x + width, y);
            Vector2D point2 = new Vector2D(x + width, y + height);
            Vector2D point3 = new Vector2D(x, y + height);

            // The tint is premultiplied by GlobalAlpha and truncated, like the stroke and fill
            // colors.
            color.R = (byte)(color.R * state.GlobalAlpha);
            color.G = (byte)(color.G * state.GlobalAlpha);
            color.B = (byte)(color.B * state.GlobalAlpha);
            color.A = (byte)(color.A * state.GlobalAlpha);

            // The source rectangle in pixels becomes normalized UVs: on a 256-pixel-wide image, sx
            // 64 and swidth 64 give U from 0.25 to 0.5.
            double uStep = 1.0 / image.Width;
            double vStep = 1.0 / image.Height;
            double minU = sx * uStep;
            double minV = sy * vStep;
            double maxU = (sx + swidth) * uStep;
            double maxV = (sy + sheight) * vStep;

            // Transform to world space
            MatrixD transform = state.Transform;
            // The full transform, rotation included, applies to each corner, so a rotated image
            // becomes a rotated quad.
            Vector2D.Transform(ref point0, ref transform, out point0);
            Vector2D.Transform(ref point1, ref transform, out point1);
            Vector2D.Transform(ref point2, ref transform, out point2);
            Vector2D.Transform(ref point3, ref transform, out point3);

            // Snap to nearest pixel (slower)
            if (state.SnapImageToGridEnabled)
            {
                // The int cast truncates toward zero: 10.7 becomes 10 and -0.5 becomes 0.
                point0.X = (int)point0.X;
                point0.Y = (int)point0.Y;
                point1.X = (int)point1.X;
                point1.Y = (int)point1.Y;
                point2.X = (int)point2.X;
                point2.Y = (int)point2.Y;
                point3.X = (int)point3.X;
                point3.Y = (int)point3.Y;
            }

            int baseVertex = 0;

            // Premultiplied by GlobalAlpha the same way as the image tint.
            Color shadowColor = state.ShadowColor;
            shadowColor.R = (byte)(shadowColor.R * state.GlobalAlpha);
            shadowColor.G = (byte)(shadowColor.G * state.GlobalAlpha);
            shadowColor.B = (byte)(shadowColor.B * state.GlobalAlpha);
            shadowColor.A = (byte)(shadowColor.A * state.GlobalAlpha);
            // The shadow quad is emitted when its premultiplied alpha is above 0 or either offset
            // is nonzero.
            if (shadowColor.A > 0 || state.ShadowOffsetX != 0 || state.ShadowOffsetY != 0)
            {
                // The offset is added in output coordinates after the transform and snapping, so
                // the transform does not rotate or scale it.
                Vector2D shadowPoint0 = new Vector2D(point0.X + state.ShadowOffsetX, point0.Y + state.ShadowOffsetY);
                Vector2D shadowPoint1 = new Vector2D(point1.X + state.ShadowOffsetX, point1.Y + state.ShadowOffsetY);
                Vector2D shadowPoint2 = new Vector2D(point2.X + state.ShadowOffsetX, point2.Y + state.ShadowOffsetY);
                Vector2D shadowPoint3 = new Vector2D(point3.X + state.ShadowOffsetX, point3.Y + state.ShadowOffsetY);

                // The shadow enters the batch before the image, with the same texture and UVs, so
                // both share one draw command unless the vertex limit forces a new one.
                baseVertex = EnsureDrawCommand(DrawCommandType.Default, image, 4, 6);

                // Indices and vertices are written at indexCount + k and vertexCount + k before
                // the counts advance, using the same quad layout as the cover quad.
                this.indices[this.indexCount] = baseVertex;
                this.indices[this.indexCount + 1] = baseVertex + 1;
                this.indices[this.indexCount + 2] = baseVertex + 3;

                this.indices[this.indexCount + 3] = baseVertex + 3;
                this.indices[this.indexCount + 4] = baseVertex + 1;
                this.indices[this.indexCount + 5] = baseVertex + 2;

                this.vertices[this.vertexCount] = new Vertex((float)shadowPoint0.X, (float)shadowPoint0.Y, shadowColor, (float)minU, (float)minV);
                this.vertices[this.vertexCount + 1] = new Vertex((float)shadowPoint1.X, (float)shadowPoint1.Y, shadowColor, (float)maxU, (float)minV);
                this.vertices[this.vertexCount + 2] = new Vertex((float)shadowPoint2.X, (float)shadowPoint2.Y, shadowColor, (float)maxU, (float)maxV);
                this.vertices[this.vertexCount + 3] = new Vertex((float)shadowPoint3.X, (float)shadowPoint3.Y, shadowColor, (float)minU, (float)maxV);

                this.indexCount += 6;
                this.vertexCount += 4;
                this.drawCommands[this.drawCommandCount - 1].IndexCount += 6;
                this.drawCommands[this.drawCommandCount - 1].VertexCount += 4;

            }

            // The image quad follows the shadow with the tinted color.
            baseVertex = EnsureDrawCommand(DrawCommandType.Default, image, 4, 6);

            this.indices[this.indexCount] = baseVertex;
            this.indices[this.indexCount + 1] = baseVertex + 1;
            this.indices[this.indexCount + 2] = baseVertex + 3;

            this.indices[this.indexCount + 3] = baseVertex + 3;
            this.indices[this.indexCount + 4] = baseVertex + 1;
            this.indices[this.indexCount + 5] = baseVertex + 2;

            this.vertices[this.vertexCount] = new Vertex((float)point0.X, (float)point0.Y, color, (float)minU, (float)minV);
            this.vertices[this.vertexCount + 1] = new Vertex((float)point1.X, (float)point1.Y, color, (float)maxU, (float)minV);
            this.vertices[this.vertexCount + 2] = new Vertex((float)point2.X, (float)point2.Y, color, (float)maxU, (float)maxV);
            this.vertices[this.vertexCount + 3] = new Vertex((float)point3.X, (float)point3.Y, color, (float)minU, (float)maxV);

            this.indexCount += 6;
            this.vertexCount += 4;
            this.drawCommands[this.drawCommandCount - 1].IndexCount += 6;
            this.drawCommands[this.drawCommandCount - 1].VertexCount += 4;
        }

        public void DrawImage(Texture2D image, double sx, double sy, double swidth, double sheight, double x, double y, double width, double height)
        {
            // White leaves the texture colors unchanged apart from GlobalAlpha.
            this.DrawImage(image, sx, sy, swidth, sheight, x, y, width, height, Color.White);
        }

        public void DrawImage(Texture2D image, double x, double y, double width, double height, Color tint)
        {
            // The whole image is the source.
            this.DrawImage(image, 0, 0, image.Width, image.Height, x, y, width, height, tint);
        }

        public void DrawImage(Texture2D image, double x, double y, double width, double height)
        {
            this.DrawImage(image, 0, 0, image.Width, image.Height, x, y, width, height, Color.White);
        }

        public void DrawImage(Texture2D image, double x, double y, Color tint)
        {
            // Drawn at the image's pixel size.
            this.DrawImage(image, 0, 0, image.Width, image.Height, x, y, image.Width, image.Height, tint);
        }

        public void DrawImage(Texture2D image, double x, double y)
        {
            this.DrawImage(image, 0, 0, image.Width, image.Height, x, y, image.Width, image.Height, Color.White);
        }

        /// <summary>
        /// Passes the live arrays, not copies, together with their used counts; entries past each
        /// count are stale. When the callback returns, the counts drop to zero and the arrays are
        /// reused, so the callback must use or copy the data first. The path and saved states are
        /// left as they are.
        /// </summary>
        public void Submit(Action<DrawCommand[], int, Vertex[], int, int[], int> submitAction)
        {
            submitAction(drawCommands, drawCommandCount, vertices, vertexCount, indices, indexCount);
            drawCommandCount = 0;
            vertexCount = 0;
            indexCount = 0;
        }
    }
}
