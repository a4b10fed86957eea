/*
 * Describes one reason a user can be reported for: its text, the facilities it applies to and a
 * numeric report type. ToString adds a severity suffix derived from that type.
 */
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Reason a user can be reported for
    /// </summary>
    [DataContract]
    public class ReportReason
    {
        #region Properties

        [DataMember]
        public string Reason { get; set; }

        [DataMember]
        public string[] Facilities { get; set; }

        /// <summary>
        /// Cast to DisciplinaryActionType when the reason is displayed.
        /// </summary>
        [DataMember]
        public int ReportType { get; set; }

        /// <summary>
        /// Gets or sets the facility types
        /// </summary>
        public ATCEntityType[] FacilityTypes { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Gets report complaint title for user
        /// </summary>
        public override string ToString()
        {
            // Each known level appends its tag after a dash, so Level2 gives '<reason> -  (Level
            // 2)'; any other value returns the reason alone.
            switch((DisciplinaryActionType)this.ReportType)
            {
                case DisciplinaryActionType.Level3:
                    return string.Format("{0} - {1}", Reason, " (Level 3)");
                case DisciplinaryActionType.Level2:
                    return string.Format("{0} - {1}", Reason, " (Level 2)");
                case DisciplinaryActionType.Level1:
                    return string.Format("{0} - {1}", Reason, " (Level 1)");
                case DisciplinaryActionType.Level0:
                    return string.Format("{0} - {1}", Reason, " (Disc.)");

                default:
                    return Reason;
                    
            }
        }

        #endregion
    }
}
