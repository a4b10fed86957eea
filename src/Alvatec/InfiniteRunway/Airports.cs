using System.Linq;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Airports of the aviation data by code or by place.
    /// </summary>
    public static class Airports
    {
        public static AirportDefinition Find(string icao)
        {
            return InfiniteRunwayCore.Instance.AviationDataManager.GetAirportDefinition(icao);
        }

        /// <summary>
        /// The nearest airport within range nautical miles of the place, or null.
        /// </summary>
        public static AirportDefinition NearestWithinRange(double latitude, double longitude, float range)
        {
            return InfiniteRunwayCore.Instance.AviationDataManager.GetAirportsInRange(new Coordinate(longitude, latitude), range * 1852f).FirstOrDefault();
        }
    }
}
