/*
 * Settings for one runway in the ATIS: a name, an airport, and flags named ILS, GPS, Visual,
 * HasILS, Departure and Landing. Each write-only property has a private field of its own, and
 * Departure's field is named departing.
 */
namespace Alvatec.InfiniteRunway
{
    using Alvatec.InfiniteRunway.ATC;

    class RunwayATISSelection
    {
        private string name;
        private bool ils;
        private bool gps;
        private bool visual;
        private bool hasILS;
        private bool departing;
        private bool landing;
        private ATCAirportDefinition airport;
        public string Name
        {
            set
            {
            }
        }
        public bool ILS
        {
            set
            {
            }
        }
        public bool GPS
        {
            set
            {
            }
        }
        public bool Visual
        {
            set
            {
            }
        }
        public bool HasILS
        {
            set
            {
            }
        }
        public bool Departure
        {
            set
            {
            }
        }
        public bool Landing
        {
            set
            {
            }
        }
        public ATCAirportDefinition Airport
        {
            set
            {
            }
        }
    }
}
