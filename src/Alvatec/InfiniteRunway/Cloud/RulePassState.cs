using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>State of a rule's evaluation result</summary>
    [DataContract]
    public enum RulePassState
    {
        /// <summary>Rule failed to evaluate correctly</summary>
        [EnumMember]
        Fail,
        /// <summary>Rule evaluates correctly</summary>
        [EnumMember]
        OK,
        /// <summary>Warning, but not failing</summary>
        [EnumMember]
        Warning
    }
}
