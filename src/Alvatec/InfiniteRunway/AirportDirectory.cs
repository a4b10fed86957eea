using System.Collections.Generic;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The airports by ICAO code.
    /// </summary>
    public class AirportDirectory
    {
        public Dictionary<string, Airport> Airports { get; } = new Dictionary<string, Airport>();
    }
}
