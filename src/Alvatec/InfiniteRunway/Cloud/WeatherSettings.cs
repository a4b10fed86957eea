/*
 * Weather settings for a session: an optional global override string, plus per-station entries
 * that pair an ICAO code with a METAR report. All fields map to camel-case JSON names.
 */
using System.Runtime.Serialization;

using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
	[DataContract]
    public class WeatherStation
    {
		[DataMember(Name = "icao")]
		public string ICAO { get; set; }
		[DataMember(Name = "metar")]
		public string Metar { get; set; }
	}

	[DataContract]
    public class WeatherSettings
    {
		[DataMember(Name = "globalOverride")]
		public string GlobalOverride { get; set; }
        [DataMember(Name = "weatherStations")]
        public WeatherStation[] WeatherStations { get; set; }
	}
}
