using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// This class stores the properties of a grade rule that should NOT be editable.
    /// </summary>
    [DataContract]
    public class GradeRuleDefinition
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Names the user statistic the operator compares against the reference value.
        /// </summary>
        [DataMember(Name = "property")]
        public string Property { get; set; }

        [DataMember(Name = "operator")]
        public RuleOperator Operator { get; set; }

        /// <summary>
        /// The span the rule's property is measured over, as a plain number whose unit the server
        /// defines.
        /// </summary>
        [DataMember(Name = "period")]
        public double Period { get; set; }

        /// <summary>
        /// Order sorts rules for display; Group clusters related rules together.
        /// </summary>
        [DataMember(Name = "order")]
        public int Order { get; set; }

        [DataMember(Name = "group")]
        public int Group { get; set; }
    }
}
