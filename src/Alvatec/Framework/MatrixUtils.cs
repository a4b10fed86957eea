using System;

namespace Alvatec.Framework
{
    public static class MatrixUtils
    {
        /// <summary>
        /// A world position in the local frame of an object whose world transform is given.
        /// </summary>
        public static Vector3D TransformVectorToLocalObject(Vector3D position, MatrixD objectWorld)
        {
            return Vector3D.Transform(position, MatrixD.Invert(objectWorld));
        }

        /// <summary>
        /// Signed angle in radians from a to b, positive when turning around the axis.
        /// </summary>
        public static double AngleBetweenVectors(ref Vector3D a, ref Vector3D b, ref Vector3D axis)
        {
            var cross = Vector3D.Cross(a, b);
            return Math.Atan2(Vector3D.Dot(cross, axis), Vector3D.Dot(a, b));
        }
    }
}
