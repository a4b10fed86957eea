using System;
using System.Runtime.Serialization;
using Alvatec.Framework;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class AtmosphereDataRequest
    {
        /// <summary>
        /// These members carry no Name, so the serialized keys are the property names as written.
        /// </summary>
        [DataMember]
        public double Latitude { set; get; }
        [DataMember]
        public double Longitude { set; get; }
        [DataMember]
        public int Altitude { set; get; }
    }

    [DataContract]
    public class WeatherDataPoint
    {
        [DataMember(Name = "windU")]
        public float WindU { set; get; }
        [DataMember(Name = "windV")]
        public float WindV { set; get; }
        [DataMember(Name = "temperature")]
        public float Temperature { set; get; }
        [DataMember(Name = "turbulenceRatio")]
        public float TurbulenceRatio { set; get; }
        [DataMember(Name = "relativeHumidity")]
        public float RelativeHumidity { set; get; }
        [DataMember(Name = "dewPoint")]
        public float Dewpoint { set; get; }
        [DataMember(Name = "temperatureSurface")]
        public float TemperatureSurface { set; get; }

        [DataMember(Name = "visibility")]
        public float Visibility { set; get; }

        /// <summary>
        /// Excluded from serialization, so these stay at default unless the client fills them after
        /// deserializing.
        /// </summary>
        [IgnoreDataMember]
        public double WindVelocity { get; set; }
        [IgnoreDataMember]
        public double WindHeading { get; set; }
    }

    [DataContract]
    public class WeatherDataInfo
    {
        [DataMember(Name = "dataPoints")]
        public WeatherDataPoint[] DataPoints { set; get; }
        [DataMember(Name = "queryTimeMS")]
        public long QueryTimeMS { set; get; } //The time taken to execute the query
        [DataMember(Name = "currentWeatherFile")]
        public string CurrentWeatherFile { set; get; } //The currently loaded weather data files

        /// <summary>
        /// Not part of the payload; it is only set on the client side.
        /// </summary>
        [IgnoreDataMember]
        public string Time { set; get; }
    }

    [DataContract]
    public class TimeZoneInfo
    {
        [DataMember(Name = "timeZone")]
        public string TimeZone { set; get; }
        [DataMember(Name = "utcOffset")]
        public float UTCOffset { set; get; }
    }

    /// <summary>
    /// Wraps a service payload with an error code, so Data can be default when the call failed.
    /// </summary>
    [DataContract]
    public class LiveResponse<T>
    {
        [DataMember(Name = "errorCode")]
        public ErrorCode ErrorCode { set; get; }
        [DataMember(Name = "data")]
        public T Data { set; get; }
    }

    [DataContract]
    public class PaginatedList<T>
    {
        [DataMember(Name = "pageIndex")]
        public int PageIndex { set; get; }
        [DataMember(Name = "totalPages")]
        public int TotalPages { set; get; }

        [DataMember(Name = "totalCount")]
        public int TotalCount { set; get; }
        /// <summary>
        /// Pages count from 1 here, so page 1 has no previous page.
        /// </summary>
        public bool HasPreviousPage
        {
            get
            {
                return (PageIndex > 1);
            }
        }

        /// <summary>
        /// With PageIndex 3 and TotalPages 3 this is false; with TotalPages 0 it is false for any
        /// index of 0 or more.
        /// </summary>
        public bool HasNextPage
        {
            get
            {
                return (PageIndex < TotalPages);
            }
        }

        [DataMember(Name = "data")]
        public T Data { set; get; }
    }
}
