/*
 * Outcome of a rule check. Fail is 0, so an unset result reads as a failure.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    [DataContract]
    public enum RulePassState
    {
        [EnumMember]
        Fail,
        [EnumMember]
        OK,
        [EnumMember]
        Warning,
    }
}
