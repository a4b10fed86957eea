using System;
using Alvatec.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class GeodesyTests
    {
        // WGS84: a = 6378137, b = 6356752.314245; mean radius (2a + b) / 3 = 6371008.771415 m.
        const double MeanRadius = 6371008.771415;

        static double Rad(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        [Theory]
        // Equator 0E to 45N 90E: normals (1,0,0) and (0,0.707,0.707) are 90 deg apart;
        // bearing atan2(sin90 cos45, cos0 sin45) = 45 deg.
        [InlineData(0.0, 0.0, 45.0, 90.0, Math.PI / 2, 45.0)]
        // 0,0 to 60N 0E: 60 deg of arc due north.
        [InlineData(0.0, 0.0, 60.0, 0.0, Math.PI / 3, 0.0)]
        // Along the equator westward by 90 deg: bearing -90 (range is -180..180).
        [InlineData(0.0, 0.0, 0.0, -90.0, Math.PI / 2, -90.0)]
        public void GreatCircleDistanceAndBearing(double lat1, double lon1, double lat2, double lon2, double arc, double bearing)
        {
            double distance = Geodesy.Distance(Ellipsoid.Default, Rad(lat1), Rad(lon1), Rad(lat2), Rad(lon2));
            Assert.Equal(arc * MeanRadius, distance, 3);
            Assert.Equal(bearing, Geodesy.Bearing(Rad(lat1), Rad(lon1), Rad(lat2), Rad(lon2)), 9);
        }

        [Theory]
        [InlineData(0.0, 0.0, 0.0)]
        [InlineData(47.4647, 8.5492, 432.0)]
        [InlineData(-33.9461, 151.1772, 6.0)]
        [InlineData(89.0, -120.0, 11000.0)]
        public void GeodeticToCartesianAndBack(double latDeg, double lonDeg, double altitude)
        {
            double lat = Rad(latDeg), lon = Rad(lonDeg);
            Geodesy.LatLonToWorld(Ellipsoid.Default, lat, lon, altitude, out Vector3D world, out Vector3D normal);

            // Textbook geodetic to ECEF: N = a / sqrt(1 - e^2 sin^2 lat), e^2 = (a^2 - b^2) / a^2.
            double a = 6378137.0, b = 6356752.314245;
            double e2 = (a * a - b * b) / (a * a);
            double n = a / Math.Sqrt(1 - e2 * Math.Sin(lat) * Math.Sin(lat));
            Assert.Equal((n + altitude) * Math.Cos(lat) * Math.Cos(lon), world.X, 5);
            Assert.Equal((n + altitude) * Math.Cos(lat) * Math.Sin(lon), world.Y, 5);
            Assert.Equal((n * (1 - e2) + altitude) * Math.Sin(lat), world.Z, 5);

            Geodesy.WorldToLatLon(Ellipsoid.Default, ref world, out double lat2, out double lon2, out double alt2);
            Assert.Equal(lat, lat2, 10);
            Assert.Equal(lon, lon2, 10);
            Assert.Equal(altitude, alt2, 4);
        }
    }
}
