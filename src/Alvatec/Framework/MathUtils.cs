using System;

namespace Alvatec.Framework
{
    public static class MathUtils
    {
        public const double ToDeg = 180.0 / Math.PI;

        /// <summary>
        /// The value moved toward target by amount of the way (0 stays, 1 arrives).
        /// </summary>
        public static float Lerp(this float value, float target, float amount)
        {
            return LerpUtils.Lerp(value, target, amount);
        }

        /// <summary>
        /// The point of the segment from start to end nearest to point.
        /// </summary>
        public static Vector3D ClosestPointOnLine(ref Vector3D start, ref Vector3D end, ref Vector3D point)
        {
            Vector3D line = end - start;
            double lengthSquared = Vector3D.Dot(line, line);
            if (lengthSquared == 0)
                return start;
            double t = Math.Clamp(Vector3D.Dot(point - start, line) / lengthSquared, 0, 1);
            return start + line * t;
        }

        public static double DistanceFromLine(ref Vector3D start, ref Vector3D end, ref Vector3D point)
        {
            return (point - ClosestPointOnLine(ref start, ref end, ref point)).Length();
        }

        /// <summary>
        /// The angle brought into [min, max) by whole turns of max - min.
        /// </summary>
        public static float AngleMod(float angle, int min, int max)
        {
            float range = max - min;
            return angle - range * MathF.Floor((angle - min) / range);
        }
    }
}
