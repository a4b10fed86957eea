namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The popup that asks the controller to acknowledge a strip's reminder; it shows the strip's
    /// call sign and whether the reminder is due.
    /// </summary>
    public class AcknowledgePopup : TextBlock
    {
        /// <summary>
        /// The popup shown now, or null.
        /// </summary>
        public static AcknowledgePopup Popup { get; set; }

        public FlightProgressStrip Strip { get; set; }

        public void UpdateReminder()
        {
            Text = Strip.CallSign + (Strip.IsReminderTriggered ? ": reminder due" : Strip.IsReminderPending ? ": reminder soon" : string.Empty);
        }
    }
}
