using Microsoft.Xna.Framework;

namespace Alvatec.RenleLix.Native.Core.Geometry
{
    /// <summary>
    /// A box on the aircraft: its least and greatest corners.
    /// </summary>
    public struct Region
    {
        public Microsoft.Xna.Framework.Vector3 Min;
        public Microsoft.Xna.Framework.Vector3 Max;

        public bool IsEmpty
        {
            get { return Max.X <= Min.X || Max.Y <= Min.Y || Max.Z <= Min.Z; }
        }

        public static explicit operator Region(BoundingBox box)
        {
            return new Region { Min = box.Min, Max = box.Max };
        }
    }
}
