using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// This class stores the configuration of a current user's grades.
    /// </summary>
    [DataContract]
    public class GradeConfiguration
    {
        [DataMember(Name = "grades")]
        public Grade[] Grades { get; set; }

        /// <summary>
        /// Selects the user's current grade among Grades.
        /// </summary>
        [DataMember(Name = "gradeIndex")]
        public int GradeIndex { get; set; }

        /// <summary>
        /// Not in the contract and only settable inside this class, so deserialization leaves it
        /// null.
        /// </summary>
        [IgnoreDataMember]
        public string GradeName { get; private set; }
    }
}
