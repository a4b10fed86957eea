/*
 * Builds a controller's refusal of entry, shown only for airborne traffic. UpdateMessageOptions
 * picks the reason options from the emitter's facility type. ToString and GetShortcutName then
 * read the option the controller selected.
 */
using System;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] {
        ATCEntityType.Tower,
        ATCEntityType.Center,
        ATCEntityType.Approach,
        ATCEntityType.Departure
    })]
    public class DenyEntryRequest : ATCMessage
    {
        #region Constructors

        public DenyEntryRequest()
        {
            // Message label
            this.Label = "Deny Entry";
        }

        #endregion 

        #region Properties

        public override MessageVisibilitySelection Visibility
        {
            get
            {
                return MessageVisibilitySelection.Airborne;
            }
        }

        #endregion

        #region Methods

        public override void UpdateMessageOptions()
        {
            // Is tower facility
            if (Emitter.Type == ATCEntityType.Tower)
            {
                // Airport full
                this.MessageOptions.Add(new MessageOption()
                {
                    Label = "Airport is full",
                    FullString = "Due to heavy traffic, airport is not accepting incoming airplanes at this time",
                    ShortcutText = "Airport Full"
                });

                // Event in progress
                this.MessageOptions.Add(new MessageOption()
                {
                    Label = "Event in Progress",
                    FullString = "An event is in progress, please contact approach for sequencing",
                    ShortcutText = "Event In Prog."
                });

                return;
            }

            // Other controllers
            if (Emitter.Type == ATCEntityType.Approach || Emitter.Type == ATCEntityType.Departure || Emitter.Type == ATCEntityType.Center)
            {
                // Airport full
                this.MessageOptions.Add(new MessageOption()
                {
                    Label = "Airport is full",
                    FullString = "Due to heavy traffic, destination airport is not accepting incoming traffic at this time",
                    ShortcutText = "Airport Full"
                });

                // Event in progress
                this.MessageOptions.Add(new MessageOption()
                {
                    Label = "Event in Progress",
                    FullString = "An event is in progress, expect delays",
                    ShortcutText = "Event In Prog."

                });
            }
        }

        public override string ToString(bool synth)
        {
            var option = this.SelectedOptions[0];
            // Both this and GetShortcutName index SelectedOptions[0], so a selection must exist;
            // the text is '<receiver>, <option text>'.
            return string.Format("{0}, {1}", Receiver.ToString(synth), SelectedOptions[0].ToString(synth));
        }

        public override string GetShortcutName()
        {
            // Returns the short label, for example 'Airport Full' for the first option.
            return this.SelectedOptions[0].ShortcutText;
        }

        #endregion
    }
}
