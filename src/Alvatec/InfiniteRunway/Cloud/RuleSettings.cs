/*
 * Data contract for a rule settings document: a version string and lists of ATC, airspace and
 * aircraft rules, stored under lowercase serialized names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public class RuleSettings
    {
        /// <summary>
        /// EmitDefaultValue = false leaves null members out of the serialized output.
        /// </summary>
        [DataMember(Name = "version", EmitDefaultValue = false)]
        public string Version { get; set; }

        [DataMember(Name = "rules", EmitDefaultValue = false)]
        public List<ATCRule> Rules { get; set; }

        [DataMember(Name = "airspaces", EmitDefaultValue = false)]
        public List<AirspaceRule> Airspaces { get; set; }

        [DataMember(Name = "airplanes", EmitDefaultValue = false)]
        public List<AircraftRule> Airplanes { get; set; }

    }
}
