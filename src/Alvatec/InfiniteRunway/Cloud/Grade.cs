using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// This class stores the properties of a grade that can be changed or modified by the server.
    /// </summary>
    [DataContract]
    public class Grade
    {
        /// <summary>
        /// Each grade lists its own rules; the grade's State summarizes them.
        /// </summary>
        [DataMember(Name = "rules")]
        public GradeRule[] Rules { get; set; }

        /// <summary>
        /// Position of this grade, matched against GradeConfiguration.GradeIndex.
        /// </summary>
        [DataMember(Name = "index")]
        public int Index { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "state")]
        public RulePassState State { get; set; }
    }
}
