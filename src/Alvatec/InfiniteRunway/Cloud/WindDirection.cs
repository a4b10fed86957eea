using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// Great-circle course and distance between two positions given in degrees.
    /// </summary>
    public static class WindDirection
    {
        /// <summary>
        /// The initial course in degrees, clockwise from north.
        /// </summary>
        public static double UntendedHeading(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            return Geodesy.Bearing(MathHelperD.ToRadians(latitude1), MathHelperD.ToRadians(longitude1), MathHelperD.ToRadians(latitude2), MathHelperD.ToRadians(longitude2));
        }

        /// <summary>
        /// The distance in nautical miles.
        /// </summary>
        public static double LatLonDistance(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            return Geodesy.Distance(Ellipsoid.Default, MathHelperD.ToRadians(latitude1), MathHelperD.ToRadians(longitude1), MathHelperD.ToRadians(latitude2), MathHelperD.ToRadians(longitude2)) / 1852;
        }
    }
}
