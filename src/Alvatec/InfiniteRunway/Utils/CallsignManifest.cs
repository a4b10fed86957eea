/*
 * Holds the callsign recommendation data: airline entries, per-country general aviation entries
 * and a list of UI data. Each member is bound to a JSON-style name through DataContract
 * attributes, so a data-contract serializer can fill the arrays from that data.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Utils
{
    /// <summary>
    /// Callsign recommendation manifest, used to populate callsigns recommended to the user when prompted
    /// </summary>
    [DataContract]
    public class CallsignManifest
    {
        [DataMember(Name = "airline")]
        public AirlineCallsignManifest[] AirlineCallsigns { get; set; }

        [DataMember(Name = "ga")]
        public GeneralAviationCallsignManifest[] GeneralAviationCallsigns { get; set; }

        [DataMember(Name = "data")]
        public System.Collections.Generic.List<UI.Datum> Data { get; set; }

        /// <summary>
        /// Read-only alias for AirlineCallsigns that returns the same array instance; it has no
        /// DataMember, so it is never serialized.
        /// </summary>
        public AirlineCallsignManifest[] Airlines => AirlineCallsigns;
    }

    [DataContract]
    public class AirlineCallsignManifest
    {
        [DataMember(Name = "airlineName")]
        public string AirlineName { get; set; }

        [DataMember(Name = "callsign")]
        public string Callsign { get; set; }

        [DataMember(Name = "synthesizedCallsign")]
        public string SynthesizedCallsign { get; set; }

        [DataMember(Name = "airlineIcao")]
        public string AirlineIcao { get; set; }

        /// <summary>
        /// Alias for Callsign, differing only in casing; it is not serialized.
        /// </summary>
        public string CallSign => Callsign;

        public override string ToString()
        {
            // Shows the airline name with its callsign in parentheses, e.g. "Example Air
            // (EXAMPLE)".
            return string.Format("{0} ({1})", AirlineName, Callsign);
        }
    }

    [DataContract]
    public class GeneralAviationCallsignManifest
    {
        [DataMember(Name = "countryName")]
        public string CountryName { get; set; }

        [DataMember(Name = "format")]
        public string Format { get; set; }

        [DataMember(Name = "prefix")]
        public string Prefix { get; set; }

        /// <summary>
        /// The serialized name "validationString" is bound to ValidationExpression, so the data key
        /// and the property name differ.
        /// </summary>
        [DataMember(Name = "validationString")]
        public string ValidationExpression { get; set; }

        public override string ToString()
        {
            return string.Format("{0} ({1})", CountryName, Prefix);
        }
    }
}
