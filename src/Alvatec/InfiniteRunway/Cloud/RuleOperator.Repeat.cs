/*
 * Comparison operators for rules, serialized by name. The five members cover greater, lesser,
 * their or-equal forms and equality, with no not-equal.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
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
        Equal,
    }
}
