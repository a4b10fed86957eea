/*
 * Builds an airborne aircraft's position report to the tower. Pattern stages sit at the top of the
 * option tree, and each stage leads to runway options built with the landing-type choices passed
 * in. One runway list is shared beneath every stage. ToString reads the chosen path back by
 * position and adds full-stop or touch-and-go wording only when the last pick is a landing type.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftPositionReportRequest : ATCMessage
    {
        public AircraftPositionReportRequest()
        {
            Label = "Report Position";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        public override void UpdateMessageOptions()
        {
            // Send has no group or code, so picking it leaves the report without landing wording.
            // The other two are tagged LandingType and use the enum name as their code.
            var landingType = new List<MessageOption>()
            {
                new MessageOption
                {
                    Label = "Send"
                },
                new MessageOption
                {
                    Label = "Touch & Go",
                    MessageGroup = EntityState.LandingType,
                    Code = LandingType.Option.ToString()
                },
                new MessageOption
                {
                    Label = "Full Stop",
                    MessageGroup = EntityState.LandingType,
                    Code = LandingType.Landing.ToString()
                }
            };

            // Runways come from the receiving entity, and the landing-type list is passed in as
            // the choices offered after a runway.
            var runways = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity, landingType);

            // Every returned runway option is retagged Unknown. Because this one list is reused as
            // Children for all five stages, the retagging applies under each stage.
            runways.ForEach(x => x.MessageGroup = EntityState.Unknown);

            var directions = new List<MessageOption>()
            {
                new MessageOption
                {
                    MessageGroup = EntityState.PatternEntry,
                    Label = "Right Downwind",
                    Children = runways,
                    Code = PatternStage.RightDownwind.ToString()
                },
                new MessageOption
                {
                    MessageGroup = EntityState.PatternEntry,
                    Label = "Left Downwind",
                    Children = runways,
                    Code = PatternStage.LeftDownwind.ToString()
                },
                new MessageOption
                {
                    MessageGroup = EntityState.PatternEntry,
                    Label = "Right Base",
                    Children = runways,
                    Code = PatternStage.RightBase.ToString()
                },
                new MessageOption
                {
                    MessageGroup = EntityState.PatternEntry,
                    Label = "Left Base",
                    Children = runways,
                    Code = PatternStage.LeftBase.ToString()
                },
                new MessageOption
                {
                    MessageGroup = EntityState.PatternEntry,
                    Label = "Final",
                    Children = runways,
                    Code = PatternStage.Final.ToString()
                }
            };

            MessageOptions.AddRange(directions);
        }

        public override string ToString(bool synth)
        {
            var pos = string.Empty;
            // Index 0 is the stage picked at the top level and index 1 is the pick below it. The
            // sentence puts the stage first, e.g. "<emitter>, is on <stage> <runway>, touch and
            // go".
            var typ = SelectedOptions[1];
            var step = SelectedOptions[0];

            var lt = SelectedOptions.Last();

            var landingInformation = string.Empty;

            // Only a landing-type pick adds wording: the Landing code gives "full stop", and any
            // other code in that group gives "touch and go".
            if (lt.MessageGroup == EntityState.LandingType)
            {
                if (lt.Code == LandingType.Landing.ToString())
                {
                    landingInformation = ", full stop";
                }
                else
                {
                    landingInformation = ", touch and go";
                }
            }

            return $"{Emitter.ToString(synth)}, is on {step.ToString(synth)} {typ.ToString(synth)}{landingInformation}";
        }
    }
}
