/*
 * Provides the double-precision 3D vector used with MatrixD and QuaternionD. It offers arithmetic
 * operators, dot and cross products, normalization, interpolation, transforms by matrices and
 * quaternions, and conversion down to the float Vector3. Most operations come as a value overload
 * and a ref/out overload that compute the same result, and several value overloads just call the
 * operators. Normalize changes the vector in place, while Normalized and the static Normalize
 * return copies.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's Vector3, for positions at planet scale.
    /// Matrices act on row vectors: v' = v * M, translation in M41..M43.
    /// </summary>
    public struct Vector3D : IEquatable<Vector3D>
    {
        public double X;
        public double Y;
        public double Z;

        public static readonly Vector3D Zero = new Vector3D(0.0, 0.0, 0.0);
        public static readonly Vector3D UnitX = new Vector3D(1.0, 0.0, 0.0);
        public static readonly Vector3D UnitY = new Vector3D(0.0, 1.0, 0.0);
        public static readonly Vector3D UnitZ = new Vector3D(0.0, 0.0, 1.0);
        /// <summary>
        /// Up and Right hold the same values as UnitY and UnitX.
        /// </summary>
        public static readonly Vector3D Up = new Vector3D(0.0, 1.0, 0.0);
        public static readonly Vector3D Right = new Vector3D(1.0, 0.0, 0.0);

        public Vector3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Fills all three components with one value, so new Vector3D(2) is (2, 2, 2).
        /// </summary>
        public Vector3D(double value) : this(value, value, value)
        {
        }

        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public double DotProduct(Vector3D other)
        {
            return Dot(this, other);
        }

        public Vector3D Normalized
        {
            get
            {
                // Works on a copy, so the vector the property is read from stays unchanged.
                Vector3D result = this;
                result.Normalize();
                return result;
            }
        }

        public double LengthSquared()
        {
            // Skips the square root, so it suits comparisons: (1, 2, 2) gives 9 where Length gives
            // 3.
            return X * X + Y * Y + Z * Z;
        }

        /// <summary>
        /// A zero vector becomes NaN, which callers test for.
        /// </summary>
        public void Normalize()
        {
            // Multiplies by the reciprocal instead of dividing three times. (3, 0, 4) has length
            // 5, so inv is 0.2 and the result is (0.6, 0, 0.8).
            double inv = 1.0 / Length();
            X *= inv;
            Y *= inv;
            Z *= inv;
        }

        public Vector3 ToVector3()
        {
            // Each component is cast to float, which holds 24 mantissa bits, so above 16,777,216
            // not every whole number survives the cast.
            return new Vector3((float)X, (float)Y, (float)Z);
        }

        public void ToVector3(ref Vector3 result)
        {
            result.X = (float)X;
            result.Y = (float)Y;
            result.Z = (float)Z;
        }

        public static Vector3D Add(Vector3D value1, Vector3D value2)
        {
            return value1 + value2;
        }

        public static void Add(ref Vector3D value1, ref Vector3D value2, out Vector3D result)
        {
            result = new Vector3D(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
        }

        public static void Subtract(ref Vector3D value1, ref Vector3D value2, out Vector3D result)
        {
            result = new Vector3D(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z);
        }

        public static Vector3D Multiply(Vector3D value, double scale)
        {
            return value * scale;
        }

        public static void Multiply(ref Vector3D value, double scale, out Vector3D result)
        {
            result = new Vector3D(value.X * scale, value.Y * scale, value.Z * scale);
        }

        public static void Negate(ref Vector3D value, out Vector3D result)
        {
            result = new Vector3D(-value.X, -value.Y, -value.Z);
        }

        public static double Dot(Vector3D value1, Vector3D value2)
        {
            return value1.X * value2.X + value1.Y * value2.Y + value1.Z * value2.Z;
        }

        public static void Dot(ref Vector3D value1, ref Vector3D value2, out double result)
        {
            result = value1.X * value2.X + value1.Y * value2.Y + value1.Z * value2.Z;
        }

        public static Vector3D Cross(Vector3D vector1, Vector3D vector2)
        {
            Cross(ref vector1, ref vector2, out Vector3D result);
            return result;
        }

        public static void Cross(ref Vector3D vector1, ref Vector3D vector2, out Vector3D result)
        {
            // Right-handed cross product: UnitX × UnitY gives UnitZ, and swapping the arguments
            // negates the result.
            result = new Vector3D(
                vector1.Y * vector2.Z - vector1.Z * vector2.Y,
                vector1.Z * vector2.X - vector1.X * vector2.Z,
                vector1.X * vector2.Y - vector1.Y * vector2.X);
        }

        public static double Distance(Vector3D value1, Vector3D value2)
        {
            return (value1 - value2).Length();
        }

        public static void Distance(ref Vector3D value1, ref Vector3D value2, out double result)
        {
            result = (value1 - value2).Length();
        }

        public static Vector3D Normalize(Vector3D value)
        {
            // value is a by-value copy, so normalizing it leaves the caller's vector untouched.
            value.Normalize();
            return value;
        }

        public static void Normalize(ref Vector3D value, out Vector3D result)
        {
            result = value;
            result.Normalize();
        }

        public static Vector3D Clamp(Vector3D value1, Vector3D min, Vector3D max)
        {
            // Clamps each axis on its own against the matching components of min and max.
            return new Vector3D(
                MathHelperD.Clamp(value1.X, min.X, max.X),
                MathHelperD.Clamp(value1.Y, min.Y, max.Y),
                MathHelperD.Clamp(value1.Z, min.Z, max.Z));
        }

        public static void Min(ref Vector3D value1, ref Vector3D value2, out Vector3D result)
        {
            result = new Vector3D(Math.Min(value1.X, value2.X), Math.Min(value1.Y, value2.Y), Math.Min(value1.Z, value2.Z));
        }

        public static void Max(ref Vector3D value1, ref Vector3D value2, out Vector3D result)
        {
            result = new Vector3D(Math.Max(value1.X, value2.X), Math.Max(value1.Y, value2.Y), Math.Max(value1.Z, value2.Z));
        }

        public static Vector3D Lerp(Vector3D value1, Vector3D value2, double amount)
        {
            // amount is not clamped: 0 gives value1, 1 gives value2 and 0.5 the midpoint, while 2
            // extrapolates past value2 by the same distance again.
            return value1 + (value2 - value1) * amount;
        }

        public static Vector3D Hermite(Vector3D value1, Vector3D tangent1, Vector3D value2, Vector3D tangent2, double amount)
        {
            // Runs the scalar Hermite spline per axis, so each component follows its own curve
            // between the two values with its own tangents.
            return new Vector3D(
                MathHelperD.Hermite(value1.X, tangent1.X, value2.X, tangent2.X, amount),
                MathHelperD.Hermite(value1.Y, tangent1.Y, value2.Y, tangent2.Y, amount),
                MathHelperD.Hermite(value1.Z, tangent1.Z, value2.Z, tangent2.Z, amount));
        }

        public static bool IsNaN(Vector3D value)
        {
            // True if any single component is NaN; one is enough.
            return double.IsNaN(value.X) || double.IsNaN(value.Y) || double.IsNaN(value.Z);
        }

        public static bool IsInfinity(Vector3D value)
        {
            return double.IsInfinity(value.X) || double.IsInfinity(value.Y) || double.IsInfinity(value.Z);
        }

        public static Vector3D Transform(Vector3D position, MatrixD matrix)
        {
            Transform(ref position, ref matrix, out Vector3D result);
            return result;
        }

        public static void Transform(ref Vector3D position, ref MatrixD matrix, out Vector3D result)
        {
            // position acts as a point with w = 1, so the translation is added. The fourth column
            // is never read, so no perspective divide happens here.
            result = new Vector3D(
                position.X * matrix.M11 + position.Y * matrix.M21 + position.Z * matrix.M31 + matrix.M41,
                position.X * matrix.M12 + position.Y * matrix.M22 + position.Z * matrix.M32 + matrix.M42,
                position.X * matrix.M13 + position.Y * matrix.M23 + position.Z * matrix.M33 + matrix.M43);
        }

        /// <summary>
        /// v' = v + 2 q × (q × v + w v), with q the vector part of the rotation.
        /// </summary>
        public static void Transform(ref Vector3D value, ref QuaternionD rotation, out Vector3D result)
        {
            var q = new Vector3D(rotation.X, rotation.Y, rotation.Z);
            // t is q × v + w v, and the second cross product times 2 completes the rotation, which
            // holds for a unit quaternion. Example: for 90 degrees about Z, q is (0, 0, s) and w
            // is s, with s = √2/2. (1, 0, 0) gives t = (s, s, 0), and q × t = (-0.5, 0.5, 0), so
            // the result is (0, 1, 0).
            var t = Cross(q, value) + value * rotation.W;
            result = value + Cross(q, t) * 2.0;
        }

        public static Vector3D TransformNormal(Vector3D normal, MatrixD matrix)
        {
            TransformNormal(ref normal, ref matrix, out Vector3D result);
            return result;
        }

        public static void TransformNormal(ref Vector3D normal, ref MatrixD matrix, out Vector3D result)
        {
            // Like Transform but without row 4, so directions ignore translation. For surface
            // normals under non-uniform scale, pass the inverse transpose of the matrix.
            result = new Vector3D(
                normal.X * matrix.M11 + normal.Y * matrix.M21 + normal.Z * matrix.M31,
                normal.X * matrix.M12 + normal.Y * matrix.M22 + normal.Z * matrix.M32,
                normal.X * matrix.M13 + normal.Y * matrix.M23 + normal.Z * matrix.M33);
        }

        public static Vector3D operator +(Vector3D value1, Vector3D value2)
        {
            return new Vector3D(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
        }

        public static Vector3D operator -(Vector3D value1, Vector3D value2)
        {
            return new Vector3D(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z);
        }

        public static Vector3D operator -(Vector3D value)
        {
            return new Vector3D(-value.X, -value.Y, -value.Z);
        }

        public static Vector3D operator *(Vector3D value, double scale)
        {
            return new Vector3D(value.X * scale, value.Y * scale, value.Z * scale);
        }

        public static Vector3D operator *(double scale, Vector3D value)
        {
            return new Vector3D(value.X * scale, value.Y * scale, value.Z * scale);
        }

        public static Vector3D operator /(Vector3D value, double divider)
        {
            // Divides each component. A divider of 0 gives infinities, or NaN for components that
            // are themselves 0.
            return new Vector3D(value.X / divider, value.Y / divider, value.Z / divider);
        }

        public static bool operator ==(Vector3D value1, Vector3D value2)
        {
            // Exact comparison with no tolerance, so NaN components make a vector unequal to
            // itself.
            return value1.X == value2.X && value1.Y == value2.Y && value1.Z == value2.Z;
        }

        public static bool operator !=(Vector3D value1, Vector3D value2)
        {
            return !(value1 == value2);
        }

        public bool Equals(Vector3D other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3D && this == (Vector3D)obj;
        }

        public override int GetHashCode()
        {
            // Equal vectors hash equally, but HashCode.Combine is seeded per process, so the
            // values are not stable across runs.
            return HashCode.Combine(X, Y, Z);
        }

        public override string ToString()
        {
            // Produces text such as {X:1 Y:2 Z:3}. The concatenation formats each double with the
            // current culture.
            return "{X:" + X + " Y:" + Y + " Z:" + Z + "}";
        }
    }
}
