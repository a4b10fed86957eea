using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// Each DataMember Name is the key in the service payload, so properties can be renamed but the
    /// Name strings must not change. Members missing from a payload keep their defaults: null
    /// arrays, zero counts and a null rank.
    /// </summary>
    [DataContract]
    public class GradeInfo
    {
        /// <summary>
        /// The grade information that shows what to do and how many times to do it
        /// </summary>
        [DataMember(Name = "gradeDetails")]
        public GradeConfiguration GradeDetails { get; set; }

        /// <summary>
        /// Reports made against the user and still on their record
        /// </summary>
        [DataMember(Name = "reports")]
        public ReportEntry[] Reports { get; set; }

        /// <summary>
        /// Violations made against the user and still on their record
        /// </summary>
        [DataMember(Name = "violations")]
        public ViolationEntry[] Violations { get; set; }

        /// <summary>
        /// The total amount of xp this user has built as an ATC
        /// </summary>
        [DataMember(Name = "totalXP")]
        public int TotalXP { get; set; }

        /// <summary>
        /// Number of atc operations this user has served
        /// </summary>
        [DataMember(Name = "atcOperations")]
        public int ATCOperations { get; set; }

        /// <summary>
        /// The ATC rank of the user in the community at large
        /// </summary>
        [DataMember(Name = "atcRank")]
        public int? ATCRank { get; set; }
    }

    /// <summary>
    /// Date is kept as the raw string from the service and is never parsed here, so its format is
    /// not checked.
    /// </summary>
    [DataContract]
    public class ViolationEntry
    {
        /// <summary>
        /// The violation type for this entry
        /// </summary>
        [DataMember(Name = "type")]
        public double Type { get; set; }

        /// <summary>
        /// The date the violation was made
        /// </summary>
        [DataMember(Name = "date")]
        public string Date { get; set; }
    }

    /// <summary>
    /// Unlike ViolationEntry, this type uses the key "creationTime" for its date, and its Type is a
    /// short rather than a double.
    /// </summary>
    [DataContract]
    public class ReportEntry
    {
        /// <summary>
        /// The report type for this entry
        /// </summary>
        [DataMember(Name = "type")]
        public short Type { get; set; }

        /// <summary>
        /// The date the report was made
        /// </summary>
        [DataMember(Name = "creationTime")]
        public string CreationTime { get; set; }

        /// <summary>
        /// Description of the report
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}
