// Stands in for GeoJSON.Net's IPosition and Position: degrees, latitude first (written [longitude, latitude, altitude]).
namespace GeoJSON.Net.Geometry
{
    public interface IPosition
    {
        double Latitude { get; }
        double Longitude { get; }
        double? Altitude { get; }
    }

    public class Position : IPosition
    {
        public Position(double latitude, double longitude, double? altitude = null)
        {
            Latitude = latitude;
            Longitude = longitude;
            Altitude = altitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public double? Altitude { get; }
    }
}
