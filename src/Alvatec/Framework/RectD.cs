using System;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// A rectangle by its edges in double precision.
    /// </summary>
    public struct RectD
    {
        public double left;
        public double top;
        public double right;
        public double bottom;

        public double Width => right - left;
        public double Height => Math.Abs(bottom - top);

        public static RectD FromSize(Vector2 size)
        {
            return new RectD { right = size.X, bottom = size.Y };
        }

        public static RectD operator *(RectD rect, double scale)
        {
            return new RectD { left = rect.left * scale, top = rect.top * scale, right = rect.right * scale, bottom = rect.bottom * scale };
        }

        /// <summary>
        /// Grows the rectangle by margins: x on the left, y on the top, z on the right, w at the bottom.
        /// </summary>
        public static RectD operator +(RectD rect, Point4D margins)
        {
            return new RectD { left = rect.left - margins.x, top = rect.top - margins.y, right = rect.right + margins.z, bottom = rect.bottom + margins.w };
        }
    }
}
