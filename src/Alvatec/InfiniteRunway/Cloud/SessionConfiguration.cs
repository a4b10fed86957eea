/*
 * Settings for one session as delivered in JSON: ATC and aircraft rule lists, controller rules,
 * entry thresholds, network and reporting parameters, weather, and text shown to users.
 * SessionInfo holds one of these under its "configuration" key, and its MinStandingString reads
 * MinStanding from here. Only PositionReportingEnabled is computed; every other member is a
 * serialized property.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using Alvatec.InfiniteRunway.ATC;

using Newtonsoft.Json;

namespace Alvatec.InfiniteRunway.Cloud
{
	[DataContract]
    public class SessionConfiguration
    {
		[DataMember(Name = "rules")]
		public List<ATCRule> Rules { get; set; }
		[DataMember(Name = "airplanes")]
		public List<AircraftRule> Airplanes { get; set; }
		[DataMember(Name = "description")]
		public string Description { get; set; }
		[DataMember(Name = "enableReporting")]
		public bool EnableReporting { get; set; }
        [DataMember(Name = "atcControllerRules")]
		public List<ATCControllerRule> ATCControllerRules { get; set; }
		/// <summary>
		/// SessionInfo.MinStandingString treats -1 as no minimum and maps values from 0 to 105 onto
		/// named bands.
		/// </summary>
		[DataMember(Name = "minStanding")]
		public float MinStanding { get; set; }
		[DataMember(Name = "minXP")]
		public int MinXP { get; set; }
		[DataMember(Name = "openATC")]
		public bool OpenATC { get; set; }
		[DataMember(Name = "timeout")]
		public int Timeout { get; set; }
		[DataMember(Name = "mtuWifi")]
		public int MTUWifi { get; set; }
		[DataMember(Name = "mtuCellular")]
		public int MTUCellular { get; set; }
		[DataMember(Name = "allowMultiFrequencyOperations")]
		public bool AllowMultiFrequencyOperations { get; set; }
		[DataMember(Name = "gradeLevel")]
		public int GradeLevel { get; set; }
		[DataMember(Name = "weatherSettings")]
		public WeatherSettings WeatherSettings { get; set; }
		/// <summary>
		/// Kept as a string; nothing in this class parses or compares it.
		/// </summary>
		[DataMember(Name = "maxVersion")]
		public string MaxVersion { get; set; }
		[DataMember(Name = "positionReportInterval")]
		public int PositionReportInterval { get; set; }
		[DataMember(Name = "welcomeMessage")]
		public string WelcomeMessage { get; set; }
        [DataMember(Name = "enableGateRestrictions")]
		public bool EnableGateRestrictions { get; set; }
        [DataMember(Name = "restrictedAccessAllowed")]
		public bool RestrictedAccessAllowed { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// The JSON names leave out "Position", so renaming these properties leaves the wire format
        /// unchanged, while changing the DataMember names would not.
        /// </summary>
        [DataMember(Name = "highFrequencyReportInterval")]
        public int HighFrequencyPositionReportInterval { get; set; }
        [DataMember(Name = "highFrequencyReportExpiration")]
        public int HighFrequencyPositionReportExpiration { get; set; }

        /// <summary>
        /// Derived and not a DataMember, so it is never serialized. Any interval of zero or below,
        /// such as 0 or -1, turns position reporting off.
        /// </summary>
        public bool PositionReportingEnabled
        {
            get
            {
                return PositionReportInterval > 0;
            }
        }
    }
}
