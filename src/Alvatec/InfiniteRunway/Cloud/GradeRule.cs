using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// This class stores the properties of a grade rule that can be changed by the server.
    /// </summary>
    [DataContract]
    public class GradeRule
    {
        /// <summary>
        /// Index of this rule within its grade, matching the server's numbering.
        /// </summary>
        [DataMember(Name = "ruleIndex")]
        public int RuleIndex { get; set; }

        /// <summary>
        /// Compared with UserValue using the definition's operator to decide State.
        /// </summary>
        [DataMember(Name = "referenceValue")]
        public double ReferenceValue { get; set; }

        [DataMember(Name = "userValue")]
        public double UserValue { get; set; }

        [DataMember(Name = "state")]
        public RulePassState State { get; set; }

        /// <summary>
        /// Display strings are supplied by the server already formatted, so the client need not
        /// format the numeric values.
        /// </summary>
        [DataMember(Name = "userValueString")]
        public string UserValueString { get; set; }

        [DataMember(Name = "referenceValueString")]
        public string ReferenceValueString { get; set; }

        /// <summary>
        /// Fixed definition nested inside the server-adjustable values.
        /// </summary>
        [DataMember(Name = "definition")]
        public GradeRuleDefinition Definition { get; set; }
    }
}
