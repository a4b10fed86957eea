/*
 * Holds four double components as public mutable fields, with a constructor that sets all four.
 */
namespace Alvatec.Framework
{
    public struct Point4D
    {
        public double x;
        public double y;
        public double z;
        public double w;

        public Point4D(double x, double y, double z, double w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
