/*
 * Builds the controller's 'say intentions' query for every controller position listed. It offers
 * one confirming option, always renders as the receiver's callsign followed by 'say intentions',
 * and uses a fixed shortcut label.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata (new ATCEntityType [] {
        ATCEntityType.Approach,
        ATCEntityType.Departure,
        ATCEntityType.Center,
        ATCEntityType.Clearance,
        ATCEntityType.Ground,
        ATCEntityType.Tower
    })]
    public class SayIntentionsRequest : ATCMessage
    {
        public SayIntentionsRequest()
        {
            Label = "Ask for Intentions";
        }

        public override void UpdateMessageOptions()
        {
            // The single option only confirms the send; ToString does not read it.
            MessageOptions.Add(new MessageOption()
            {
                Label = "Confirm?"
            });
            base.UpdateMessageOptions();
        }

        public override string ToString(bool synth)
        {
            return string.Format("{0}, say intentions", Receiver.ToString(synth));
        }

        public override string GetShortcutName()
        {
            return "Say Intentions";
        }
    }
}
