/*
 * Small helpers for effect parameters: exact component-wise equality for vectors and matrices, and
 * packing of linear fog settings and of fog color into Vector4 values.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    public static class EffectUtils
    {
        /// <summary>
        /// Compares with ==, so there is no tolerance, and a NaN component makes the result false;
        /// the overloads below work the same way.
        /// </summary>
        public static bool Equals(ref Vector2 v0, ref Vector2 v1)
        {
            return v0.X == v1.X && v0.Y == v1.Y;
        }

        public static bool Equals(ref Vector3 v0, ref Vector3 v1)
        {
            return v0.X == v1.X && v0.Y == v1.Y && v0.Z == v1.Z;
        }

        public static bool Equals(ref Vector4 v0, ref Vector4 v1)
        {
            return v0.X == v1.X && v0.Y == v1.Y && v0.Z == v1.Z && v0.W == v1.W;
        }

        public static bool Equals(ref Matrix m0, ref Matrix m1)
        {
            return m0.M11 == m1.M11 && m0.M12 == m1.M12 && m0.M13 == m1.M13 && m0.M14 == m1.M14 &&
                    m0.M21 == m1.M21 && m0.M22 == m1.M22 && m0.M23 == m1.M23 && m0.M24 == m1.M24 &&
                    m0.M31 == m1.M31 && m0.M32 == m1.M32 && m0.M33 == m1.M33 && m0.M34 == m1.M34 &&
                    m0.M41 == m1.M41 && m0.M42 == m1.M42 && m0.M43 == m1.M43 && m0.M44 == m1.M44;
        }

        public static void ComputeFogVector(ref Matrix worldView, ref Vector2 fog, out Vector4 fogVector)
        {
            // X is read as the fog start and Y as the fog end.
            ComputeFogVector(ref worldView, fog.X, fog.Y, out fogVector);
        }

        /// <summary>
        /// Packs the fog so that a position dotted with X, Y, Z, plus W, gives (zView + fogStart) /
        /// (fogStart - fogEnd), where zView is the position's view-space z. Example: start 10 and
        /// end 110 give a scale of -0.01; zView -10 yields 0, zView -60 yields 0.5 and zView -110
        /// yields 1.
        /// </summary>
        public static void ComputeFogVector(ref Matrix worldView, float fogStart, float fogEnd, out Vector4 fogVector)
        {
            if (fogStart == fogEnd)
            {
                // Degenerate case:
                // all output factors should be 0 except output.a, which should be 1, regardless of the vertex position
                fogVector.X = 0.0f;
                fogVector.Y = 0.0f;
                fogVector.Z = 0.0f;
                fogVector.W = 1.0f;
            }
            else
            {
                float scaleFog = 1 / (fogStart - fogEnd);
                
                fogVector.X = worldView.M13 * scaleFog;
                fogVector.Y = worldView.M23 * scaleFog;
                fogVector.Z = worldView.M33 * scaleFog;
                fogVector.W = (worldView.M43 + fogStart) * scaleFog;
            }

            
        }

        /// <summary>
        /// Copies the color and sets alpha to 1.
        /// </summary>
        public static void ComputeFogColor(ref Vector3 atmosphereColor, out Vector4 fogColor)
        {
            fogColor.X = atmosphereColor.X;
            fogColor.Y = atmosphereColor.Y;
            fogColor.Z = atmosphereColor.Z;
            fogColor.W = 1.0f;
        }
    }
}
