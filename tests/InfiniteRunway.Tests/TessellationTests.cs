using System.Linq;
using LibTessDotNet;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class TessellationTests
    {
        // L shape: a 4x1 bar along x plus a 1x2 bar on its left end, area 4 + 2 = 6.
        private static readonly float[][] LShape = { new float[] { 0, 0 }, new float[] { 4, 0 }, new float[] { 4, 1 }, new float[] { 1, 1 }, new float[] { 1, 3 }, new float[] { 0, 3 } };

        private static Tess Run(params ContourVertex[][] contours)
        {
            var tess = new Tess { UsePooling = false };
            foreach (var contour in contours)
            {
                tess.AddContour(contour);
            }

            tess.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);
            return tess;
        }

        private static ContourVertex[] InXY(float[][] points)
        {
            return points.Select(p => new ContourVertex { Position = new Vec3 { X = p[0], Y = p[1], Z = 0 } }).ToArray();
        }

        // Roofs and pavements lie in the horizontal plane: x and z vary, y is the height.
        private static ContourVertex[] InXZ(float[][] points, float height)
        {
            return points.Select(p => new ContourVertex { Position = new Vec3 { X = p[0], Y = height, Z = p[1] } }).ToArray();
        }

        // Signed areas of the triangles seen from +z (XY plane) or from +y (XZ plane, z x x).
        private static double[] Areas(Tess tess, bool horizontal)
        {
            var areas = new double[tess.Elements.Length / 3];
            for (int t = 0; t < areas.Length; t++)
            {
                Vec3 a = tess.Vertices[tess.Elements[3 * t]].Position, b = tess.Vertices[tess.Elements[3 * t + 1]].Position, c = tess.Vertices[tess.Elements[3 * t + 2]].Position;
                areas[t] = horizontal
                    ? 0.5 * ((b.Z - a.Z) * (c.X - a.X) - (b.X - a.X) * (c.Z - a.Z))
                    : 0.5 * ((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X));
            }

            return areas;
        }

        [Fact]
        public void ConcaveOutlineGivesNMinusTwoTrianglesCoveringItsArea()
        {
            var tess = Run(InXY(LShape));

            double[] areas = Areas(tess, false);
            Assert.Equal(4, areas.Length);
            Assert.All(areas, a => Assert.True(a > 0));
            Assert.Equal(6.0, areas.Sum(), 6);
        }

        [Fact]
        public void TrianglesKeepTheOutlineWinding()
        {
            var tess = Run(InXY(LShape.Reverse().ToArray()));

            double[] areas = Areas(tess, false);
            Assert.All(areas, a => Assert.True(a < 0));
            Assert.Equal(-6.0, areas.Sum(), 6);
        }

        [Fact]
        public void InnerContourIsAHoleWhateverItsWinding()
        {
            // 4x4 square with a 2x2 square hole in its middle, both counter-clockwise seen from
            // above, at height 5: area 16 - 4 = 12; bridging makes one 10-node outline, 8 triangles.
            float[][] outer = { new float[] { 0, 0 }, new float[] { 0, 4 }, new float[] { 4, 4 }, new float[] { 4, 0 } };
            float[][] hole = { new float[] { 1, 1 }, new float[] { 1, 3 }, new float[] { 3, 3 }, new float[] { 3, 1 } };

            var tess = Run(InXZ(outer, 5), InXZ(hole, 5));

            double[] areas = Areas(tess, true);
            Assert.Equal(8, areas.Length);
            Assert.All(areas, a => Assert.True(a > 0));
            Assert.Equal(12.0, areas.Sum(), 6);
            for (int t = 0; t < areas.Length; t++)
            {
                var corners = Enumerable.Range(0, 3).Select(k => tess.Vertices[tess.Elements[3 * t + k]].Position).ToArray();
                float cx = corners.Average(p => p.X), cz = corners.Average(p => p.Z);
                Assert.False(cx > 1 && cx < 3 && cz > 1 && cz < 3, "triangle in the hole");
                Assert.All(corners, p => Assert.Equal(5f, p.Y));
            }
        }
    }
}
