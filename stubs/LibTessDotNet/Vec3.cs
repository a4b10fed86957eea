// Stands in for LibTessDotNet's Vec3 (a contour vertex position).
namespace LibTessDotNet
{
    public struct Vec3
    {
        public float X, Y, Z;

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}", X, Y, Z);
        }
    }
}
