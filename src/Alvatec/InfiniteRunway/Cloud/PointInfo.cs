/*
 * Holds one geographic point as a pair of double-precision latitude and longitude values.
 */
namespace Alvatec.InfiniteRunway.Cloud
{
    public class PointInfo
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
