/*
 * Supplies the ground controller's canned free-text messages. UpdateMessageOptions collects the
 * shared ATC-side items from the MiscMessageRequest base, plus eleven ground-specific lines, into
 * a local list. It then lets the base class fill its own options and appends the local list
 * afterward. The shortcut name is the chosen option's ShortcutText.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Ground)]
    public class GroundMiscMessageRequest : MiscMessageRequest
    {
        public GroundMiscMessageRequest()
        {
            Label = "Misc. Messages";

        }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();

            // AddATCSideMiscMessages fills the local list, so the shared items come before the
            // ground-specific lines below.
            AddATCSideMiscMessages(options);

            options.Add(new MessageOption() { Label = "Wait for Clearance", FullString = "Please wait for clearance before taxiing!", SynthetizableString = "Please wait for clearance before taxiing!", ShortcutText="Wait for Clearance" });
            // Some entries set only FullString, and only a few set ShortcutText. Picking one
            // without ShortcutText leaves the shortcut name at that property's default.
            options.Add(new MessageOption() { Label = "Wait clrnc bfr crssng RWY", FullString = "please wait for clearance before crossing the runway" });
            options.Add(new MessageOption() { Label = "Not Cleared on Runway", FullString = "You were not cleared to enter the runway, please exit the runway.", SynthetizableString= "You were not cleared to enter the runway, please exit the runway." });
            options.Add(new MessageOption() { Label = "Check ATIS ", FullString = "Check ATIS Frequency for Airfield Information", SynthetizableString= "Check ATIS Frequency for Airfield Information", ShortcutText= "Check ATIS" });
            options.Add(new MessageOption() { Label = "Not a taxiway", FullString = "This is not a taxiway", SynthetizableString= "This is not a taxiway" });
            options.Add(new MessageOption() { Label = "Taxi through grass", FullString = "Do not taxi through grass", SynthetizableString= "Do not taxi through grass" });
            options.Add(new MessageOption() { Label = "Don't cut in line", FullString = "Please do not cut in line", SynthetizableString= "Please do not cut in line" });
            options.Add(new MessageOption() { Label = "Maintain safe distance", FullString = "Maintain safe distance with aircraft ahead please" });
            options.Add(new MessageOption() { Label = "Check Runway", FullString = "Please check assigned runway", SynthetizableString= "Please check assigned runway" });
            options.Add(new MessageOption() { Label = "Duplicate Frequency change", FullString = "You were already instructed to change frequency", ShortcutText = "Freq Change Dpl." });
            options.Add(new MessageOption() { Label = "Amend FPL with SID", FullString = "Please amend flight plan to include ATC preferred Standard Instrument Departure", ShortcutText = "Amnd FPL SID" });

            // The base call comes before AddRange, so anything the base adds to MessageOptions
            // appears ahead of the local list.
            base.UpdateMessageOptions();
            MessageOptions.AddRange(options);
        }

        public override string GetShortcutName()
        {
            // Only the first selection is used, because each of these messages is a single choice.
            return SelectedOptions[0].ShortcutText;
        }
    }

}
