using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Alvatec.InfiniteRunway.Utils
{
    /// <summary>
    /// Represents an available callsign definition.
    /// </summary>
    [DataContract]
    public class CallsignManifest
    {
        /// <summary>
        /// Gets or sets the available airline callsigns.
        /// </summary>
        /// <value>
        /// The airline callsigns.
        /// </value>
        [DataMember(Name = "airline")]
        public AirlineCallsignManifest[] AirlineCallsigns
        {
            // The DataMember names must match the keys in the JSON callsign file. Renaming them
            // here breaks loading.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the general aviation callsigns.
        /// </summary>
        /// <value>
        /// The general aviation callsigns.
        /// </value>
        [DataMember(Name = "ga")]
        public GeneralAviationCallsignManifest[] GeneralAviationCallsigns
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
    /// <summary>
    /// Descibes an available airline for in-use callsigns.
    /// </summary>
    [DataContract]
    public class AirlineCallsignManifest
    {
        /// <summary>
        /// Gets or sets the name of the airline.
        /// </summary>
        /// <value>
        /// The name of the airline.
        /// </value>
        [DataMember(Name = "airlineName")]
        public String AirlineName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the callsign.
        /// </summary>
        /// <value>
        /// The callsign.
        /// </value>
        [DataMember(Name = "callsign")]
        public string Callsign
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the synthesized callsign.
        /// </summary>
        /// <value>
        /// The synthesized callsign.
        /// </value>
        [DataMember(Name = "synthesizedCallsign")]
        public string SynthesizedCallsign
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
    /// <summary>
    /// Descibes an available airline for in-use callsigns.
    /// </summary>
    [DataContract]
    public class GeneralAviationCallsignManifest
    {
        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        [DataMember(Name = "countryName")]
        public String CountryName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the validation format.
        /// </summary>
        /// <value>
        /// The validation format.
        /// </value>
        [DataMember(Name = "format")]
        public string Format
        {
            // Read from the "format" key. Its meaning is set by the data file, not by this class.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the prefix.
        /// </summary>
        /// <value>
        /// The prefix.
        /// </value>
        [DataMember(Name = "prefix")]
        public string Prefix
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
        /// <summary>
        /// Gets or sets the validation expression.
        /// </summary>
        /// <value>
        /// The validation expression.
        /// </value>
        [DataMember(Name = "validationString")]
        public string ValidationExpression
        {
            // Read from the "validationString" key. The JSON reader does not check it when
            // loading.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
