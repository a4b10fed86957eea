/*
 * Assembles the approach-side list of free-text controller messages. The shared ATC-side messages
 * come first, an expedite-altitude message is slotted among them, and approach-specific messages
 * follow at the end. GetShortcutName returns the short label of whichever message was picked.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] {
            ATCEntityType.Approach,
            ATCEntityType.Departure,
            ATCEntityType.Center})]
    public class ApproachMiscMessageRequest : MiscMessageRequest
    {
        public ApproachMiscMessageRequest()
        {
            Label = "Misc. Messages";
        }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();
            AddATCSideMiscMessages(options);
            // Insert at index 5 needs AddATCSideMiscMessages to have added at least five options;
            // with fewer, List.Insert throws ArgumentOutOfRangeException.
            options.Insert(5, new MessageOption()
            {
                Label = "Expedite Altitude Change",
                FullString = "Please expedite altitude change",
                SynthetizableString = "Please expedite altitude change",
                ShortcutText = "Exp. Alt"
            });
            // Options without ShortcutText leave it unset, and GetShortcutName returns that unset
            // value for them.
            options.Add(new MessageOption()
            {
                Label = "Expect FPL Deviation",
                FullString = "expect deviation from flight plan",
                SynthetizableString = "expect deviation from flight plan",
            });
            options.Add(new MessageOption()
            {
                Label = "Wrong Runway",
                FullString = "You're aligned with the wrong runway. Please check runway assignment.",
                SynthetizableString = "You're aligned with the wrong runway. Please check runway assignment.",
            });
            options.Add(new MessageOption()
            {
                Label = "Do not follow FPL",
                FullString = "disregard flight plan, please follow ATC instructions",
                ShortcutText = "Don't flw FPL",
            });
            options.Add(new MessageOption()
            {
                Label = "Altitude at discretion",
                FullString = "altitude at your discretion",
                ShortcutText = "Alt. Discr.",
            });
            options.Add(new MessageOption()
            {
                Label = "Request Add STAR to FPL",
                FullString = "Amend flight plan to include ATC preferred STAR at destination",
                ShortcutText = "Add STAR"
            });
            options.Add(new MessageOption()
            {
                Label = "Say Approach Request",
                FullString = "say approach request",
                ShortcutText = "Say Appr Req."
            });
            options.Add(new MessageOption()
            {
                Label = "Flight Following Rqst Not Req.",
                FullString = "flight following request not required after check in"
            });
            // The base call runs before the AddRange, so whatever it places in MessageOptions
            // comes ahead of this list.
            base.UpdateMessageOptions();
            MessageOptions.AddRange(options);
        }

        // Reads only SelectedOptions[0], since these messages are single-level choices with no
        // children.
        public override string GetShortcutName()
        {
            return SelectedOptions[0].ShortcutText;
        }
    }
}
