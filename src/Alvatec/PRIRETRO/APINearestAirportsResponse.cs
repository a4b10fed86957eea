/*
 * Declares data-contract types for a nearest-airports reply. APINearestAirportsResponse extends
 * APIResponse with an array of APIAirportInformation, and each airport holds an array of
 * APIRunwayInfo, so data nests from response to airport to runway. Each exposed value is a
 * [DataMember] property whose getter returns a private backing field. No method here computes or
 * checks values, and member names default to the property names in the data contract.
 */
using System.Runtime.Serialization;

namespace Alvatec.PRIRETRO
{
    [DataContract]
    public class APINearestAirportsResponse : APIResponse
    {
        /// <summary>
        /// Airports returns the stored array itself, so every caller shares the same instance; it
        /// is null while nothing has been stored.
        /// </summary>
        [DataMember]
        public APIAirportInformation[] Airports
        {
            get
            {
                return airports;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        #region Private Members
        #pragma warning disable
        /// <summary>
        /// Backing field for Airports; nothing in this type assigns it, so it starts as null.
        /// </summary>
        private APIAirportInformation[] airports;
        #pragma warning restore
        #endregion
    }

    /// <summary>
    /// One airport entry; its position, elevation and runways are independent fields with no
    /// cross-check between them.
    /// </summary>
    [DataContract]
    public class APIAirportInformation
    {
        /// <summary>
        /// ICAO returns the stored code string as it is, with no length or case check.
        /// </summary>
        [DataMember]
        public string ICAO
        {
            get
            {
                return icao;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public double Elevation
        {
            get
            {
                return elevation;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        /// <summary>
        /// Runways, like Airports, returns the stored array reference, so changes to its elements
        /// are seen by every holder of this airport.
        /// </summary>
        [DataMember]
        public APIRunwayInfo[] Runways
        {
            get
            {
                return runways;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        /// <summary>
        /// Latitude and Longitude are separate double fields; nothing here ties them to the runway
        /// end coordinates.
        /// </summary>
        [DataMember]
        public double Latitude
        {
            get
            {
                return lat;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public double Longitude
        {
            get
            {
                return lon;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        #region Private Members
        #pragma warning disable
        private string icao;
        private string name;
        private double elevation;
        private APIRunwayInfo[] runways;
        private double lat;
        private double lon;
        #pragma warning restore
        #endregion
    }

    /// <summary>
    /// One runway described by its two ends, each with its own coordinates and identifier, plus a
    /// single width for the whole runway.
    /// </summary>
    [DataContract]
    public class APIRunwayInfo
    {
        /// <summary>
        /// The low-end and high-end values come in pairs, so a consumer must read the Latitude and
        /// Longitude of the same end together.
        /// </summary>
        [DataMember]
        public double LowEndLatitude
        {
            get
            {
                return lowLat;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public double LowEndLongitude
        {
            get
            {
                return lowLon;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public double HighEndLatitude
        {
            get
            {
                return highLat;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public double HighEndLongitude
        {
            get
            {
                return highLon;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public string LowEndIdentifier
        {
            get
            {
                return lowId;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public string HighEndIdentifier
        {
            get
            {
                return highId;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public float Width
        {
            get
            {
                return width;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        /// <summary>
        /// Displaced threshold and overrun are exposed only for the low end; this type has no
        /// high-end counterpart.
        /// </summary>
        [DataMember]
        public float LowEndDisplacedThreshold
        {
            get
            {
                return lowDisplaced;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        [DataMember]
        public float LowEndOverrun
        {
            get
            {
                return lowOverrun;
            }

            set
            {
                #pragma warning disable
                #pragma warning restore
            }
        }

        #region Private Members
        #pragma warning disable
        private double lowLat;
        private double lowLon;
        private double highLat;
        private double highLon;
        private string lowId;
        private string highId;
        private float width;
        private float lowDisplaced;
        private float lowOverrun;
        #pragma warning restore
        #endregion
    }
}
