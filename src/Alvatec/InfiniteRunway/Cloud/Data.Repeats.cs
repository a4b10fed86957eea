/*
 * Data contracts for a weather and time-zone exchange: a position and altitude to ask about, the
 * weather at data points with the query's time and loaded file, and a time zone. Because each
 * class is marked DataContract, a serializer that honours data contracts reads and writes only the
 * DataMember members, under the names given, so camelCase payload keys map onto Pascal-case
 * properties.
 */
using System;
using System.Runtime.Serialization;
using Alvatec.Framework;
using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class AtmosphereDataRequest
    {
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
        /// Kept out of the serialized form, so this and WindHeading stay at their default of 0
        /// until code sets them.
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
        /// Not serialized either, so it never comes from the payload.
        /// </summary>
        [IgnoreDataMember]
        public string Time { set; get; }
    }

    [DataContract]
    public class TimeZoneInfo
    {
        [DataMember(Name = "timeZone")]
        public string TimeZone { set; get; }
        /// <summary>
        /// A float, so an offset with a fraction, such as 5.5, can be held.
        /// </summary>
        [DataMember(Name = "utcOffset")]
        public float UTCOffset { set; get; }
    }

}
