/*
 * Holds one airport's static data: identity, location, elevation in feet, and its runway and
 * procedure lists, filled in by whichever code builds the definition.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    public class ATCAirportDefinition
    {
        public ATCAirportDefinition()
        {
            // Only Runways starts as an empty list; Procedures stays null until assigned.
            Runways = new List<ATCRunway>();
        }

        public Coordinate Location { get; set; }

        public string ICAO { get; set; }
        
        public uint Id { get; set; }
        public string CapitalizedName { get; set; }
        public string SynthesizedName { get; set; }

        public double ElevationInFeet { get; set; }
        public List<ATCRunway> Runways { get; set; }
        public List<ATCProcedureDefinition> Procedures { get; set; }
    }
}
