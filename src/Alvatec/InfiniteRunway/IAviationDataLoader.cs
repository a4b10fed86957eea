/*
 * Declares a contract for loading airports, VORs, airways and fixes that lie within a given
 * distance of a coordinate, each returned as a list.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    public interface IAviationDataLoader
    {
        List<AirportDefinition> LoadAirportsInRange(Coordinate coordinate, float distance);
        List<VOR> LoadVORsInRange(Coordinate coordinate, float distance);
        List<Airway> LoadAirwaysInRange(Coordinate coordinate, float distance);
        List<Fix> LoadFixesInRange(Coordinate coordinate, float distance);
    }
}
