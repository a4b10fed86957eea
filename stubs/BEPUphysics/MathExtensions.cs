// Stand-in for BEPUphysics' MathExtensions (Matrix3X3, AffineTransform), on XNA's Vector3 and Matrix.
using Microsoft.Xna.Framework;

namespace BEPUphysics.MathExtensions
{
    /// <summary>
    /// Row-major 3x3 matrix; vectors are rows, as in XNA: Transform(v, m) is v * m.
    /// </summary>
    public struct Matrix3X3
    {
        public float M11, M12, M13, M21, M22, M23, M31, M32, M33;

        public static Matrix3X3 CreateScale(float scale) => new Matrix3X3 { M11 = scale, M22 = scale, M33 = scale };

        public static Matrix3X3 CreateFromMatrix(Matrix m) => new Matrix3X3
        {
            M11 = m.M11, M12 = m.M12, M13 = m.M13,
            M21 = m.M21, M22 = m.M22, M23 = m.M23,
            M31 = m.M31, M32 = m.M32, M33 = m.M33
        };

        public static Matrix3X3 CreateFromQuaternion(Quaternion q) => CreateFromMatrix(Matrix.CreateFromQuaternion(q));

        public static void Transform(ref Vector3 v, ref Matrix3X3 m, out Vector3 result)
        {
            result = new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33);
        }

        public static void TransformTranspose(ref Vector3 v, ref Matrix3X3 m, out Vector3 result)
        {
            result = new Vector3(
                v.X * m.M11 + v.Y * m.M12 + v.Z * m.M13,
                v.X * m.M21 + v.Y * m.M22 + v.Z * m.M23,
                v.X * m.M31 + v.Y * m.M32 + v.Z * m.M33);
        }
    }

    public struct AffineTransform
    {
        public Matrix3X3 LinearTransform;
        public Vector3 Translation;

        public AffineTransform(Matrix3X3 linearTransform, Vector3 translation)
        {
            LinearTransform = linearTransform;
            Translation = translation;
        }

        public Vector3 Transform(Vector3 point)
        {
            Matrix3X3.Transform(ref point, ref LinearTransform, out Vector3 result);
            return result + Translation;
        }
    }
}
