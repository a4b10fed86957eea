/*
 * Defines the data-contract shapes for weather and time zone exchanges with a cloud service.
 * AtmosphereDataRequest carries a position and altitude, WeatherDataInfo holds the returned
 * samples, and TimeZoneInfo holds a zone name and offset. The DataMember names set the serialized
 * keys. Members marked IgnoreDataMember are not read or written by the serializer, so the client
 * must fill them. WeatherDataInfo.ToString reports only the first sample.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    #region Weather
    [DataContract]
    public class AtmosphereDataRequest
    {
        /// <summary>
        /// No Name is given on these three members, so the property names themselves are used as
        /// keys.
        /// </summary>
        [DataMember] public double Latitude { get; set; }
        [DataMember] public double Longitude { get; set; }
        [DataMember] public int    Altitude  { get; set; }

        /// <summary>
        /// Sets the latitude and longitude.
        /// </summary>
        public PointInfo Point { set { Latitude = value.Latitude; Longitude = value.Longitude; } }
    }

    [DataContract]
    public class WeatherDataPoint
    {
        [DataMember(Name = "windU")]            public float  WindU            { get; set; }
        [DataMember(Name = "windV")]            public float  WindV            { get; set; }
        [DataMember(Name = "temperature")]      public float  Temperature      { get; set; }
        [DataMember(Name = "turbulenceRatio")]  public float  TurbulenceRatio  { get; set; }
        [DataMember(Name = "relativeHumidity")] public float  RelativeHumidity { get; set; }
        [DataMember(Name = "dewPoint")]         public float  Dewpoint         { get; set; }
        [DataMember(Name = "temperatureSurface")] public float TemperatureSurface { get; set; }
        [DataMember(Name = "visibility")]       public float  Visibility       { get; set; }

        /// <summary>
        /// The serializer skips these two, so they stay 0 unless client code sets them after the
        /// reply is read.
        /// </summary>
        [IgnoreDataMember] public double WindVelocity { get; set; }
        [IgnoreDataMember] public double WindHeading  { get; set; }
    }
    
    [DataContract]
    public class WeatherDataInfo
    {
        [DataMember(Name = "dataPoints")]       public WeatherDataPoint[] DataPoints { get; set; }
        [DataMember(Name = "queryTimeMS")]      public long QueryTimeMS { get; set; }
        [DataMember(Name = "currentWeatherFile")] public string CurrentWeatherFile { get; set; }
        
        /// <summary>
        /// Not serialized; ToString prints it as the report time, and a null value appears as empty
        /// text.
        /// </summary>
        [IgnoreDataMember] public string Time { get; set; }

        public override string ToString()
        {
            Cloud.WeatherDataPoint point;

            int index = 0;

            // Only the first sample is reported, so DataPoints must hold at least one entry or
            // this indexing throws.
            point = this.DataPoints[index];

            // The #0.00 format only affects the numeric arguments, so a QueryTimeMS of 120 prints
            // as "120.00". The string arguments are printed unchanged.
            return string.Format("Received Weather Report at {0}\n"
                + "   • Temperature: {1:#0.00}\n"
                + "   • WindU: {2:#0.00}\n"
                + "   • WindV: {3:#0.00}\n"
                + "   • QueryTimeMS: {4:#0.00}\n"
                + "   • CycleTime: {5:#0.00}\n"
                + "   • Weather File: {6:#0.00}\n"
                + "   • Turbulence: {7:#0.00}",
                this.Time,
                point.Temperature,
                point.WindU,
                point.WindV,
                this.QueryTimeMS,
                "",
                this.CurrentWeatherFile,
                point.TurbulenceRatio);
        }
    }
    #endregion
    
    #region Timezone
    [DataContract]
    public class TimeZoneInfo
    {
        [DataMember(Name = "timeZone")] public string TimeZone { get; set; }
        /// <summary>
        /// A float, so fractional offsets such as 5.5 fit.
        /// </summary>
        [DataMember(Name = "utcOffset")] public float UTCOffset { get; set; }
    }
    #endregion
}
