/*
 * Extends UserInfo with grade details, total XP, ATC operation count, rank and credits, read from
 * the "gradeDetails", "totalXP", "atcOperations", "atcRank" and "credits" keys, while two
 * violation dates are kept outside serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.Cloud
{
    /// <summary>
    /// This class is used to represent a user's info when they are authenticated.
    /// </summary>
    [DataContract]
    public class CurrentUserInfo : UserInfo
    {
        [DataMember(Name = "gradeDetails")]
        public GradeConfiguration GradeDetails { get; set; }

        [DataMember(Name = "totalXP")]
        public int TotalXP { get; set; }

        [DataMember(Name = "atcOperations")]
        public int ATCOperations { get; set; }

        /// <summary>
        /// Nullable, so a payload without a rank leaves it null rather than zero.
        /// </summary>
        [DataMember(Name = "atcRank")]
        public int? ATCRank { get; set; }

        [DataMember(Name = "credits")]
        public double Credits { get; set; }

        [IgnoreDataMember]
        public DateTime? LastLevel1ViolationDate { get; set; }

        [IgnoreDataMember]
        public DateTime? LastReportViolationDate { get; set; }
    }
}
