/*
 * Shapes the data of a live status update: flight entries with position and heading, ATC message
 * lines, and a container grouping them. Properties can be set anywhere but read only inside their
 * own class.
 */
using System.Runtime.Serialization.Json;

namespace Alvatec.InfiniteRunway
{
    public class FlightEntryLight
    {
        public string UserID { set; private get; }
        public float Heading { set; private get; }
        public string Callsign { set; private get; }
        public float Longitude { set; private get; }
        public float Latitude { set; private get; }
        public string AircraftID { set; private get; }
    }

    /// <summary>
    /// DataContract makes serialization opt-in, so only the members marked DataMember take part.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ATCMessageLogEntry
    {
        [System.Runtime.Serialization.DataMember]
        public string Message { set; private get; }
        [System.Runtime.Serialization.DataMember]
        public string UserID { set; private get; }
    }

    public class LiveStatusData
    {
        public FlightEntryLight[] Flights { private get; set; }
        /// <summary>
        /// Positions is a plain public field, so other code can read it as well as set it. Nothing
        /// ties its length to Flights.
        /// </summary>
        public float[] Positions;
        public ATCMessageLogEntry[] Messages { set; private get; }

        internal void Process()
        {
        }

        internal void Process(LiveMapControl liveMapControl)
        {
        }
    }
}
