/*
 * A double-precision four-component vector that can be narrowed to XNA's float Vector4 and
 * linearly interpolated, with Lerp writing its result through an out parameter.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's Vector4.
    /// </summary>
    public struct Vector4D
    {
        public double X;
        public double Y;
        public double Z;
        public double W;

        public static readonly Vector4D Zero = new Vector4D();

        public Vector4D(Vector3D value, double w)
        {
            X = value.X;
            Y = value.Y;
            Z = value.Z;
            W = w;
        }

        public void ToVector4(out Vector4 result)
        {
            // Each cast to float keeps only about seven significant digits.
            result = new Vector4((float)X, (float)Y, (float)Z, (float)W);
        }

        /// <summary>
        /// amount is not clamped: 0 gives value1, 1 gives value2, and 0.25 between X values 0 and 8
        /// gives 2, while values outside 0 to 1 extrapolate.
        /// </summary>
        public static void Lerp(ref Vector4D value1, ref Vector4D value2, double amount, out Vector4D result)
        {
            result.X = value1.X + (value2.X - value1.X) * amount;
            result.Y = value1.Y + (value2.Y - value1.Y) * amount;
            result.Z = value1.Z + (value2.Z - value1.Z) * amount;
            result.W = value1.W + (value2.W - value1.W) * amount;
        }
    }
}
