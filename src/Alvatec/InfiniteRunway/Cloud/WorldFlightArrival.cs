/*
 * Represents one arriving flight as read from the cloud with Json.NET. Every value except
 * AircraftId is a string kept as sent, with no parsing here. Aircraft is computed on each read by
 * looking the id up through AircraftManager and is never serialized.
 */
using System;

using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    public partial class WorldFlightArrival
    {
        private string entryCallsign;
        private Guid entryAircraftId;
        private string entryETEString;
        private string entryAltitude;
        private string entrySpeed;
        private string entryDistance;

        [JsonProperty("callsign")]
        public string Callsign
        {
            get { return entryCallsign; }
            set { entryCallsign = value; }
        }

        [JsonProperty("aircraftId")]
        public Guid AircraftId
        {
            get { return entryAircraftId; }
            set { entryAircraftId = value; }
        }

        [JsonIgnore]
        public string Aircraft
        {
            get
            {
                // When the lookup returns null this yields a fixed placeholder text, so callers
                // always get a string. Otherwise it returns the model's Name, which the second
                // lookup fetches again.
                if (AircraftManager.GetAircraftDataModelByID(entryAircraftId) == null)
                    return "Unkown";
                else
                    return AircraftManager.GetAircraftDataModelByID(entryAircraftId).Name;
            }
        }

        /// <summary>
        /// Filled from the "ete" key as text, so comparing two values compares strings, not
        /// numbers.
        /// </summary>
        [JsonProperty("ete")]
        public string ETEString
        {
            get { return entryETEString; }
            set { entryETEString = value; }
        }

        [JsonProperty("altitude")]
        public string Altitude
        {
            get { return entryAltitude; }
            set { entryAltitude = value; }
        }

        [JsonProperty("speed")]
        public string Speed
        {
            get { return entrySpeed; }
            set { entrySpeed = value; }
        }

        [JsonProperty("distance")]
        public string Distance
        {
            get { return entryDistance; }
            set { entryDistance = value; }
        }
    }
}
