/*
 * Lets a ground controller approve an aircraft's pushback, optionally naming a runway to expect.
 * The options are a "Send" entry followed by the emitter's runways. ToString and GetShortcutName
 * both look up the runway by its CurrentRunway group rather than by position.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class GroundPushbackResponse : ATCMessage
    {
        public GroundPushbackResponse()
        {
            Label = "Pushback Approved";

            ParentMessages.Add(typeof(AircraftPushbackRequest));
        }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();
            options.Add(new MessageOption()
            {
                Label = "Send",
                ShortcutText = "Send",
            });
            // Unlike the other runway lists here, these options are not retagged with
            // CurrentRunway in this method. The lookups below find a runway only if the options
            // already carry that group.
            options.AddRange(ATCUtilities.GetRunwayOptions(Emitter as ATCEntity));

            MessageOptions.AddRange(options);

            base.UpdateMessageOptions();
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Ground; }
        }
        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            return true;
        }

        public override string ToString(bool synth)
        {
            var second = string.Empty;

            // Picking "Send" leaves no CurrentRunway selection, so the "expect" clause is dropped.
            var selected = SelectedOptions.Where(x => x.MessageGroup == EntityState.CurrentRunway).FirstOrDefault();
 
            if (selected != null)
                second = $", expect {selected.ToString(synth)}";

            // The spoken form splits the word into "push back", while the written form keeps
            // "pushback".
            if (synth)
                return $"{Receiver.ToString(synth)}, push back approved{second}";
            else
                return $"{Receiver.ToString(synth)}, pushback approved{second}";


        }

        public override string GetShortcutName()
        {
            // A runway pick gives "Pushback" followed by the runway's ShortcutText; "Send" gives
            // plain "Pushback".
            var selected = SelectedOptions.Where(x => x.MessageGroup == EntityState.CurrentRunway).FirstOrDefault();

            if (selected != null)
                return $"Pushback {selected.ShortcutText}";

            return "Pushback";
        }
    }
}
