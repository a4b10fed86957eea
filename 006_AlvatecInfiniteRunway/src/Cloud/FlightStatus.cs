using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// Compact per-aircraft record for the live map; only members marked DataMember take part in
    /// DataContract serialization.
    /// </summary>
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
        /// Excluded from the contract; filled locally, not by the service.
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
        /// Converts this status through GetAsResponse, declared in another part of this partial
        /// class, and hands the result to the map control.
        /// </summary>
        internal void Process(LiveMapControl liveMapControl)
        {
            liveMapControl.ProcessStatus(GetAsResponse());
        }
    }
}
