/*
 * Ground or Tower clearance to cross a runway, given in reply to an AircraftCrossingRequest. The
 * controller picks a runway, then Send or Expedite, or instead tells the aircraft it was already
 * cleared. AircraftCrossRunwayResponse looks for the AlreadyInstructed code to answer with a plain
 * acknowledgement.
 */
using System.Collections.Generic;
using RenleLix.Cloud.Models.DataTransfer;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class GroundCrossRunwayRequest : ATCMessage
    {
        /// <summary>
        /// Option codes kept as strings. AlreadyInstructed is also read by
        /// AircraftCrossRunwayResponse.
        /// </summary>
        public const string Expedite  = "0x4";
        public const string AlreadyInstructed = "0x5";
        
        public GroundCrossRunwayRequest()
        {
            Label = "Cross Runway...";
            ParentMessages.Add(typeof(AircraftCrossingRequest));
        }

        /// <summary>
        /// Offered regardless of the strip or the last received message.
        /// </summary>
        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            return true;
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            var expediteOption = new List<MessageOption>();
            expediteOption.Add(new MessageOption { Label = "Send" });
            expediteOption.Add(new MessageOption
                { Label = "Expedite", Code = Expedite, FullString = "please expedite" });

            // Runways come from the emitter, the controller, with the Send and Expedite list
            // passed as the second argument.
            var options = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity, expediteOption);

            foreach (var opt in options)
            {
                opt.MessageGroup = EntityState.RunwayCrossingResponse;
            }

            // This option is added after the tagging loop, so it carries no RunwayCrossingResponse
            // group.
            options.Add(new MessageOption
            {
                Label = "Already cleared to cross",
                Code = AlreadyInstructed,
                FullString = "you were already instructed to cross the runway",
                ShortcutText = "Alrd Clrd to Crss"
            });

            MessageOptions.AddRange(options);
        }

        public override string ToString(bool synth)
        {
            var sb = string.Empty;

            // With AlreadyInstructed chosen, the option's own text is the whole instruction and no
            // runway is named.
            if (SelectedOptions[0].Code == AlreadyInstructed)
            {
                return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth)}";
            }

            // Index 1 is the follow-up chosen under the runway. Only Expedite adds text, giving
            // "<receiver>, cross <runway>, <expedite text>".
            if (SelectedOptions.Count > 1 && SelectedOptions[1] != null && SelectedOptions[1].Code == Expedite)
            {
                sb = $", {SelectedOptions[1].ToString(synth)}";
            }

            return $"{Receiver.ToString(synth)}, cross {SelectedOptions[0].ToString(synth)}{sb}";
        }

        public override string GetShortcutName()
        {
            var opt = SelectedOptions[0];
            return $"Cross {opt.Label}";
        }
    }
}
