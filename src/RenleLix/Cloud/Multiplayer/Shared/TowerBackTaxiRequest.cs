/*
 * Builds the tower's back-taxi instruction to an aircraft on the ground. Runways come from the
 * emitting entity, built with a follow-on list of Send, Expedite, or one of two position
 * instructions that each lead on to Send or Expedite. ToString reads the position from the second
 * pick and looks for Expedite anywhere in the selection.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class TowerBackTaxiRequest : ATCMessage
    {
        /// <summary>
        /// These option codes are shared between UpdateMessageOptions and ToString; Send has no
        /// code, so it matches none of them.
        /// </summary>
        public const string Taxiway = "1";
        public const string LineUpAndWait = "2";
        public const string Expedite = "3";

        public TowerBackTaxiRequest()
        {
            Label = "Back Taxi";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            var typeOptions = new List<MessageOption>
            {
                new MessageOption
                {
                    Label = "Send"
                },
                new MessageOption
                {
                    Label = "Expedite",
                    Code = Expedite
                }
            };

            var positionOptions = new List<MessageOption>();

            // Send and Expedite also appear directly in the follow-on list, so expedite can be
            // chosen without a position instruction.
            positionOptions.AddRange(typeOptions);

            positionOptions.Add(new MessageOption
            {
                Label = "Contact ground when off the runway",
                Code = Taxiway,
                Children = typeOptions
            });

            positionOptions.Add(new MessageOption
            {
                Label = "Line up and wait",
                Code = LineUpAndWait,
                Children = typeOptions
            });

            var runwayOptions = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity, positionOptions);

            MessageOptions.AddRange(runwayOptions);
        }

        public override string ToString(bool synthesizable)
        {
            // Expedite counts at either depth: straight after the runway or after a position
            // instruction.
            var expedite = SelectedOptions.Where(x => x.Code == Expedite).Any();
            // Index 1 is the pick after the runway; Send or Expedite there gives the plain
            // back-taxi text. For example, runway, then Line up and wait, then Expedite yields
            // "<receiver>, back taxi <runway>, line up and wait, please expedite".
            var positionOption = SelectedOptions[1].Code;
            var targetRunway = SelectedOptions[0];

            var result = string.Empty;

            if (positionOption == LineUpAndWait)
            {
                result =
                    $"{Receiver.ToString(synthesizable)}, back taxi {targetRunway.ToString(synthesizable)}, line up and wait";
            }
            else if (positionOption == Taxiway)
            {
                result =
                    $"{Receiver.ToString(synthesizable)}, back taxi {targetRunway.ToString(synthesizable)}, contact ground when off the runway";
            }
            else
            {
                result = $"{Receiver.ToString(synthesizable)}, back taxi {targetRunway.ToString(synthesizable)}";
            }

            if (expedite)
            {
                result += ", please expedite";
            }

            return result;
        }
    }
}
