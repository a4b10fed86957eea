using System;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's BoundingSphere.
    /// </summary>
    public struct BoundingSphereD
    {
        public Vector3D Center;
        public double Radius;

        public BoundingSphereD(Vector3D center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        public PlaneIntersectionType Intersects(PlaneD plane)
        {
            Intersects(ref plane, out PlaneIntersectionType result);
            return result;
        }

        public void Intersects(ref PlaneD plane, out PlaneIntersectionType result)
        {
            double distance = Vector3D.Dot(plane.Normal, Center) + plane.D;
            if (distance > Radius)
                result = PlaneIntersectionType.Front;
            else if (distance < -Radius)
                result = PlaneIntersectionType.Back;
            else
                result = PlaneIntersectionType.Intersecting;
        }

        /// <summary>
        /// Distance along the ray (in units of its direction's length, which should be 1) to the
        /// first hit; 0 when the ray starts inside, null when it misses or points away.
        /// </summary>
        public double? Intersects(RayD ray)
        {
            var diff = Center - ray.Position;
            double distanceSquared = diff.LengthSquared();
            double radiusSquared = Radius * Radius;
            if (distanceSquared < radiusSquared)
                return 0.0;
            double along = Vector3D.Dot(ray.Direction, diff);
            if (along < 0)
                return null;
            double d = radiusSquared + along * along - distanceSquared;
            return d < 0 ? null : along - Math.Sqrt(d);
        }
    }
}
