/*
 * Double-precision plane satisfying Normal·p + D = 0, serializable by data contract. Methods
 * evaluate the plane against points, directions and homogeneous vectors, transform it by a matrix
 * or quaternion, normalize it and compare planes exactly. Box and sphere intersection tests are
 * delegated to BoundingBoxD and BoundingSphereD.
 */
using System;
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Diagnostics;

namespace Alvatec.Framework
{
    [DataContract]
    [DebuggerDisplay("{DebugDisplayString,nq}")]
    public struct PlaneD : IEquatable<PlaneD>
    {
        [DataMember]
        public double D;
        [DataMember]
        public Vector3D Normal;

        public PlaneD(Vector4D value) : this(new Vector3D(value.X, value.Y, value.Z), value.W)
        {
        }

        public PlaneD(Vector3D normal, double d)
        {
            Normal = normal;
            D = d;
        }

        /// <summary>
        /// The normal is (b−a)×(c−a), so a, b, c run counter-clockwise seen from the side it points
        /// to. D makes a lie on the plane. Example: a=(0,0,0), b=(1,0,0), c=(0,1,0) gives Normal
        /// (0,0,1), D 0.
        /// </summary>
        public PlaneD(Vector3D a, Vector3D b, Vector3D c)
        {
            Vector3D ab = b - a;
            Vector3D ac = c - a;

            Vector3D cross = Vector3D.Cross(ab, ac);
            Normal = Vector3D.Normalize(cross);
            D = -Vector3D.Dot(Normal, a);
        }

        public PlaneD(double a, double b, double c, double d) : this(new Vector3D(a, b, c), d)
        {
        }

        /// <summary>
        /// Treats the plane as the 4-vector (Normal, D). With W=1 this matches DotCoordinate; with
        /// W=0 it ignores D like DotNormal.
        /// </summary>
        public double Dot(Vector4D value)
        {
            return (Normal.X * value.X + Normal.Y * value.Y + Normal.Z * value.Z + D * value.W);
        }

        public void Dot(ref Vector4D value, out double result)
        {
            result = (Normal.X*value.X + Normal.Y*value.Y + Normal.Z*value.Z + D*value.W);
        }


        /// <summary>
        /// Signed value of the plane equation at a point: positive on the normal's side, zero on
        /// the plane. It equals the distance only for a unit normal. Example: Normal (0,0,2), D −2,
        /// point (0,0,3) gives 4, while the distance is 2.
        /// </summary>
        public double DotCoordinate(Vector3D value)
        {
            return (Normal.X * value.X + Normal.Y * value.Y + Normal.Z * value.Z + D);

        }

        public void DotCoordinate(ref Vector3D value, out double result)
        {
            result = (Normal.X*value.X + Normal.Y*value.Y + Normal.Z*value.Z + D);
        }

        /// <summary>
        /// Ignores D, so it measures a direction rather than a position against the normal.
        /// </summary>
        public double DotNormal(Vector3D value)
        {
            return (Normal.X * value.X + Normal.Y * value.Y + Normal.Z * value.Z);
        }

        public void DotNormal(ref Vector3D value, out double result)
        {
            result = (Normal.X*value.X + Normal.Y*value.Y + Normal.Z*value.Z);
        }


        /// <summary>
        /// For row-vector points p' = p·M, multiplying (Normal, D) by the rows of M⁻¹ keeps every
        /// transformed point on the transformed plane. The result is not renormalized, so a scaling
        /// matrix changes the normal's length.
        /// </summary>
        public static PlaneD Transform(PlaneD plane, MatrixD matrix)
        {
            MatrixD matrixD;
            MatrixD.Invert(ref matrix, out matrixD);
            double x = plane.Normal.X;
            double y = plane.Normal.Y;
            double z = plane.Normal.Z;
            double d = plane.D;
            PlaneD result;
            result.Normal.X = x * matrixD.M11 + y * matrixD.M12 + z * matrixD.M13 + d * matrixD.M14;
            result.Normal.Y = x * matrixD.M21 + y * matrixD.M22 + z * matrixD.M23 + d * matrixD.M24;
            result.Normal.Z = x * matrixD.M31 + y * matrixD.M32 + z * matrixD.M33 + d * matrixD.M34;
            result.D = x * matrixD.M41 + y * matrixD.M42 + z * matrixD.M43 + d * matrixD.M44;
            return result;
        }

