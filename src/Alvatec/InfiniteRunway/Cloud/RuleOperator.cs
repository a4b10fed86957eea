/*
 * Comparison operators for a rule, marked for data-contract serialization; implicit values run
 * from GreaterThan 0 to Equal 4.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>Operator to compare against</summary>
    [DataContract]
    public enum RuleOperator
    {
        [EnumMember]
        GreaterThan,
        [EnumMember]
        LesserThan,
        [EnumMember]
        GreaterThanOrEqual,
        [EnumMember]
        LesserThanOrEqual,
        [EnumMember]
        Equal
    }
}
