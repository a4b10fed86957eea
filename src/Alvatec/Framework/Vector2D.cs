/*
 * Provides a double-precision 2D vector with subtraction, scaling, length, distance, dot product
 * and a 2D affine transform by a MatrixD. Equality compares components exactly, and the hash and
 * ToString work on the same X, Y pair.
 */
using System;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's Vector2.
    /// </summary>
    public struct Vector2D : IEquatable<Vector2D>
    {
        public double X;
        public double Y;

        public static readonly Vector2D Zero = new Vector2D(0.0, 0.0);

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Vector2D(Vector2 value) : this(value.X, value.Y)
        {
        }

        public double Length()
        {
            // Euclidean length: (3, 4) gives 5.
            return Math.Sqrt(X * X + Y * Y);
        }

        public static double Distance(Vector2D value1, Vector2D value2)
        {
            return (value1 - value2).Length();
        }

        public static double Dot(Vector2D value1, Vector2D value2)
        {
            return value1.X * value2.X + value1.Y * value2.Y;
        }

        public static void Subtract(ref Vector2D value1, ref Vector2D value2, out Vector2D result)
        {
            result = new Vector2D(value1.X - value2.X, value1.Y - value2.Y);
        }

        public static void Transform(ref Vector2D position, ref MatrixD matrix, out Vector2D result)
        {
            // Only M11, M12, M21, M22 and the translation M41, M42 are used, as for a point with z
            // = 0. Under a translation of (5, 7, 9), (1, 0) gives (6, 7).
            result = new Vector2D(
                position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M41,
                position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M42);
        }

        public static Vector2D operator -(Vector2D value1, Vector2D value2)
        {
            return new Vector2D(value1.X - value2.X, value1.Y - value2.Y);
        }

        public static Vector2D operator *(Vector2D value, double scale)
        {
            return new Vector2D(value.X * scale, value.Y * scale);
        }

        public static bool operator ==(Vector2D value1, Vector2D value2)
        {
            // Exact comparison, so a vector with a NaN component is unequal to itself, and Equals
            // inherits that.
            return value1.X == value2.X && value1.Y == value2.Y;
        }

        public static bool operator !=(Vector2D value1, Vector2D value2)
        {
            return !(value1 == value2);
        }

        public bool Equals(Vector2D other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2D && this == (Vector2D)obj;
        }

        public override int GetHashCode()
        {
            // HashCode.Combine is seeded per process, so hash values differ between runs.
            return HashCode.Combine(X, Y);
        }

        public override string ToString()
        {
            return "{X:" + X + " Y:" + Y + "}";
        }
    }
}
