using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    // Repeats, built from their other copies in Cloud/ (Data.cs, Logbook.cs, WorldStatus.cs, WorldStatusEntry.cs, NotamCache.cs, FlightStatus.cs, GameItem.cs, WorldFlightArrival.cs)
#if REPEATED_TYPES
    #region Cloud Defaults
    /// <summary>
    /// Envelope for service replies; Data carries the payload and ErrorCode reports the outcome.
    /// </summary>
    [DataContract]
    public class LiveResponse<T>
    {
        [DataMember(Name = "errorCode")] public ErrorCode ErrorCode { get; set; }
        [DataMember(Name = "data")]      public T         Data      { get; set; }
    }

    /// <summary>
    /// Paging wrapper where page indexes start at 1.
    /// </summary>
    [DataContract]
    public class PaginatedList<T>
    {
        [DataMember(Name = "pageIndex")] public int PageIndex { get; set; }
        [DataMember(Name = "totalPages")] public int TotalPages { get; set; }
        [DataMember(Name = "totalCount")] public int TotalCount { get; set; }

        /// <summary>
        /// Examples: PageIndex 1 of 3 has a next page but no previous one; PageIndex 3 of 3 has
        /// only a previous page. With PageIndex 0 and TotalPages 0, both flags are false.
        /// </summary>
        public bool HasPreviousPage => PageIndex > 1;
        public bool HasNextPage     => PageIndex < TotalPages;

        [DataMember(Name = "data")] public T Data { get; set; }
    }
    #endregion

    #region Logbook
    /// <summary>
    /// Has no DataContract attribute, so only Newtonsoft.Json handles these names. Violations is
    /// typed as LogbookViolation so creatorUsername is read as well.
    /// </summary>
    public class OnlineLogbookEntry
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public System.Guid Id { get; set; }

        [Newtonsoft.Json.JsonProperty("created")]
        public System.DateTime Created { get; set; }

        [Newtonsoft.Json.JsonProperty("updated")]
        public System.DateTime Updated { get; set; }

        [Newtonsoft.Json.JsonProperty("userId")]
        public System.Guid UserId { get; set; }

        [Newtonsoft.Json.JsonProperty("aircraftId")]
        public System.Guid AircraftId { get; set; }

        [Newtonsoft.Json.JsonProperty("callsign")]
        public string Callsign { get; set; }

        [Newtonsoft.Json.JsonProperty("server")]
        public string Server { get; set; }

        [Newtonsoft.Json.JsonProperty("dayTime")]
        public float DayTime { get; set; }

        [Newtonsoft.Json.JsonProperty("nightTime")]
        public float NightTime { get; set; }

        [Newtonsoft.Json.JsonProperty("totalTime")]
        public float TotalTime { get; set; }

        [Newtonsoft.Json.JsonProperty("landingCount")]
        public int LandingCount { get; set; }

        [Newtonsoft.Json.JsonProperty("originAirport")]
        public string OriginAirport { get; set; }

        [Newtonsoft.Json.JsonProperty("destinationAirport")]
        public string DestinationAirport { get; set; }

        [Newtonsoft.Json.JsonProperty("xp")]
        public int XP { get; set; }

        [Newtonsoft.Json.JsonProperty("violationCount")]
        public int ViolationCount { get; set; }

        [Newtonsoft.Json.JsonProperty("violations")]
        public System.Collections.Generic.List<Alvatec.InfiniteRunway.Cloud.LogbookViolation> Violations { get; set; }
    }

    public class Violation
    {
        [Newtonsoft.Json.JsonProperty("id")]
        public System.Guid Id { get; set; }

        [Newtonsoft.Json.JsonProperty("flightId")]
        public System.Guid FlightId { get; set; }

        [Newtonsoft.Json.JsonProperty("receiverUserId")]
        public System.Guid ReceiverUserId { get; set; }

        /// <summary>
        /// Null when the violation has no creating user.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("creatorUserId")]
        public System.Nullable<System.Guid> CreatorUserId { get; set; }

        [Newtonsoft.Json.JsonProperty("level")]
        public ViolationLevel Level { get; set; }

        /// <summary>
        /// Kept nullable because the server may omit it; TypeString maps the known values.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("type")]
        public System.Nullable<int> Type { get; set; }

        [Newtonsoft.Json.JsonProperty("created")]
        public System.DateTime Created { get; set; }

        /// <summary>
        /// Null when the violation does not expire.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("expires")]
        public System.Nullable<System.DateTime> Expires { get; set; }

        [Newtonsoft.Json.JsonProperty("description")]
        public string Description { get; set; }
    }

    public class LogbookViolation : Violation
    {
        [Newtonsoft.Json.JsonProperty("creatorUsername")]
        public string CreatorUsername { get; set; }

        /// <summary>
        /// Not serialized; computed on each read.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string TypeString
        {
            get
            {
                if(this.Type != null)
                {
                    switch(this.Type)
                    {
                        case 0: return "Overspeed (In Flight)";
                        case 1: return "Overspeed (Ground)";
                        case 2: return "Airspace Violation";
                        case 3: return "Aerobatics Violation";
                        case 4: return "Runway Idle";
                        case 5: return "Airport Class Violation";
                    }
                }

                // Reached for null and for values outside 0..5. A Type of 7 gives "Unknown (7)",
                // and null formats as "Unknown ()".
                return string.Format("Unknown ({0})", this.Type);
            }
        }
    }
    #endregion

    #region Live Flights
    public class WorldStatus
    {
        [Newtonsoft.Json.JsonProperty("airports")] public Cloud.WorldStatusEntry[] Airports { get; set; }
        [Newtonsoft.Json.JsonProperty("firs")] public ActiveATCFacility[] FIRs { get; set; }
        /// <summary>
        /// Not in the JSON; the client sets it to record when this snapshot was taken.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public DateTime LastUpdated { get; set; }
    }
    
    public class WorldStatusEntry
    {
        [Newtonsoft.Json.JsonProperty("airportIcao")]  public string AirportIcao { get; set; }
        [Newtonsoft.Json.JsonProperty("arrivalAircraftCount")]  public int ArrivalAircraftCount { get; set; }
        [Newtonsoft.Json.JsonProperty("atcFacilities")]  public ActiveATCFacility[] ATCFacilities { get; set; }
    }
    
    /// <summary>
    /// Carries both DataContract and Newtonsoft names, so either serializer maps it with the same
    /// keys.
    /// </summary>
    [DataContract]
    public class ActiveATCFacility
    {
        [DataMember(Name="frequencyId")] [Newtonsoft.Json.JsonProperty("frequencyId")]   public Guid FrequencyID { get; set; }
        [DataMember(Name="userId")] [Newtonsoft.Json.JsonProperty("userId")]    public Guid UserID { get; set; }
        [DataMember(Name="username")] [Newtonsoft.Json.JsonProperty("username")]    public string Username { get; set; }
        [DataMember(Name="airportName")] [Newtonsoft.Json.JsonProperty("airportName")]    public string AirportName { get; set; }
        [DataMember(Name="type")] [Newtonsoft.Json.JsonProperty("type")]    public int      Type { get; set; }
        [DataMember(Name="latitude")] [Newtonsoft.Json.JsonProperty("latitude")]    public float AirportLatitude { get; set; }
        [DataMember(Name="longitude")] [Newtonsoft.Json.JsonProperty("longitude")]    public float AirportLongitude { get; set; }
        [DataMember(Name="startTime")] [Newtonsoft.Json.JsonProperty("startTime")]    public DateTime      StartTime { get; set; }
    }
    
    public class WorldFlightArrival
    {
        [Newtonsoft.Json.JsonProperty("callsign")]  public string Callsign { get; set; }
        [Newtonsoft.Json.JsonProperty("aircraftId")] public Guid AircraftId { get; set; }
        /// <summary>
        /// Looked up again on every read. Shows "-" when the aircraft ID is unknown to
        /// AircraftManager.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public string Aircraft
        {
            get
            {
                var dm = AircraftManager.GetAircraftDataModelByID(this.AircraftId);
                return dm != null ? dm.AircraftName() : "-";
            }
        }
        /// <summary>
        /// The ETE, altitude, speed and distance values arrive as preformatted strings and are
        /// shown as received.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ete")]  public string ETEString { get; set; }
        [Newtonsoft.Json.JsonProperty("altitude")]  public string Altitude { get; set; }
        [Newtonsoft.Json.JsonProperty("speed")]  public string Speed { get; set; }
        [Newtonsoft.Json.JsonProperty("distance")] public string Distance { get; set; }
    }
    #endregion

    #region Notams
    /// <summary>
    /// Has no serializer attributes, so Newtonsoft.Json writes it with its property names
    /// unchanged. LastUpdated records the age of the cached Notams.
    /// </summary>
    public class NotamCache
    {
        public DateTime LastUpdated { get; set; }
        public Notam[] Notams { get; set; }
    }
    
    public class Notam
    {
        [Newtonsoft.Json.JsonProperty("id")]    public System.Guid Id { get; set; }
        [Newtonsoft.Json.JsonProperty("created")]   public System.DateTime Created { get; set; }
        [Newtonsoft.Json.JsonProperty("updated")]   public System.DateTime Updated { get; set; }
        [Newtonsoft.Json.JsonProperty("userId")]    public System.Guid UserId { get; set; }
        [Newtonsoft.Json.JsonProperty("title")] public string Title { get; set; }
        [Newtonsoft.Json.JsonProperty("author")] public string Author { get; set; }
        [Newtonsoft.Json.JsonProperty("type")] public NotamType Type { get; set; }
        [Newtonsoft.Json.JsonProperty("state")] public NotamState State { get; set; }
        /// <summary>
        /// Null when the notice is not tied to a session.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sessionId")] public System.Nullable<System.Guid> SessionId { get; set; }
        [Newtonsoft.Json.JsonProperty("radius")] public float Radius { get; set; }
        [Newtonsoft.Json.JsonProperty("message")] public string Message { get; set; }
        [Newtonsoft.Json.JsonProperty("longitude")] public double Longitude { get; set; }
        [Newtonsoft.Json.JsonProperty("latitude")] public double Latitude { get; set; }
        [Newtonsoft.Json.JsonProperty("icao")] public string ICAO { get; set; }
        /// <summary>
        /// Floor and Ceiling are nullable, so either bound can be absent.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("floor")] public System.Nullable<int> Floor { get; set; }
        [Newtonsoft.Json.JsonProperty("ceiling")] public System.Nullable<int> Ceiling { get; set; }
        [Newtonsoft.Json.JsonProperty("startTime")] public System.DateTime StartTime { get; set; }
        [Newtonsoft.Json.JsonProperty("endTime")] public System.DateTime EndTime { get; set; }
    }
    #endregion

    #region Flight Status
    [DataContract]
    public class FlightEntryLight
    {
        [DataMember(Name="heading")] public float Heading { get; set; }
        [DataMember(Name="longitude")] public float Longitude { get; set; }
        [DataMember(Name="latitude")] public float Latitude { get; set; }
        [DataMember(Name="aircraftId")] public System.Guid AircraftId { get; set; }
        
    }

    [DataContract]
    public class WorldFlightStatus
    {
        [DataMember(Name="flights")] public FlightEntryLight[] Flights { get; set; }
        [IgnoreDataMember] public DateTime LastUpdated { get; set; }
        /// <summary>
        /// Starts as an empty array so readers never see null before Process runs.
        /// </summary>
        [IgnoreDataMember] public float[] Positions = new float[0];

        /// <summary>
        /// Converts flight coordinates into map coordinates through liveMapControl and stores them
        /// in Positions.
        /// </summary>
        internal void Process(Alvatec.InfiniteRunway.LiveMap.LiveMapControl liveMapControl)
        {
            // Process Flights into a flat buffer of map positions
            if(this.Flights != null && this.Flights.Length != 0)
            {
                // Holds interleaved x,y pairs. For 3 flights the array has 6 floats, with flight i
                // at indexes 2i and 2i+1 in the same order as Flights.
                this.Positions = new float[this.Flights.Length * 2];

                int index = 0;
                float x = 0, y = 0;
                foreach(var flight in this.Flights)
                {
                    // Longitude is passed before latitude, which is the order ToMapFast takes
                    // here.
                    liveMapControl.ToMapFast(flight.Longitude, flight.Latitude, out x, out y);

                    this.Positions[index++] = x;
                    this.Positions[index++] = y;
                }
            }
        }
    }
    #endregion
    
    #region Game Items
    /// <summary>
    /// DataContractSerializer handles only the [DataMember] members. Price, State, SubItemIDs and
    /// GameItemID are left out and are set on the client.
    /// </summary>
    [DataContract]
    public class GameItem
    {
        [DataMember]
        public Guid ProductID { get; set; }
        [DataMember]
        public int Coins { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public GameItemType Type { get; set; }
        public string Price { get; set; }

        public override string ToString()
        {
            // Example: 500 coins, "Pack" and "$4.99" give "500 - Pack credits ($4.99)".
            return string.Format("{0} - {1} credits ({2})", this.Coins, this.Name, this.Price);
        }
        
        public ProductState State { get; set; }
        public Guid[] SubItemIDs { get; set; }
        public Guid GameItemID { get; set; }

        [DataMember]
        public bool IsSubscription { get; set; }
    }
    #endregion
#endif

    #region Airport Data
    public class AirportUploadRequest
    {
        [Newtonsoft.Json.JsonProperty("changelog")]
        public string Changelog { get; set; }

        [Newtonsoft.Json.JsonProperty("is3D")]
        public bool Is3D { get; set; }
    }

    public class AirportUploadResponse
    {
        /// <summary>
        /// The JSON key "sceneryEdit" maps to Manifest.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("sceneryEdit")]
        public AirportFileManifest Manifest { get; set; }

        [Newtonsoft.Json.JsonProperty("errorCode")]
        public ErrorCode ErrorCode { get; set; }
    }
    #endregion
    
    #region ATC
    public class AtcSessionGroupSummary
    {
        [Newtonsoft.Json.JsonProperty("frequenciesCount")]
        public int FrequenciesCount { get; set; }

        [Newtonsoft.Json.JsonProperty("totalTime")]
        public float TotalTime { get; set; }

        [Newtonsoft.Json.JsonProperty("operations")]
        public int Operations { get; set; }

        [Newtonsoft.Json.JsonProperty("totalOperations")]
        public int TotalOperations { get; set; }

        [Newtonsoft.Json.JsonProperty("reports")]
        public int Reports { get; set; }
    }
    #endregion
}
