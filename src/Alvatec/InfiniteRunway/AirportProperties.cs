/*
 * Holds descriptive data for one airport (identifiers, location, elevation, classification and
 * radio frequencies), with each property tagged by a PropertyName label.
 */
using System.Security.Cryptography;
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    public class AirportProperties
    {
        [PropertyName("ICAO")]
        public string ICAO { get; set; }

        /// <summary>
        /// The second label argument records that the value is in feet.
        /// </summary>
        [PropertyName("Elevation", "Elevation in Feet")]
        public float Elevation { get; set; }

        [PropertyName("Name")]
        public string Name { get; set; }

        [PropertyName("SpokenName")]
        public string SpokenName { get; set; }

        [PropertyName("City")]
        public string City { get; set; }

        [PropertyName("Country")]
        public string Country { get; set; }

        [PropertyName("State")]
        public string State { get; set; }

        /// <summary>
        /// IATA and FAA codes are separate strings beside ICAO; nothing here checks their format,
        /// and they stay null when not assigned.
        /// </summary>
        [PropertyName("IATACode")]
        public string IATACode { get; set; }

        [PropertyName("FAACode")]
        public string FAACode { get; set; }
        [PropertyName("AirportClass")]
        public AirportClassification AirportClass {get;set;}
        [PropertyName("Latitude")]

	    public double Latitude {get;set;}
        [PropertyName("Longitude")]

        public double Longitude {get;set;}
        /// <summary>
        /// Nothing here creates the array, so it is null until assigned.
        /// </summary>
        [PropertyName("Frequencies")]
        public Frequency[] Frequencies { get; set; }


	}
}
