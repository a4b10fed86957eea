/*
 * Provides a double-precision 4x4 matrix, so that transforms of positions far from the origin keep
 * their precision until ToMatrix narrows them to floats. The builders start from Identity or a
 * full constructor call, and Multiply and Invert compose them. The ref/out overloads pass the
 * sixteen doubles by reference, and the value overloads wrap them. Equality is exact per element.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's Matrix: row-major, row vectors (v' = v * M),
    /// translation in M41..M43, right-handed with Forward = -Z.
    /// </summary>
    public struct MatrixD : IEquatable<MatrixD>
    {
        /// <summary>
        /// Mij is row i, column j. Rows 1 to 3 are the images of the X, Y and Z axes, which Right,
        /// Up and Backward read back.
        /// </summary>
        public double M11, M12, M13, M14;
        public double M21, M22, M23, M24;
        public double M31, M32, M33, M34;
        public double M41, M42, M43, M44;

        public static readonly MatrixD Identity = new MatrixD(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

        public MatrixD(
            double m11, double m12, double m13, double m14,
            double m21, double m22, double m23, double m24,
            double m31, double m32, double m33, double m34,
            double m41, double m42, double m43, double m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public Vector3D Translation
        {
            get { return new Vector3D(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }

        public Vector3D Right
        {
            get { return new Vector3D(M11, M12, M13); }
        }

        /// <summary>
        /// Left and Forward negate rows 1 and 3, so Forward of Identity is (0, 0, -1).
        /// </summary>
        public Vector3D Left
        {
            get { return new Vector3D(-M11, -M12, -M13); }
        }

        public Vector3D Up
        {
            get { return new Vector3D(M21, M22, M23); }
        }

        public Vector3D Backward
        {
            get { return new Vector3D(M31, M32, M33); }
        }

        public Vector3D Forward
        {
            get { return new Vector3D(-M31, -M32, -M33); }
        }

        public Matrix ToMatrix()
        {
            ToMatrix(out Matrix result);
            return result;
        }

        public void ToMatrix(out Matrix result)
        {
            // Each element is cast to float, which keeps about seven significant digits. At
            // 6,400,000, neighbouring floats are 0.5 apart, so finer detail of large translations
            // is lost.
            result = new Matrix(
                (float)M11, (float)M12, (float)M13, (float)M14,
                (float)M21, (float)M22, (float)M23, (float)M24,
                (float)M31, (float)M32, (float)M33, (float)M34,
                (float)M41, (float)M42, (float)M43, (float)M44);
        }

        public static MatrixD CreateTranslation(Vector3D position)
        {
            return CreateTranslation(position.X, position.Y, position.Z);
        }

        public static MatrixD CreateTranslation(double x, double y, double z)
        {
            CreateTranslation(x, y, z, out MatrixD result);
            return result;
        }

        public static void CreateTranslation(double x, double y, double z, out MatrixD result)
        {
            // Starts from Identity so only row 4 differs. A point (1, 2, 3) transformed by a
            // translation of (10, 0, 0) becomes (11, 2, 3).
            result = Identity;
            result.M41 = x;
            result.M42 = y;
            result.M43 = z;
        }

        public static MatrixD CreateScale(double x, double y, double z)
        {
            CreateScale(x, y, z, out MatrixD result);
            return result;
        }

        public static void CreateScale(double x, double y, double z, out MatrixD result)
        {
            // Scale sits only on the diagonal, so (1, 1, 1) becomes (x, y, z) and nothing is
            // translated.
            result = Identity;
            result.M11 = x;
            result.M22 = y;
            result.M33 = z;
        }

        public static MatrixD CreateRotationX(double radians)
        {
            double c = Math.Cos(radians), s = Math.Sin(radians);
            var result = Identity;
            // At 90 degrees, c is 0 and s is 1, so (0, 1, 0) times this matrix gives (0, 0, 1): +Y
            // turns toward +Z.
            result.M22 = c; result.M23 = s;
            result.M32 = -s; result.M33 = c;
            return result;
        }

        public static MatrixD CreateRotationY(double radians)
        {
            double c = Math.Cos(radians), s = Math.Sin(radians);
            var result = Identity;
            // The sine signs sit opposite to the X and Z rotations, so that at 90 degrees (0, 0,
            // 1) maps to (1, 0, 0), turning +Z toward +X in the same right-handed sense.
            result.M11 = c; result.M13 = -s;
            result.M31 = s; result.M33 = c;
            return result;
        }

        public static MatrixD CreateRotationZ(double radians)
        {
            CreateRotationZ(radians, out MatrixD result);
            return result;
        }

        public static void CreateRotationZ(double radians, out MatrixD result)
        {
            double c = Math.Cos(radians), s = Math.Sin(radians);
            result = Identity;
            // At 90 degrees, (1, 0, 0) maps to (0, 1, 0): +X turns toward +Y.
            result.M11 = c; result.M12 = s;
            result.M21 = -s; result.M22 = c;
        }

        /// <summary>
        /// Axis must be unit length; positive angles turn counter-clockwise looking down the axis.
        /// </summary>
        public static MatrixD CreateFromAxisAngle(Vector3D axis, double angle)
        {
            double x = axis.X, y = axis.Y, z = axis.Z;
            double s = Math.Sin(angle), c = Math.Cos(angle);
            double xx = x * x, yy = y * y, zz = z * z, xy = x * y, xz = x * z, yz = y * z;
            var result = Identity;
            // This is the axis-angle (Rodrigues) rotation laid out for row vectors. Each diagonal
            // entry is a² + c(1 − a²), and each off-diagonal pair differs only in the sign of its
            // s term. With axis (0, 0, 1) it reduces exactly to CreateRotationZ.
            result.M11 = xx + c * (1.0 - xx);
            result.M12 = xy - c * xy + s * z;
            result.M13 = xz - c * xz - s * y;
            result.M21 = xy - c * xy - s * z;
            result.M22 = yy + c * (1.0 - yy);
            result.M23 = yz - c * yz + s * x;
            result.M31 = xz - c * xz + s * y;
            result.M32 = yz - c * yz - s * x;
            result.M33 = zz + c * (1.0 - zz);
            return result;
        }

        public static MatrixD CreateFromYawPitchRoll(double yaw, double pitch, double roll)
        {
            CreateFromYawPitchRoll(yaw, pitch, roll, out MatrixD result);
            return result;
        }

        /// <summary>
        /// Roll about Z first, then pitch about X, then yaw about Y.
        /// </summary>
        public static void CreateFromYawPitchRoll(double yaw, double pitch, double roll, out MatrixD result)
        {
            // A row vector meets the leftmost factor first, which is why roll is written first.
            // Reordering the factors generally changes the result.
            result = CreateRotationZ(roll) * CreateRotationX(pitch) * CreateRotationY(yaw);
        }

        public static void CreatePerspectiveFieldOfView(double fieldOfView, double aspectRatio, double nearPlaneDistance, double farPlaneDistance, out MatrixD result)
        {
            // yScale is the cotangent of half the vertical field of view, so 90 degrees gives 1.
            // The horizontal scale divides it by the aspect ratio.
            double yScale = 1.0 / Math.Tan(fieldOfView * 0.5);
            // depth is negative when near < far. Because M34 is -1, clip w equals -z, so view z =
            // -near maps to depth 0 and z = -far maps to depth 1. Equal distances make depth zero
            // and the entries infinite or NaN.
            double depth = nearPlaneDistance - farPlaneDistance;
            result = new MatrixD(
                yScale / aspectRatio, 0, 0, 0,
                0, yScale, 0, 0,
                0, 0, farPlaneDistance / depth, -1,
                0, 0, nearPlaneDistance * farPlaneDistance / depth, 0);
        }

        public static void Multiply(ref MatrixD a, ref MatrixD b, out MatrixD result)
        {
            // Each entry is row i of a dotted with column j of b, so transforming by a * b applies
            // a first, then b. All sixteen sums are evaluated before result is written, so the
            // same variable may be passed as an input and as result.
            result = new MatrixD(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
                a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
                a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
                a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
                a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
                a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
                a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
                a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
                a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
        }

        public static MatrixD Invert(MatrixD matrix)
        {
            Invert(ref matrix, out MatrixD result);
            return result;
        }

        /// <summary>
        /// Adjugate over determinant, built from the 2x2 minors of the top and bottom row pairs.
        /// A singular matrix gives infinities or NaN.
        /// </summary>
        public static void Invert(ref MatrixD m, out MatrixD result)
        {
            // s0..s5 are the 2x2 minors of rows 1 and 2, and c0..c5 are those of rows 3 and 4.
            // Pairing complementary minors gives the determinant by Laplace expansion, and the
            // same twelve minors are reused in every cofactor below.
            double s0 = m.M11 * m.M22 - m.M21 * m.M12;
            double s1 = m.M11 * m.M23 - m.M21 * m.M13;
            double s2 = m.M11 * m.M24 - m.M21 * m.M14;
            double s3 = m.M12 * m.M23 - m.M22 * m.M13;
            double s4 = m.M12 * m.M24 - m.M22 * m.M14;
            double s5 = m.M13 * m.M24 - m.M23 * m.M14;
            double c5 = m.M33 * m.M44 - m.M43 * m.M34;
            double c4 = m.M32 * m.M44 - m.M42 * m.M34;
            double c3 = m.M32 * m.M43 - m.M42 * m.M33;
            double c2 = m.M31 * m.M44 - m.M41 * m.M34;
            double c1 = m.M31 * m.M43 - m.M41 * m.M33;
            double c0 = m.M31 * m.M42 - m.M41 * m.M32;
            // For a translation of (10, 0, 0) the determinant is 1, and the inverse is a
            // translation of (-10, 0, 0).
            double inv = 1.0 / (s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0);
            result = new MatrixD(
                (m.M22 * c5 - m.M23 * c4 + m.M24 * c3) * inv,
                (-m.M12 * c5 + m.M13 * c4 - m.M14 * c3) * inv,
                (m.M42 * s5 - m.M43 * s4 + m.M44 * s3) * inv,
                (-m.M32 * s5 + m.M33 * s4 - m.M34 * s3) * inv,
                (-m.M21 * c5 + m.M23 * c2 - m.M24 * c1) * inv,
                (m.M11 * c5 - m.M13 * c2 + m.M14 * c1) * inv,
                (-m.M41 * s5 + m.M43 * s2 - m.M44 * s1) * inv,
                (m.M31 * s5 - m.M33 * s2 + m.M34 * s1) * inv,
                (m.M21 * c4 - m.M22 * c2 + m.M24 * c0) * inv,
                (-m.M11 * c4 + m.M12 * c2 - m.M14 * c0) * inv,
                (m.M41 * s4 - m.M42 * s2 + m.M44 * s0) * inv,
                (-m.M31 * s4 + m.M32 * s2 - m.M34 * s0) * inv,
                (-m.M21 * c3 + m.M22 * c1 - m.M23 * c0) * inv,
                (m.M11 * c3 - m.M12 * c1 + m.M13 * c0) * inv,
                (-m.M41 * s3 + m.M42 * s1 - m.M43 * s0) * inv,
                (m.M31 * s3 - m.M32 * s1 + m.M33 * s0) * inv);
        }

        public static MatrixD operator *(MatrixD matrix1, MatrixD matrix2)
        {
            // Order matters: translation * rotation moves a point and then turns it about the
            // origin, while rotation * translation turns it in place and then moves it.
            Multiply(ref matrix1, ref matrix2, out MatrixD result);
            return result;
        }

        public static bool operator ==(MatrixD matrix1, MatrixD matrix2)
        {
            return matrix1.Equals(matrix2);
        }

        public static bool operator !=(MatrixD matrix1, MatrixD matrix2)
        {
            return !matrix1.Equals(matrix2);
        }

        public bool Equals(MatrixD other)
        {
            // Compares all sixteen doubles exactly with no tolerance. A matrix holding NaN is
            // unequal to itself, and 0.0 equals -0.0.
            return M11 == other.M11 && M12 == other.M12 && M13 == other.M13 && M14 == other.M14 &&
                M21 == other.M21 && M22 == other.M22 && M23 == other.M23 && M24 == other.M24 &&
                M31 == other.M31 && M32 == other.M32 && M33 == other.M33 && M34 == other.M34 &&
                M41 == other.M41 && M42 == other.M42 && M43 == other.M43 && M44 == other.M44;
        }

        public override bool Equals(object obj)
        {
            return obj is MatrixD && Equals((MatrixD)obj);
        }

        public override int GetHashCode()
        {
            // HashCode.Combine takes at most eight values, so two groups of eight are hashed and
            // their hashes combined.
            return HashCode.Combine(HashCode.Combine(M11, M12, M13, M14, M21, M22, M23, M24), HashCode.Combine(M31, M32, M33, M34, M41, M42, M43, M44));
        }
    }
}
