using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// Double-precision counterpart of XNA's BoundingBox (axis aligned, Min and Max corners).
    /// </summary>
    public struct BoundingBoxD
    {
        public Vector3D Min;
        public Vector3D Max;

        public BoundingBoxD(Vector3D min, Vector3D max)
        {
            Min = min;
            Max = max;
        }

        public PlaneIntersectionType Intersects(PlaneD plane)
        {
            Intersects(ref plane, out PlaneIntersectionType result);
            return result;
        }

        /// <summary>
        /// Tests the two corners nearest and farthest along the plane normal: Front when even the
        /// nearest one is in front, Back when even the farthest one is behind.
        /// </summary>
        public void Intersects(ref PlaneD plane, out PlaneIntersectionType result)
        {
            var n = plane.Normal;
            var far = new Vector3D(n.X >= 0 ? Max.X : Min.X, n.Y >= 0 ? Max.Y : Min.Y, n.Z >= 0 ? Max.Z : Min.Z);
            var near = new Vector3D(n.X >= 0 ? Min.X : Max.X, n.Y >= 0 ? Min.Y : Max.Y, n.Z >= 0 ? Min.Z : Max.Z);
            if (Vector3D.Dot(n, near) + plane.D > 0)
                result = PlaneIntersectionType.Front;
            else if (Vector3D.Dot(n, far) + plane.D < 0)
                result = PlaneIntersectionType.Back;
            else
                result = PlaneIntersectionType.Intersecting;
        }
    }
}
