namespace Alvatec.Framework
{
    public static class RectangleUtil
    {
        /// <summary>
        /// Whether the point lies in the rectangle, its left and top edges included.
        /// </summary>
        public static bool IntersectPoint(float x, float y, float width, float height, float pointX, float pointY)
        {
            return pointX >= x && pointX < x + width && pointY >= y && pointY < y + height;
        }
    }
}
