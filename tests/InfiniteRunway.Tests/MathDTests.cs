/*
 * Checks the double-precision maths types: matrix inversion for a dense matrix and a perspective
 * matrix, point and normal transforms, moving a plane by a translation, and packing several
 * bounded values into one 64-bit bit vector. Results are compared to 12 decimal places.
 */
using System;
using Alvatec.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class MathDTests
    {
        /// <summary>
        /// Flattens the matrix row by row, so indices 0, 5, 10 and 15 (i % 5 == 0) are the
        /// diagonal, which must be 1; every other entry must be 0.
        /// </summary>
        static void AssertIdentity(MatrixD m)
        {
            double[] values = { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 };
            for (int i = 0; i < 16; i++)
                Assert.Equal(i % 5 == 0 ? 1.0 : 0.0, values[i], 12);
        }

        [Fact]
        public void InvertTimesMatrixIsIdentity()
        {
            // Dense matrix with determinant far from zero, and a perspective projection (M44 = 0).
            var dense = new MatrixD(4, 1, 2, 3, 2, 7, 3, 5, 3, 1, 8, 2, 6, 4, 2, 9);
            MatrixD.CreatePerspectiveFieldOfView(1.0, 1.5, 1.0, 1000.0, out MatrixD perspective);
            foreach (var m in new[] { dense, perspective })
            {
                // The inverse must give the identity from both sides.
                AssertIdentity(MatrixD.Invert(m) * m);
                AssertIdentity(m * MatrixD.Invert(m));
            }
        }

        [Fact]
        public void TransformRotatesThenTranslates()
        {
            // 90 deg about Z turns +X into +Y; then (10, 20, 30) is added: (1, 0, 5) -> (10, 21, 35).
            var m = MatrixD.CreateRotationZ(Math.PI / 2) * MatrixD.CreateTranslation(10, 20, 30);
            var p = Vector3D.Transform(new Vector3D(1, 0, 5), m);
            Assert.Equal(10.0, p.X, 12);
            Assert.Equal(21.0, p.Y, 12);
            Assert.Equal(35.0, p.Z, 12);
            // Normals ignore the translation.
            var n = Vector3D.TransformNormal(new Vector3D(1, 0, 5), m);
            Assert.Equal(0.0, n.X, 12);
            Assert.Equal(1.0, n.Y, 12);
            Assert.Equal(5.0, n.Z, 12);
        }

        [Fact]
        public void PlaneMovesWithTranslation()
        {
            // Plane y = 5 (Normal (0,1,0), D = -5) moved up by 3 is y = 8.
            var plane = PlaneD.Transform(new PlaneD(0, 1, 0, -5), MatrixD.CreateTranslation(0, 3, 0));
            Assert.Equal(1.0, plane.Normal.Y, 12);
            Assert.Equal(-8.0, plane.D, 12);
        }

        [Fact]
        public void BitVectorSectionsFollowEachOther()
        {
            // maxValue 5 needs 3 bits (0..2), maxValue 1 one bit (3), maxValue 200 eight bits (4..11).
            var a = BitVector64.CreateSection(5);
            var b = BitVector64.CreateSection(1, a);
            var c = BitVector64.CreateSection(200, b);
            // Sections are packed from bit 0 upward, each one starting after the section passed to
            // CreateSection, so Data = 5 + 8 + 3200 = 3213. Clearing b then leaves its neighbours
            // unchanged.
            var key = new BitVector64();
            key[a] = 5;
            key[b] = 1;
            key[c] = 200;
            Assert.Equal(5 + (1 << 3) + (200 << 4), key.Data);
            key[b] = 0;
            Assert.Equal(5, key[a]);
            Assert.Equal(200, key[c]);
        }
    }
}
