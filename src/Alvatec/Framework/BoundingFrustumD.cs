/*
 * Keeps six normalized planes derived from a combined view-projection matrix and intersects them
 * three at a time to find the eight corner points. Setting Matrix is the only path that recomputes
 * the planes, so assigning a plane field directly leaves it out of step with the stored matrix.
 */
namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's BoundingFrustum: six planes taken from a
    /// view-projection matrix, normals pointing out of the frustum.
    /// </summary>
    public class BoundingFrustumD
    {
        private MatrixD matrix;

        public PlaneD Near;
        public PlaneD Far;
        public PlaneD Left;
        public PlaneD Right;
        public PlaneD Top;
        public PlaneD Bottom;

        public BoundingFrustumD() : this(MatrixD.Identity)
        {
        }

        public BoundingFrustumD(MatrixD value)
        {
            Matrix = value;
        }

        public MatrixD Matrix
        {
            get { return matrix; }
            set
            {
                matrix = value;
                var m = value;
                // Each plane comes from one clip-space bound. Near uses z ≥ 0 through the third
                // column, Far uses z ≤ w, and the sides use -w ≤ x ≤ w and -w ≤ y ≤ w. Normalizing
                // makes D a signed distance.
                Near = PlaneD.Normalize(new PlaneD(-m.M13, -m.M23, -m.M33, -m.M43));
                Far = PlaneD.Normalize(new PlaneD(m.M13 - m.M14, m.M23 - m.M24, m.M33 - m.M34, m.M43 - m.M44));
                Left = PlaneD.Normalize(new PlaneD(-m.M14 - m.M11, -m.M24 - m.M21, -m.M34 - m.M31, -m.M44 - m.M41));
                Right = PlaneD.Normalize(new PlaneD(m.M11 - m.M14, m.M21 - m.M24, m.M31 - m.M34, m.M41 - m.M44));
                Top = PlaneD.Normalize(new PlaneD(m.M12 - m.M14, m.M22 - m.M24, m.M32 - m.M34, m.M42 - m.M44));
                Bottom = PlaneD.Normalize(new PlaneD(-m.M14 - m.M12, -m.M24 - m.M22, -m.M34 - m.M32, -m.M44 - m.M42));
            }
        }

        /// <summary>
        /// Near face then far face, each as left-top, right-top, right-bottom, left-bottom.
        /// </summary>
        public Vector3D[] GetCorners()
        {
            return new[]
            {
                Corner(Near, Left, Top), Corner(Near, Right, Top), Corner(Near, Right, Bottom), Corner(Near, Left, Bottom),
                Corner(Far, Left, Top), Corner(Far, Right, Top), Corner(Far, Right, Bottom), Corner(Far, Left, Bottom),
            };
        }

        public void GetCorners(Vector3D[] corners)
        {
            // Builds the full array first and then copies it, so corners needs room for eight
            // entries starting at index 0.
            GetCorners().CopyTo(corners, 0);
        }

        private static Vector3D Corner(PlaneD a, PlaneD b, PlaneD c)
        {
            var bc = Vector3D.Cross(b.Normal, c.Normal);
            var ca = Vector3D.Cross(c.Normal, a.Normal);
            var ab = Vector3D.Cross(a.Normal, b.Normal);
            // Solves n·p + D = 0 for all three planes at once with the vector form of Cramer's
            // rule. The divisor is the triple product, so planes whose normals lie in one plane
            // give infinite or NaN coordinates.
            return (bc * -a.D + ca * -b.D + ab * -c.D) / Vector3D.Dot(a.Normal, bc);
        }
    }
}
