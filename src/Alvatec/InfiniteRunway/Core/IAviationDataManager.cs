/*
 * Looks up airports, frequencies and airspaces, either by ICAO code or by coordinate and range.
 */
using System;
using System.Collections.Generic;
using Alvatec.InfiniteRunway.ATC;
using RenleLix.Cloud.Multiplayer.Shared;

namespace Alvatec.InfiniteRunway.Core
{
    public interface IAviationDataManager
    {
        AirportDefinition GetAirportDefinition(string ICAOCode);
        IList<AirportDefinition> GetAirportsInRange(Coordinate coord, float range);
        AirportDefinition GetNearestAirport(Coordinate coordinate);

        /// <summary>
        /// Range is an int here and for airspaces, but a float in GetAirportsInRange. Frequencies
        /// are returned keyed by Guid.
        /// </summary>
        Dictionary<Guid, Frequency> GetFrequenciesInRange(Coordinate coordinate, int range);
        Airspace[] GetAirspacesInRange(Coordinate coord, int range);
        double GetMaxRange(ATCEntityType type);
    }
}
