/*
 * Abstract base for airport, frequency and magnetic-variation lookups; each virtual query returns
 * null, or 0 and false, until a subclass overrides it, while every subclass must supply the two
 * ghost capability flags.
 */
using System;

namespace Alvatec.InfiniteRunway.ATC
{
    public abstract class ATCAviationDataManager
    {
        /// <summary>
        /// Shared instance reachable from anywhere; nothing in this class assigns it, so it stays
        /// null until other code sets it.
        /// </summary>
        public static ATCAviationDataManager AviationDataManger;
        public virtual ATCAirportDefinition[] GetAirportsInRange(Coordinate coordinate)
        {
            return null;
        }

        public virtual ATCAirportDefinition GetNearestAirport(Coordinate location)
        {
            return null;
        }

        public virtual ATCAirportDefinition GetAirport(string airportICAO)
        {
            return null;
        }

        public virtual ATCFrequencyDefinition[] GetActiveFrequencies(Coordinate coordinate)
        {
             return null;       
        }


        public virtual float GetMagneticVariation(Coordinate coordinate)
        {
            return 0;
        }

        public virtual ATCFrequencyDefinition GetFrequencyDefinition(Guid frequencyID)
        {
            return null;
        }

        public abstract bool CanSoftGhost { get; }
        public abstract bool CanHardGhost { get; }

        public virtual bool IsAdmin()
        {
            return false;
        }
    }
}
