/*
 * Ground instruction to give way, either to traffic exiting a runway (with a runway choice) or to
 * traffic on the left, on the right or ahead. ToString uses the depth of the selection to pick the
 * phrasing. AircraftGiveWayResponse applies the same two-option test in its readback.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class GroundGiveWayRequest : ATCMessage
    {
        public GroundGiveWayRequest()
        {
            Label = "Give way to...";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            // Runways come from the emitter, the controller, and are grouped as GiveWayToRunway.
            var specificRunways = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity);

            foreach (var opt in specificRunways)
            {
                opt.MessageGroup = EntityState.GiveWayToRunway;
            }

            var options = new List<MessageOption>();
            options.Add(new MessageOption
                {Label = "Aircraft exiting runway", Children = specificRunways});
            options.Add(new MessageOption
                {Label = "Aircraft on your left"});
            options.Add(new MessageOption
                {Label = "Aircraft on your right"});
            options.Add(new MessageOption
                {Label = "Aircraft ahead"});

            MessageOptions.AddRange(options);
        }

        public override string ToString(bool synth)
        {
            // Two selections mean the exiting-runway branch, with its runway at index 1. Otherwise
            // the single option's text is lower-cased to fit mid-sentence.
            if (SelectedOptions.Count == 2)
            {
                return
                    $"{Receiver.ToString(synth)}, give way to aircraft exiting {SelectedOptions[1].ToString(synth)}";
            }
            else
            {
                return
                    $"{Receiver.ToString(synth)}, give way to {SelectedOptions[0].ToString(synth).ToLower()}";
            }
        }
    }
}