        /// <summary>
        /// Same computation as the by-value overload. The matrix is inverted on every call, so each
        /// plane transformed costs one inversion.
        /// </summary>
        public static void Transform(ref PlaneD plane, ref MatrixD matrix, out PlaneD result)
        {
            MatrixD matrixD;
            MatrixD.Invert(ref matrix, out matrixD);
            double x = plane.Normal.X;
            double y = plane.Normal.Y;
            double z = plane.Normal.Z;
            double d = plane.D;
            result.Normal.X = x * matrixD.M11 + y * matrixD.M12 + z * matrixD.M13 + d * matrixD.M14;
            result.Normal.Y = x * matrixD.M21 + y * matrixD.M22 + z * matrixD.M23 + d * matrixD.M24;
            result.Normal.Z = x * matrixD.M31 + y * matrixD.M32 + z * matrixD.M33 + d * matrixD.M34;
            result.D = x * matrixD.M41 + y * matrixD.M42 + z * matrixD.M43 + d * matrixD.M44;
        }

        public static PlaneD Transform(PlaneD PlaneD, QuaternionD rotation)
        {
            PlaneD result;
            PlaneD.Transform(ref PlaneD, ref rotation, out result);
            return result;
        }

        /// <summary>
        /// Only the normal is rotated. D is kept because a rotation about the origin leaves the
        /// plane's offset from the origin unchanged.
        /// </summary>
        public static void Transform(ref PlaneD PlaneD, ref QuaternionD rotation, out PlaneD result)
        {
            Vector3D.Transform(ref PlaneD.Normal, ref rotation, out result.Normal);
            result.D = PlaneD.D;
        }

        /// <summary>
        /// Scales Normal to unit length and D by the same factor, 1/|old normal|, so the plane
        /// keeps the same points. Example: Normal (0,0,2), D −2 becomes (0,0,1), D −1.
        /// </summary>
        public void Normalize()
        {
            Vector3D oldN = Normal;
            Normal = Vector3D.Normalize(Normal);

            double len = (Math.Sqrt(Normal.X * Normal.X + Normal.Y * Normal.Y + Normal.Z * Normal.Z) /
                               Math.Sqrt(oldN.X * oldN.X + oldN.Y * oldN.Y + oldN.Z * oldN.Z));
            D *= len;
        }

        public static PlaneD Normalize(PlaneD value)
        {
            PlaneD result;
            PlaneD.Normalize(ref value, out result);
            return result;
        }

        /// <summary>
        /// Static form of Normalize: value is left as is and the scaled copy is written to result.
        /// </summary>
        public static void Normalize(ref PlaneD value, out PlaneD result)
        {
            result.Normal = Vector3D.Normalize(value.Normal);
            double len = (Math.Sqrt(result.Normal.X * result.Normal.X + result.Normal.Y * result.Normal.Y + result.Normal.Z * result.Normal.Z) /
                          Math.Sqrt(value.Normal.X * value.Normal.X + value.Normal.Y * value.Normal.Y + value.Normal.Z * value.Normal.Z));
            result.D = value.D * len;
        }

     
        public static bool operator !=(PlaneD PlaneD1, PlaneD PlaneD2)
        {
            return !PlaneD1.Equals(PlaneD2);
        }

        public static bool operator ==(PlaneD PlaneD1, PlaneD PlaneD2)
        {
            return PlaneD1.Equals(PlaneD2);
        }

        public override bool Equals(object other)
        {
            return other is PlaneD && Equals((PlaneD)other);
        }

        /// <summary>
        /// Exact double comparison, so planes that differ only by scale or rounding count as
        /// unequal.
        /// </summary>
        public bool Equals(PlaneD other)
        {
            return (Normal == other.Normal && D == other.D);
        }

        public override int GetHashCode()
        {
            // Combines the normal's and the offset's hashes by XOR.
            return Normal.GetHashCode() ^ D.GetHashCode();
        }

        /// <summary>
        /// Both Intersects overloads only swap roles and let the box or sphere do the test.
        /// </summary>
        public PlaneIntersectionType Intersects(BoundingBoxD box)
        {
            return box.Intersects(this);
        }

        public void Intersects(ref BoundingBoxD box, out PlaneIntersectionType result)
        {
            box.Intersects(ref this, out result);
        }

        public PlaneIntersectionType Intersects(BoundingSphereD sphere)
        {
            return sphere.Intersects(this);
        }

        public void Intersects(ref BoundingSphereD sphere, out PlaneIntersectionType result)
        {
            sphere.Intersects(ref this, out result);
        }


        /// <summary>
        /// Read by the DebuggerDisplay attribute to show normal and offset in the debugger.
        /// </summary>
        internal string DebugDisplayString
        {
            get
            {
                return (Normal + "  " + D.ToString());
            }
        }

        public override string ToString()
        {
            return "{Normal:" + Normal + " D:" + D + "}";
        }


    }
}
