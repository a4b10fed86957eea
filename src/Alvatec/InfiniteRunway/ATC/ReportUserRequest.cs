/*
 * Builds a controller's report of a pilot, offered only when the controller may hard or soft
 * ghost. UpdateMessageOptions lists each ReportReason whose facility types include the emitter's
 * type, and each entry carries a shared two-entry confirmation submenu. Sending then turns the
 * selected option's code into GhostingTime before the base send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Report user request
    /// </summary>
    [MessageMetadata(new ATCEntityType[] {
        ATCEntityType.Approach,
        ATCEntityType.Center,
        ATCEntityType.Departure,
        ATCEntityType.Ground,
        ATCEntityType.Tower
    })]
    [ProtoContract]
    public class ReportUserRequest : ATCMessage
    {
        public enum ReportType
        {
            /// <summary>
            /// Session ghosting
            /// </summary>
            Session = 0,

            /// <summary>
            /// Report
            /// </summary>
            Report
        }

        public const string SoftGhost = "0";
        public const string Hard10Minutes = "10";
        public const string Hard60Minutes = "60";

        #region Constructors

        public ReportUserRequest()
        {
            // Message label
            Label = "Report User";
        }

        #endregion 

        #region Methods

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();

            var confirmationOptions = new List<MessageOption>()
            {
                new MessageOption() { Label = "Confirm that you warned the pilot several times please", Enabled = false },
                new MessageOption() { Label = "Confirm?" }
            };


            // Only can report if allowed to ghost
                if (ATCAviationDataManager.AviationDataManger.CanHardGhost || ATCAviationDataManager.AviationDataManger.CanSoftGhost )
            {
                    // ReportReasons is static and read as is, so it must be assigned, and every
                    // reason must have FacilityTypes set, before this runs.
                    foreach (var r in ReportReasons)
                    {
                        if (r.FacilityTypes.Contains(this.Emitter.Type))
                        {
                            // Feedback text maps report type 0 to Level 3, 1 to Level 2, 2 to
                            // Level 1 and 3 to Level 0; other values leave it empty. The code is
                            // the report type as text, so type 1 gives code "1".
                            string feedback = string.Empty;
                            if (r.ReportType == 1) feedback = "You have received a Level 2 Violation";
                            if (r.ReportType == 0) feedback = "You have received a Level 3 Violation";
                            if (r.ReportType == 2) feedback = "You have received a Level 1 Violation";
                            if (r.ReportType == 3) feedback = "You have received a Level 0 Violation";
                            string code = r.ReportType.ToString();
                            // Every option shares the same confirmationOptions list instance,
                            // whose first entry is disabled.
                            options.Add(new MessageOption() { Label = r.Reason, SynthetizableString = feedback, Code = code, Tag = r, Children = confirmationOptions });
                        }
                    }
            }

            // No permission, or no matching reason, leaves the list empty, so a single disabled
            // notice is shown instead.
            if (options.Count == 0)
            {
                // Insufficient ratings
                options.Add(new MessageOption() { Label = "Controller Rating Too Low to Report Users", Enabled = false });
            }

            this.MessageOptions.AddRange(options);
        }

        public override void Sending()
        {
            double parsed = 0;
            // A code that does not parse gives 0; code "1" gives 1.0. SelectedOptions[0] must
            // exist.
            double.TryParse(this.SelectedOptions[0].Code, out parsed);
            this.GhostingTime = parsed;

            base.Sending();
        }


        public override string ToString(bool synth)
        {
            // Produces no text in either mode.
            return string.Empty;
        }

        public double GhostingTime { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the reasons a user can be reported
        /// </summary>
        public static ReportReason[] ReportReasons { get; set; }

        #endregion
    }
}
