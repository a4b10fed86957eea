/*
 * Bundles an array of WeatherDataPoint entries with a long QueryTimeMS, a current weather file
 * name and CycleTime and Time strings; every property is set-only and writes its backing field.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    public class WeatherDataInfo
    {
        private WeatherDataPoint[] dataPoints;
        private long queryTimeMS;
        private string currentWeatherFile;
        private string cycleTime;
        private string time;

        [DataMember]
        public WeatherDataPoint[] DataPoints { set { dataPoints = value; } }

        [DataMember]
        public long QueryTimeMS { set { queryTimeMS = value; } }

        [DataMember]
        public string CurrentWeatherFile { set { currentWeatherFile = value; } }

        [DataMember]
        public string CycleTime { set { cycleTime = value; } }

        /// <summary>
        /// Time carries no DataMember, unlike the other four properties.
        /// </summary>
        public string Time { set { time = value; } }
    }
}
