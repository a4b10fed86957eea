/*
 * Turns paths into triangle geometry for wide lines. MoveTo, LineTo, GeodesicTo and the Close
 * methods collect transformed points into lines. Stroke turns every segment of each line with at
 * least two points into a four-vertex quad, appended to shared vertex and index arrays and grouped
 * into draw commands by texture. Flush passes those arrays to a caller-supplied action and empties
 * them. Colors, widths, texture and transform live in a current State that Save and Restore push
 * and pop. The transform is applied as each point is added, but colors, widths and texture are
 * read when Stroke runs.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// This rendering context is inspired by the HTML5 2D context
    /// </summary>
    public class LineGeometryContext
    {
        /// <summary>
        /// Sequential with Pack = 1 so the fields sit at the byte offsets listed in
        /// VertexDeclaration: 60 bytes per vertex, with U, V, Width and OutlineWidth read together
        /// as one Vector4 at offset 36.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Vertex : IVertexType
        {
            public float X;
            public float Y;
            public float Z;
            public Vector3 Previous;
            public Vector3 Next;
            public float U;
            public float V;
            public float Width;
            public float OutlineWidth;
            public Color Color;
            public Color OutlineColor;
            /// <summary>
            /// Starts Previous and Next at the vertex itself, with width 1, no outline and an
            /// outline color equal to the fill color; Stroke sets every field of its vertices
            /// directly instead of using this constructor.
            /// </summary>
            public Vertex(float x, float y, float z, Color color, float u, float v)
            {
                X = x;
                Y = y;
                Z = z;
                Previous = new Vector3(x, y, z);
                Next = new Vector3(x, y, z);
                U = u;
                V = v;
                Width = 1;
                OutlineWidth = 0;
                Color = color;
                OutlineColor = color;
            }
            /// <summary>
            /// Three Position streams (usage index 0 the point, 1 Previous, 2 Next) and two Color
            /// streams; the offsets must match the field order of the struct.
            /// </summary>
            public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Position, 1),
                new VertexElement(24, VertexElementFormat.Vector3, VertexElementUsage.Position, 2),
                new VertexElement(36, VertexElementFormat.Vector4, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(52, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                new VertexElement(56, VertexElementFormat.Color, VertexElementUsage.Color, 1));
            VertexDeclaration IVertexType.VertexDeclaration
            {
                get { return VertexDeclaration; }
            }
        }

        /// <summary>
        /// Position is stored after the current transform. Prev and Next are indices into points;
        /// an open end or a lone point keeps pointing at itself.
        /// </summary>
        struct Point
        {
            public Vector3D Position;
            public int Prev;
            public int Next;
            public double Length; // Counted from start of line
            public Point(double x, double y, double z)
            {
                Position = new Vector3D(x, y, z);
                Prev = 0;
                Next = 0;
                Length = 0;
            }
        }

        /// <summary>
        /// A run of consecutive entries in points starting at FirstPoint. FirstPosition keeps the
        /// untransformed coordinates given to MoveTo, which the Close methods reuse, while Length
        /// is measured on transformed positions.
        /// </summary>
        struct Line
        {
            public int FirstPoint;
            public Vector3D FirstPosition;
            public int PointCount;
            public bool Closed;
            public double Length;
        }

        /// <summary>
        /// Copied as a whole by Save and Restore, so one Restore brings back every setting at once.
        /// </summary>
        struct State
        {
            public Color Color;
            public Color OutlineColor;
            public double Width;
            public double OutlineWidth;
            public Texture2D Texture;
            public MatrixD Transform;
        }

        /// <summary>
        /// One batch for the flush action: a texture plus a run of indices beginning at StartIndex.
        /// StartVertex is always 0, and the stored indices are absolute positions in the vertex
        /// array.
        /// </summary>
        public struct DrawCommand
        {
            public Texture2D Texture;
            public int StartVertex;
            public int VertexCount;
            public int StartIndex;
            public int IndexCount;
        }

        /// <summary>
        /// Only the first vertexCount and indexCount entries are live; the rest is spare capacity.
        /// </summary>
        Vertex[] vertices;
        int vertexCount;
        int[] indices;
        int indexCount;

        State state;
        /// <summary>
        /// Stack for Save and Restore, with stateCount as its depth.
        /// </summary>
        State[] states;
        int stateCount;

        DrawCommand[] drawCommands;
        int drawCommandCount;

        /// <summary>
        /// The path being built; BeginLine resets it, while Flush and Stroke leave it in place.
        /// </summary>
        Line[] lines;
        int lineCount;

        Point[] points;
        int pointCount;

        /// <summary>
        /// Untransformed coordinates of the last point passed to AddPoint, kept even when that
        /// point was dropped as a duplicate; geodesic segments start from here.
        /// </summary>
        Vector3D lastPosition;

        /// <summary>
        /// Each resize goes to the larger of the needed size and 1.5 times the current size, e.g.
        /// 256 entries needing 300 grow to 384.
        /// </summary>
        const float ArrayGrowthFactor = 1.5f;

        public LineGeometryContext()
        {
            states = new State[64];
            // Identity so points pass through unchanged until SetTransform is called.
            state.Transform = MatrixD.Identity;
            points = new Point[256];
            lines = new Line[256];
            drawCommands = new DrawCommand[256];
            vertices = new Vertex[256];
            // Starts at (256 / 2 - 1) * 6 = 762 entries; EnsureDrawCommand grows it separately
            // from vertices.
            indices = new int[(vertices.Length / 2 - 1) * 6];
        }

        /// <summary>
        /// The action receives the internal arrays with their live counts. They are overwritten by
        /// the next Stroke, so the action must use or copy the data before returning. The counts
        /// are reset even when there are no draw commands.
        /// </summary>
        public void Flush(Action<DrawCommand[], int, Vertex[], int, int[], int> flushAction)
        {
            if (drawCommandCount > 0)
            {
                flushAction(drawCommands, drawCommandCount, vertices, vertexCount, indices, indexCount);
                // Clearing drops the old commands' texture references.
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
                // Reserves room for the caller's vertices and indices before any command
                // bookkeeping, so Stroke can write them directly after this returns.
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
                // Adjacent strokes share one command while the texture (compared by reference)
                // stays the same and the vertex total stays within short.MaxValue (32767). For
                // example, a command holding 32760 vertices cannot take another 8.
                var lastDrawCommand = drawCommands[drawCommandCount - 1];
                // Check if we need to flush (make sure vertex count may never overflow 16-bit index values)
                if (lastDrawCommand.VertexCount + vertexCount > short.MaxValue)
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
                var drawCommand = new DrawCommand();
                drawCommand.StartIndex = this.indexCount;
                // Stroke writes absolute vertex positions into indices, so no per-command vertex
                // base is needed.
                drawCommand.StartVertex = 0;
                drawCommand.Texture = state.Texture;
                if (drawCommandCount + 1 > drawCommands.Length)
                {
                    Array.Resize(ref drawCommands, Math.Max(drawCommandCount + 1, (int)(drawCommands.Length * ArrayGrowthFactor)));
                }
                drawCommands[drawCommandCount++] = drawCommand;
            }

            // Whether new or continued, the last command absorbs the reserved counts.
            drawCommands[drawCommandCount - 1].VertexCount += vertexCount;
            drawCommands[drawCommandCount - 1].IndexCount += indexCount;

            // Index of the first vertex the caller will write; Stroke adds it to every index.
            return this.vertexCount;
        }

        /// <summary>
        /// Pushes a copy of the current State; the texture object is shared with the copy, not
        /// duplicated.
        /// </summary>
        public void Save()
        {
            if (stateCount + 1 > states.Length)
            {
                Array.Resize(ref states, Math.Max(stateCount + 1, (int)(states.Length * ArrayGrowthFactor)));
            }
            states[stateCount++] = state;
        }

        public void Restore()
        {
            // A Restore without a matching Save is ignored and keeps the current state.
            if (stateCount > 0)
            {
                state = states[--stateCount];
            }
        }

        /// <summary>
        /// Colors and widths apply to whatever is stroked next, including points added before the
        /// call.
        /// </summary>
        public void SetColor(Color color)
        {
            state.Color = color;
        }

        public void SetOutlineColor(Color color)
        {
            state.OutlineColor = color;
        }

        public void SetWidth(double width)
        {
            state.Width = width;
        }

        public void SetOutlineWidth(double width)
        {
            state.OutlineWidth = width;
        }

        public void SetTexture(Texture2D texture)
        {
            state.Texture = texture;
        }

        /// <summary>
        /// Affects only points added afterwards; points already collected keep their transformed
        /// positions.
        /// </summary>
        public void SetTransform(MatrixD transform)
        {
            state.Transform = transform;
        }

        /// <summary>
        /// Squared distance at or below which consecutive points count as equal. The default 0
        /// drops only exact repeats; 0.01 merges points closer than 0.1 apart.
        /// </summary>
        public double DistanceToleranceSquared { get; set; }

        /// <summary>
        /// Rejects NaN and infinite coordinates; MoveTo and LineTo silently skip such input.
        /// </summary>
        static bool IsValid(double x, double y, double z)
        {
            return !(double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(z) || double.IsInfinity(x) || double.IsInfinity(y) || double.IsInfinity(z));
        }

        /// <summary>
        /// Compares squared distance and needs no square root; the test is inclusive, so a
        /// tolerance of 0 still matches identical points.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool PointEquals(ref Vector3D p0, ref Vector3D p1, double distanceToleranceSquared)
        {
            double dx = p1.X - p0.X;
            double dy = p1.Y - p0.Y;
            double dz = p1.Z - p0.Z;
            return dx * dx + dy * dy + dz * dz <= distanceToleranceSquared;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        static void TransformPoint(ref Vector3D p, ref MatrixD transform, ref Vector3D result)
        {
            Vector3D.Transform(ref p, ref transform, out result);
        }

        /// <summary>
        /// Precondition: at least one line exists, since it indexes lines[lineCount - 1]. MoveTo
        /// and EnsureLine provide it.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void AddPoint(double x, double y, double z)
        {
            Vector3D p = new Vector3D(x, y, z);
            // Stored before the transform, in the same space as the coordinates GeodesicTo and
            // CloseGeodesic receive.
            lastPosition = p;

            TransformPoint(ref p, ref state.Transform, ref p);

            // Make sure we never add the same neighbouring point twice
            if (lineCount > 0 && lines[lineCount - 1].PointCount > 0 && PointEquals(ref p, ref points[pointCount - 1].Position, DistanceToleranceSquared))
            {
                return;
            }

            // Ensure we have room for the point
            if (pointCount + 1 > points.Length)
            {
                Array.Resize(ref points, Math.Max(pointCount + 1, (int)(points.Length * ArrayGrowthFactor)));
            }

            // Prev and Next start as self-references; the first point of a line keeps Prev and the
            // last keeps Next.
            points[pointCount].Position = p;
            points[pointCount].Prev = pointCount;
            points[pointCount].Next = pointCount;

            // Count the length of the line
            var length = 0.0;
            // Links to the previous point and accumulates length only within the current line. For
            // example, (0,0,0) then (3,4,0) gives the second point Length 5 and the line Length 5.
            if (lines[lineCount - 1].PointCount > 0)
            {
                points[pointCount - 1].Next = pointCount;
                points[pointCount].Prev = pointCount - 1;
                length = Vector3D.Distance(p, points[pointCount - 1].Position);
                lines[lineCount - 1].Length += length;
                points[pointCount].Length = lines[lineCount - 1].Length;
            }

            // Increment point counts
            ++pointCount;
            ++lines[lineCount - 1].PointCount;
        }

        /// <summary>
        /// Resets the line state
        /// </summary>
        public void BeginLine()
        {
            // Only the counts are reset; old entries are overwritten as new points and lines
            // arrive.
            lineCount = 0;
            pointCount = 0;
        }

        /// <summary>
        /// Starts a new line from the given position
        /// </summary>
        public void MoveTo(double x, double y, double z)
        {
            if (!IsValid(x, y, z))
            {
                return;
            }

            // Each MoveTo starts a separate line, so two MoveTo calls in a row leave a one-point
            // line that Stroke skips.
            var line = new Line();
            line.FirstPoint = pointCount;
            line.FirstPosition = new Vector3D(x, y, z);

            // Ensure we have room for the line
            if (lineCount + 1 > lines.Length)
            {
                Array.Resize(ref lines, Math.Max(lineCount + 1, (int)(lines.Length * ArrayGrowthFactor)));
            }
            lines[lineCount++] = line;

            AddPoint(x, y, z);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void EnsureLine(double x, double y, double z)
        {
            // Without a prior MoveTo, the line starts at the target. LineTo's AddPoint of the same
            // coordinates is then dropped as a duplicate, as long as DistanceToleranceSquared is
            // not negative.
            if (lineCount == 0)
            {
                MoveTo(x, y, z);
            }
        }

        /// <summary>
        /// Adds a straight line segment
        /// </summary>
        public void LineTo(double x, double y, double z)
        {
            if (!IsValid(x, y, z))
            {
                return;
            }

            EnsureLine(x, y, z);

            AddPoint(x, y, z);
        }

        /// <summary>
        /// Adds a geodesic line segment
        /// </summary>
        public void GeodesicTo(double x, double y, double z, Ellipsoid ellipsoid)
        {
            // Walks a great circle from lastPosition to (x, y, z), adding one point per started
            // degree of central angle. The last step lands on the end through NormalToWorld. If
            // EnsureLine just started the line here, start and end match and nothing more is
            // added.
            EnsureLine(x, y, z);

            // https://en.wikipedia.org/wiki/Great-circle_distance
            var start = lastPosition;
            var startNormal = Vector3D.Zero;
            var startHeight = 0.0;
            // The normals are treated as unit vectors: their dot product is taken as the cosine of
            // the angle between them.
            Geodesy.WorldToNormal(ellipsoid, ref start, out startNormal, out startHeight);

            var end = new Vector3D(x, y, z);
            var endNormal = Vector3D.Zero;
            var endHeight = 0.0;
            Geodesy.WorldToNormal(ellipsoid, ref end, out endNormal, out endHeight);

            // Calculate the number of steps
            var stepsPerDegree = 1;

            var dot = 0.0;
            Vector3D.Dot(ref startNormal, ref endNormal, out dot);
            var centralAngle = Math.Acos(dot);

            // A central angle of 10.3 degrees gives n = 11 and points at fractions 1/11 up to
            // 11/11.
            var n = (int)Math.Ceiling(MathHelperD.ToDegrees(centralAngle) * stepsPerDegree);

            var unit = Vector3D.UnitZ;
            // unit is the part of endNormal perpendicular to startNormal and spans the
            // great-circle plane with it. For nearly opposite normals (dot at or below -0.9995)
            // that plane is ill-defined, so UnitZ is used.
            if (dot > -0.9995)
            {
                unit = endNormal - startNormal * dot;
                unit.Normalize();
            }

            for (var i = 1; i < n + 1; i++)
            {
                var fraction = (float)i / n;
                // Rotates startNormal toward endNormal by the given fraction of the angle. For
                // start (1,0,0) and end (0,1,0): angle 90 degrees, unit (0,1,0), and i = 45 of 90
                // gives about (0.707, 0.707, 0). Height is interpolated linearly alongside.
                var direction = startNormal * Math.Cos(centralAngle * fraction) + unit * Math.Sin(centralAngle * fraction);
                direction.Normalize();
                var height = (1.0f - fraction) * startHeight + fraction * endHeight;
                var position = Vector3D.Zero;
                Geodesy.NormalToWorld(ellipsoid, ref direction, height, out position);
                AddPoint(position.X, position.Y, position.Z);
            }
        }

        /// <summary>
        /// Closes the current line
        /// </summary>
        public void CloseGeodesic(Ellipsoid ellipsoid)
        {
            // Runs from lastPosition back to the line's FirstPosition. The loop stops before i = n
            // because the first point already exists and is linked to below. Here the normals are
            // blended linearly and renormalized, not rotated as in GeodesicTo.
            if (lineCount > 0)
            {
                // https://en.wikipedia.org/wiki/Great-circle_distance
                var start = lastPosition;
                var startNormal = Vector3D.Zero;
                var startHeight = 0.0;
                Geodesy.WorldToNormal(ellipsoid, ref start, out startNormal, out startHeight);

                var end = lines[lineCount - 1].FirstPosition;
                var endNormal = Vector3D.Zero;
                var endHeight = 0.0;
                Geodesy.WorldToNormal(ellipsoid, ref end, out endNormal, out endHeight);

                // Calculate the number of steps
                var stepsPerDegree = 1;

                var dot = 0.0;
                Vector3D.Dot(ref startNormal, ref endNormal, out dot);
                var centralAngle = Math.Acos(dot);
                var n = (int)Math.Ceiling(MathHelperD.ToDegrees(centralAngle) * stepsPerDegree);
                for (var i = 1; i < n; i++)
                {
                    var normal = startNormal + (float)i / n * (endNormal - startNormal);
                    normal.Normalize();
                    var height = startHeight + (float)i / n * (endHeight - startHeight);
                    var position = Vector3D.Zero;
                    Geodesy.NormalToWorld(ellipsoid, ref normal, height, out position);
                    AddPoint(position.X, position.Y, position.Z);
                }

                // Set the prev pointer of the first line segment equal to the closing point of the last one and vice versa
                var firstPoint = lines[lineCount - 1].FirstPoint;
                points[firstPoint].Prev = pointCount - 1;
                points[pointCount - 1].Next = firstPoint;

                // Mark the line as closed
                lines[lineCount - 1].Closed = true;

                // Prepare for a new line if needed (moveTo implicitly begins a new line)
                MoveTo(end.X, end.Y, end.Z);
            }
        }

        /// <summary>
        /// Closes the current line
        /// </summary>
        public void CloseLine()
        {
            // Does nothing when no line exists.
            if (lineCount > 0)
            {
                ref var line = ref lines[lineCount - 1];
                if (line.Closed)
                {
                    return;
                }

                // Add the length of the closing line segment
                line.Closed = true;
                var firstPoint = line.FirstPoint;
                points[firstPoint].Prev = pointCount - 1;
                points[pointCount - 1].Next = firstPoint;
                // Adds the last-to-first segment, e.g. the square 0,0 → 1,0 → 1,1 → 0,1 grows from
                // Length 3 to 4.
                line.Length += Vector3D.Distance(points[firstPoint].Position, points[pointCount - 1].Position);

                // Prepare for a new line if needed (moveTo implicitly begins a new line)
                var firstPosition = lines[lineCount - 1].FirstPosition;
                // The new line starts at the untransformed first position, so a following LineTo
                // continues from where the loop closed.
                MoveTo(firstPosition.X, firstPosition.Y, firstPosition.Z);
            }
        }

        /// <summary>
        /// Converts every collected line into quads with the current color, width and texture. The
        /// lines stay collected, so stroking again without BeginLine emits them again.
        /// </summary>
        public void Stroke()
        {
            // Set the outline color the same as the fill color if the outline width is zero
            var outlineColor = state.OutlineColor;
            if (state.OutlineWidth == 0)
            {
                outlineColor = state.Color;
            }

            // Render the polyline
            for (var j = 0; j < lineCount; j++)
            {
                var line = lines[j];

                var pointCount = line.PointCount;
                // Lines with fewer than two points produce nothing.
                if (pointCount >= 2)
                {
                    var firstPoint = points[line.FirstPoint];
                    var lastPoint = points[line.FirstPoint + pointCount - 1];

                    // A closed line whose last point repeats the first, e.g. after a LineTo back
                    // to the start before CloseLine, drops that point; otherwise the last-to-first
                    // segment would have zero length.
                    if (line.Closed && PointEquals(ref firstPoint.Position, ref lastPoint.Position, DistanceToleranceSquared))
                    {
                        --pointCount;
                    }

                    // Get space for vertices and indices
                    var cmdVertexCount = line.Closed ? pointCount * 4 : (pointCount - 1) * 4;
                    var cmdIndexCount = line.Closed ? pointCount * 6 : (pointCount - 1) * 6;
                    var cmdIndexOffset = EnsureDrawCommand(PrimitiveType.TriangleList, cmdVertexCount, cmdIndexCount);

                    // Closed lines begin with the last-to-first pair; the loop header then moves i
                    // to the previous end. For 4 points this gives (3,0), (0,1), (1,2), (2,3).
                    var start = 0;
                    var end = 1;
                    if (line.Closed)
                    {
                        start = pointCount - 1;
                        end = 0;
                    }
                    for (int i = start; end < pointCount; i = end++)
                    {
                        // Two triangles, (0,1,2) and (2,1,3), relative to cmdIndexOffset + i * 4.
                        indices[indexCount++] = cmdIndexOffset + i * 4;
                        indices[indexCount++] = cmdIndexOffset + i * 4 + 1;
                        indices[indexCount++] = cmdIndexOffset + i * 4 + 2;
                        indices[indexCount++] = cmdIndexOffset + i * 4 + 2;
                        indices[indexCount++] = cmdIndexOffset + i * 4 + 1;
                        indices[indexCount++] = cmdIndexOffset + i * 4 + 3;

                        ref var p0 = ref points[line.FirstPoint + i];
                        ref var p1 = ref points[line.FirstPoint + end];
                        var p = p0.Position;
                        var pEnd = p1.Position;
                        // Neighbours come from the Prev/Next links. At an open line's first point
                        // Prev is itself, so pPrev equals p; likewise pNext equals pEnd at the
                        // last point.
                        var pPrev = points[points[line.FirstPoint + i].Prev].Position;
                        var pNext = points[points[line.FirstPoint + end].Next].Position;

                        // EnsureDrawCommand reserved this space; vertices are written in loop
                        // order starting at vertexCount.
                        ref var v0 = ref vertices[vertexCount];
                        ref var v1 = ref vertices[vertexCount + 1];
                        ref var v2 = ref vertices[vertexCount + 2];
                        ref var v3 = ref vertices[vertexCount + 3];

                        // v0 and v1 share the start position and differ only in V (+1 and -1), one
                        // per side of the strip. Their Previous is the point before the segment
                        // and Next its end.
                        v0.X = (float)p.X;
                        v0.Y = (float)p.Y;
                        v0.Z = (float)p.Z;
                        v0.Previous.X = (float)pPrev.X;
                        v0.Previous.Y = (float)pPrev.Y;
                        v0.Previous.Z = (float)pPrev.Z;
                        v0.Next.X = (float)pEnd.X;
                        v0.Next.Y = (float)pEnd.Y;
                        v0.Next.Z = (float)pEnd.Z;
                        v0.Color = state.Color;
                        v0.OutlineColor = outlineColor;
                        // Width and outline width come from the state at Stroke time, narrowed
                        // from double to float.
                        v0.Width = (float)state.Width;
                        v0.OutlineWidth = (float)state.OutlineWidth;
                        v0.U = 0.0f;
                        v0.V = 1.0f;

                        v1.X = (float)p.X;
                        v1.Y = (float)p.Y;
                        v1.Z = (float)p.Z;
                        v1.Previous.X = (float)pPrev.X;
                        v1.Previous.Y = (float)pPrev.Y;
                        v1.Previous.Z = (float)pPrev.Z;
                        v1.Next.X = (float)pEnd.X;
                        v1.Next.Y = (float)pEnd.Y;
                        v1.Next.Z = (float)pEnd.Z;
                        v1.Color = state.Color;
                        v1.OutlineColor = outlineColor;
                        v1.Width = (float)state.Width;
                        v1.OutlineWidth = (float)state.OutlineWidth;
                        v1.U = 0.0f;
                        v1.V = -1.0f;

                        // v2 and v3 sit at the segment end with U = 1. Their Previous is the
                        // segment start and Next the point after the end.
                        v2.X = (float)pEnd.X;
                        v2.Y = (float)pEnd.Y;
                        v2.Z = (float)pEnd.Z;
                        v2.Previous.X = (float)p.X;
                        v2.Previous.Y = (float)p.Y;
                        v2.Previous.Z = (float)p.Z;
                        v2.Next.X = (float)pNext.X;
                        v2.Next.Y = (float)pNext.Y;
                        v2.Next.Z = (float)pNext.Z;
                        v2.Color = state.Color;
                        v2.OutlineColor = outlineColor;
                        v2.Width = (float)state.Width;
                        v2.OutlineWidth = (float)state.OutlineWidth;
                        v2.U = 1.0f;
                        v2.V = 1.0f;

                        v3.X = (float)pEnd.X;
                        v3.Y = (float)pEnd.Y;
                        v3.Z = (float)pEnd.Z;
                        v3.Previous.X = (float)p.X;
                        v3.Previous.Y = (float)p.Y;
                        v3.Previous.Z = (float)p.Z;
                        v3.Next.X = (float)pNext.X;
                        v3.Next.Y = (float)pNext.Y;
                        v3.Next.Z = (float)pNext.Z;
                        v3.Color = state.Color;
                        v3.OutlineColor = outlineColor;
                        v3.Width = (float)state.Width;
                        v3.OutlineWidth = (float)state.OutlineWidth;
                        v3.U = 1.0f;
                        v3.V = -1.0f;

                        vertexCount += 4;
                    }

                    // Close the line loop
                    if (line.Closed)
                    {
                        // cmdIndexOffset + 2 and + 3 are the end vertices of the first quad
                        // written for this line, which for a closed line is the last-to-first
                        // segment.
                        vertices[cmdIndexOffset + 2].U = 1.0f;
                        vertices[cmdIndexOffset + 3].U = 1.0f;
                    }
                }
            }
        }
    }
}
