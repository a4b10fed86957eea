/*
 * Builds Frequency entries for an ATC entity's zone and copies them from FrequencyInfo records. A
 * zoned entry's ID joins the entity's ID and the zone with a slash, so one entity yields one ID
 * per zone. ConnectToFrequency replaces the list of frequencies the entry is connected to.
 */
using Alvatec.InfiniteRunway.ATC;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// A facility's frequency in a zone of its airport, as the controller's page tunes it: its
    /// facility type, airport, place and callsign; its id is the entity's id and the zone.
    /// </summary>
    public partial class Frequency
    {
        public string ID { get; set; }
        public ATCEntityType Type { get; set; }
        public AtcZone Zone { get; set; }
        public string AirportId { get; set; }
        public string Callsign { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public bool MadeMistakes { get; set; }

        /// <summary>
        /// Always three decimals in the current culture, so 118.6 shows as 118.600.
        /// </summary>
        public string FrequencyFormatted => FrequencyValue.ToString("0.000");

        public Frequency(string name)
        {
            Name = name;
        }

        public string CurrentRoute { get; set; }

        /// <summary>
        /// Starts as an empty array, not null, so it can be enumerated before any connection is
        /// made.
        /// </summary>
        public ATCFrequencyInfo[] CurrentFrequencies { get; private set; } = new ATCFrequencyInfo[0];

        public void ConnectToFrequency(ATCFrequencyInfo[] frequencies)
        {
            CurrentFrequencies = frequencies;
        }

        public static string IDFromEntityZone(WorldEntity entity, AtcZone zone)
        {
            // The zone is formatted with its ToString, so an enum zone contributes its member
            // name.
            return entity.ID + "/" + zone;
        }

        public static Frequency GetZonedFrequency(WorldEntity entity, AtcZone zone)
        {
            // Name and Callsign both take the entity's name. AirportId is null unless the entity
            // is an ATCEntity with an airport definition, and Altitude keeps its default.
            return new Frequency { ID = IDFromEntityZone(entity, zone), Name = entity.Name, Callsign = entity.Name, Zone = zone, Type = entity.Type, AirportId = (entity as ATCEntity)?.AirportDefinition?.ICAO, Latitude = entity.Location.Latitude, Longitude = entity.Location.Longitude };
        }

        public static Frequency FromZonedFrequency(FrequencyInfo info)
        {
            // Only the ID, the names, the frequency and the type are copied; zone, location and
            // airport keep their defaults.
            return new Frequency { ID = info.ID, Name = info.Name, Callsign = info.Callsign, IntegerFrequency = info.IntegerFrequency, Type = info.Type };
        }
    }
}
