/*
 * Models one airport's entry in the world status feed along with the ATC facilities active there.
 * WorldStatusEntry is bound by Json.NET through JsonProperty names only. ActiveATCFacility carries
 * matching DataMember and JsonProperty names, so a data contract serializer and Json.NET read and
 * write the same keys. Each property passes straight through to a private field, so no value is
 * checked or converted on the way.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    public class WorldStatusEntry
    {
        private string entryAirportIcao;
        private int entryArrivalAircraftCount;
        private ActiveATCFacility[] entryATCFacility;

        /// <summary>
        /// Keys are camelCase. Renaming a property leaves binding intact, but changing the
        /// attribute name breaks it.
        /// </summary>
        [JsonProperty("airportIcao")]
        public string AirportIcao
        {
            get { return entryAirportIcao; }
            set { entryAirportIcao = value; }
        }

        [JsonProperty("arrivalAircraftCount")]
        public int ArrivalAircraftCount
        {
            get { return entryArrivalAircraftCount; }
            set { entryArrivalAircraftCount = value; }
        }

        /// <summary>
        /// Null when the key is absent rather than an empty array, so code iterating it must check
        /// for null first.
        /// </summary>
        [JsonProperty("atcFacilities")]
        public ActiveATCFacility[] ATCFacilities
        {
            get { return entryATCFacility; }
            set { entryATCFacility = value; }
        }
    }

    [DataContract]
    public class ActiveATCFacility
    {
        private Guid entryFrequencyID;
        private Guid entryUserId;
        private string entryUsername;
        private string entryAirportName;
        private int entryType;
        private float entryAirportLatitude;
        private float entryAirportLongitude;
        private DateTime entryStartTime;

        /// <summary>
        /// Both attributes must carry the same name, because changing only one makes the two
        /// serializers disagree on the key.
        /// </summary>
        [DataMember(Name = "frequencyId")]
        [JsonProperty("frequencyId")]
        public Guid FrequencyID
        {
            get { return entryFrequencyID; }
            set { entryFrequencyID = value; }
        }

        [DataMember(Name = "userId")]
        [JsonProperty("userId")]
        public Guid UserID
        {
            get { return entryUserId; }
            set { entryUserId = value; }
        }

        [DataMember(Name = "username")]
        [JsonProperty("username")]
        public string Username
        {
            get { return entryUsername; }
            set { entryUsername = value; }
        }

        [DataMember(Name = "airportName")]
        [JsonProperty("airportName")]
        public string AirportName
        {
            get { return entryAirportName; }
            set { entryAirportName = value; }
        }

        /// <summary>
        /// Kept as a raw int with no enum mapping, so any number from the feed is accepted as is.
        /// </summary>
        [DataMember(Name = "type")]
        [JsonProperty("type")]
        public int Type
        {
            get { return entryType; }
            set { entryType = value; }
        }

        /// <summary>
        /// The plain "latitude" and "longitude" keys bind to AirportLatitude and AirportLongitude,
        /// stored as float.
        /// </summary>
        [DataMember(Name = "latitude")]
        [JsonProperty("latitude")]
        public float AirportLatitude
        {
            get { return entryAirportLatitude; }
            set { entryAirportLatitude = value; }
        }

        [DataMember(Name = "longitude")]
        [JsonProperty("longitude")]
        public float AirportLongitude
        {
            get { return entryAirportLongitude; }
            set { entryAirportLongitude = value; }
        }

        /// <summary>
        /// No DateTime kind conversion happens here, so the value is kept exactly as the serializer
        /// produced it.
        /// </summary>
        [DataMember(Name = "startTime")]
        [JsonProperty("startTime")]
        public DateTime StartTime
        {
            get { return entryStartTime; }
            set { entryStartTime = value; }
        }
    }
}
