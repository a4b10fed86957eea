using System;
using System.Reflection;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace InfiniteRunway.Tests
{
    // RenderingContext builds its paths in a PathRenderer: Fill(color) is Fill(true) with the fill
    // colour set, Stroke(color, width) is Stroke() with the colour and line width set. These
    // check the triangles the path renderer hands over for drawing, without a GPU.
    public class RenderingPathTests
    {
        private static (PathRenderer.Vertex[] Vertices, int[] Indices) Submit(PathRenderer path)
        {
            PathRenderer.Vertex[] vertices = null;
            int[] indices = null;
            path.Submit((c, cc, v, vc, i, ic) =>
            {
                vertices = v[..vc];
                indices = i[..ic];
            });
            return (vertices, indices);
        }

        // Alpha (0..1) at p interpolated in the first triangle that holds it, or null when none does.
        private static double? AlphaAt(PathRenderer.Vertex[] v, int[] idx, double x, double y)
        {
            for (int t = 0; t < idx.Length; t += 3)
            {
                var a = v[idx[t]];
                var b = v[idx[t + 1]];
                var c = v[idx[t + 2]];
                double d = (b.Y - c.Y) * (a.X - c.X) + (c.X - b.X) * (a.Y - c.Y);
                if (Math.Abs(d) < 1e-9)
                {
                    continue;
                }
                double l1 = ((b.Y - c.Y) * (x - c.X) + (c.X - b.X) * (y - c.Y)) / d;
                double l2 = ((c.Y - a.Y) * (x - c.X) + (a.X - c.X) * (y - c.Y)) / d;
                double l3 = 1 - l1 - l2;
                if (l1 >= -1e-6 && l2 >= -1e-6 && l3 >= -1e-6)
                {
                    return (l1 * a.Color.A + l2 * b.Color.A + l3 * c.Color.A) / 255.0;
                }
            }
            return null;
        }

        [Fact]
        public void ClosedSquareFillsTwoTrianglesOfItsArea()
        {
            var path = new PathRenderer(SamplerState.LinearClamp);
            path.BeginPath();
            path.MoveTo(10, 20);
            path.LineTo(40, 20);
            path.LineTo(40, 50);
            path.LineTo(10, 50);
            path.ClosePath();
            path.FillStyleColor = Color.White;
            path.Fill(true);

            var (v, idx) = Submit(path);
            Assert.Equal(6, idx.Length);
            double area = 0;
            for (int t = 0; t < idx.Length; t += 3)
            {
                var a = v[idx[t]];
                var b = v[idx[t + 1]];
                var c = v[idx[t + 2]];
                area += Math.Abs((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y)) / 2;
            }
            // A 30 x 30 square.
            Assert.Equal(900, area, 3);
        }

        [Fact]
        public void StrokeOfWidthWCoversTheSegment()
        {
            // Segment (0,0)-(40,0), width 6: a solid core of half-width (6 - 1) / 2 = 2.5, the
            // stroke's edge at 3 half covered, and nothing beyond the one-unit fringe (3.5).
            var path = new PathRenderer(SamplerState.LinearClamp);
            path.BeginPath();
            path.MoveTo(0, 0);
            path.LineTo(40, 0);
            path.StrokeStyleColor = Color.White;
            path.LineWidth = 6;
            path.Stroke();

            var (v, idx) = Submit(path);
            foreach (double x in new[] { 0.5, 10, 20, 39.5 })
            {
                foreach (double y in new[] { -2.5, -1, 0, 1, 2.5 })
                {
                    Assert.Equal(1.0, AlphaAt(v, idx, x, y).Value, 3);
                }
                Assert.Equal(0.5, AlphaAt(v, idx, x, 3).Value, 3);
                Assert.Equal(0.5, AlphaAt(v, idx, x, -3).Value, 3);
                Assert.Null(AlphaAt(v, idx, x, 3.6));
                Assert.Null(AlphaAt(v, idx, x, -3.6));
            }
        }

        // Debug text hands each draw command of its path renderer (one per glyph atlas, or here one
        // per clip) to its 3D geometry as a mesh of that command's own vertices and triangles.
        [Fact]
        public void DebugTextQueuesEachDrawCommandsOwnTriangles()
        {
            var path = new PathRenderer(SamplerState.LinearClamp);
            path.FillStyleColor = Color.White;
            path.BeginPath();
            path.FillRect(0, 0, 10, 10);
            path.ClipRectangle = new Rectangle(0, 0, 50, 50);
            path.BeginPath();
            path.FillRect(20, 0, 10, 10);
            var debug = new DebugRenderer(null, SamplerState.LinearClamp);
            // It loads no content, so it has none to unload when collected.
            GC.SuppressFinalize(debug);
            debug.SetTransform(MatrixD.Identity);
            debug.SetViewTransform(MatrixD.Identity, MatrixD.Identity);
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            PathRenderer.Vertex[] vertices = null;
            int[] indices = null;
            path.Submit((c, cc, v, vc, i, ic) =>
            {
                Assert.Equal(2, cc);
                vertices = v[..vc];
                indices = i[..ic];
                typeof(DebugRenderer).GetMethod("DrawText", flags).Invoke(debug, new object[] { c, cc, v, vc, i, ic });
            });

            GeometryContext.Vertex[] meshVertices = null;
            int[] meshIndices = null;
            var geometry = (GeometryContext)typeof(DebugRenderer).GetField("geometryContext", flags).GetValue(debug);
            geometry.Flush((c, cc, v, vc, i, ic) =>
            {
                meshVertices = v[..vc];
                meshIndices = i[..ic];
            });
            Assert.Equal(Array.ConvertAll(vertices, v => new Vector2(v.X, v.Y)), Array.ConvertAll(meshVertices, v => new Vector2(v.X, v.Y)));
            Assert.Equal(indices, meshIndices);
        }
    }
}
