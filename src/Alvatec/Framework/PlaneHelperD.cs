using System;
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.Framework
{
    /// <summary>
    /// Plane helpers that take both arguments by ref to avoid copying the structs.
    /// </summary>
    internal class PlaneHelperD
    {
        /// <summary>
        /// Returns a value indicating what side (positive/negative) of a plane a point is
        /// </summary>
        /// <param name="point">The point to check with</param>
        /// <returns>Greater than zero if on the positive side, less than zero if on the negative size, 0 otherwise</returns>
        public static double ClassifyPoint(ref Vector3D point, ref PlaneD PlaneD)
        {
            // Only the sign is reliable unless Normal is unit length. Example: Normal (0,0,2), D
            // -2, point (0,0,3) gives 4, while the true distance is 2.
            return point.X * PlaneD.Normal.X + point.Y * PlaneD.Normal.Y + point.Z * PlaneD.Normal.Z + PlaneD.D;
        }

        /// <summary>
        /// Returns the perpendicular distance from a point to a plane
        /// </summary>
        /// <param name="point">The point to check</param>
        /// <returns>The perpendicular distance from the point to the plane</returns>
        public static double PerpendicularDistance(ref Vector3D point, ref PlaneD PlaneD)
        {
            // dist = (ax + by + cz + d) / sqrt(a*a + b*b + c*c)
            return Math.Abs((PlaneD.Normal.X * point.X + PlaneD.Normal.Y * point.Y + PlaneD.Normal.Z * point.Z + PlaneD.D) / Math.Sqrt(PlaneD.Normal.X * PlaneD.Normal.X + PlaneD.Normal.Y * PlaneD.Normal.Y + PlaneD.Normal.Z * PlaneD.Normal.Z));
        }
    }
}
