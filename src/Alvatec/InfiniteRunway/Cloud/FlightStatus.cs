/*
 * Carries the live world flight snapshot. Flights is filled from the "flights" key by data
 * contract or Json.NET deserialization, and Process must run afterwards to turn each flight's
 * longitude and latitude into map coordinates through the map control. Positions and LastUpdated
 * are outside the contract, so they are only ever set in code.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class FlightEntryLight
    {
        [DataMember(Name = "heading")]
        public float Heading { get; set; }

        [DataMember(Name = "longitude")]
        public float Longitude { get; set; }

        [DataMember(Name = "latitude")]
        public float Latitude { get; set; }

        [DataMember(Name = "aircraftId")]
        public Guid AircraftId { get; set; }
    }

    [DataContract]
    public partial class WorldFlightStatus
    {
        private FlightEntryLight[] flightStateFlights;

        /// <summary>
        /// Stays null until Process runs on a non-empty Flights, and is never serialized.
        /// </summary>
        [IgnoreDataMember]
        public float[] Positions;
        [DataMember(Name = "flights")]
        public FlightEntryLight[] Flights
        {
            get { return flightStateFlights; }
            set { flightStateFlights = value; }
        }

        [IgnoreDataMember]
        public DateTime LastUpdated { get; set; }

        /// <summary>
        /// Converts the flights' coordinates into map coordinates through the map control and
        /// stores them in Positions, x and y of flight i at 2i and 2i+1.
        /// </summary>
        internal void Process(LiveMapControl liveMapControl)
        {
            // With null or empty Flights, Positions is left untouched and keeps whatever array it
            // held before.
            if (Flights != null && Flights.Length != 0)
            {
                // For 3 flights this allocates 6 floats, and index runs 0, 2, 4 as each pair is
                // written.
                Positions = new float[Flights.Length * 2];
                int index = 0;
                foreach (var flight in Flights)
                {
                    liveMapControl.ToMapFast(flight.Longitude, flight.Latitude, out Positions[index], out Positions[index + 1]);
                    index += 2;
                }
            }
        }
    }
}
