/*
 * Asks any controller position, from clearance to center, for the aircraft's intentions, with a
 * single Confirm? option and a fixed short name for the strip.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    [MessageMetadata(targets: new[] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center, ATCEntityType.Clearance, ATCEntityType.Ground,ATCEntityType.Tower})]
    public class SayIntentionsRequest : ATCMessage
    {


        public SayIntentionsRequest() : base()
        {
            Label = "Ask for Intentions";
        }

        public override void UpdateMessageOptions()
        {
            // This option carries no Code or MessageGroup, unlike the options built by the other
            // messages here.
            MessageOptions.Add(new MessageOption()
            {
                Label = "Confirm?",
            });
            base.UpdateMessageOptions();
        }
        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, say intentions";
        }
        public override string GetShortcutName()
        {
            return "Say Intentions";
        }
    }
}
