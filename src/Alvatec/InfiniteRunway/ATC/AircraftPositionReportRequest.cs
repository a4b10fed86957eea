/*
 * Lets an airborne pilot report their position in the pattern to the tower. The option tree is
 * pattern leg, then runway, with extra follow-up entries passed in alongside the runways. ToString
 * reads the leg and runway by position. It then checks the group of the last selection to decide
 * whether to add a full-stop or touch-and-go suffix.
 */
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftPositionReportRequest : ATCMessage
    {
        public AircraftPositionReportRequest()
        {
            Label = "Report Position";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override void UpdateMessageOptions()
        {
            // Extra entries handed to GetRunwayOptions along with the runways. "Send" carries no
            // MessageGroup or Code, while the other two are tagged LandingType; ToString depends
            // on that tag.
            List<MessageOption> expediteList = new List<MessageOption>() {  new MessageOption() { Label = "Send" },
                                                                            new MessageOption() { Label = "Touch & Go", MessageGroup = EntityState.LandingType, Code = LandingType.Option.ToString() },
                                                                          new MessageOption() { Label = "Full Stop", MessageGroup = EntityState.LandingType, Code = LandingType.Landing.ToString()  }};


            var options = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity, expediteList);
            foreach (var option in options)
            {
                option.MessageGroup = EntityState.CurrentRunway;
            }

            // Every pattern leg shares the same runway list as its children, so SelectedOptions[0]
            // is the leg and SelectedOptions[1] is the runway.
            var positions = new List<MessageOption>() {
            new MessageOption() { MessageGroup = EntityState.PatternEntry, Label = "Right Downwind", Children = options, Code = PatternStage.RightDownwind.ToString()  },
            new MessageOption() { MessageGroup = EntityState.PatternEntry, Label = "Left Downwind", Children = options, Code = PatternStage.LeftDownwind.ToString() },
              new MessageOption() { MessageGroup = EntityState.PatternEntry, Label = "Right Base", Children = options, Code = PatternStage.RightBase.ToString()  },
            new MessageOption() { MessageGroup = EntityState.PatternEntry, Label = "Left Base", Children = options, Code = PatternStage.LeftBase.ToString()  },
            
            new MessageOption() { MessageGroup = EntityState.PatternEntry, Label = "Final", Children = options, Code = PatternStage.Final.ToString() }
            };

            MessageOptions.AddRange(positions);
        }

        public override string ToString(bool synth)
        {
            var runway = SelectedOptions[1];
            var position = SelectedOptions[0];
            // The last selection is checked by group, not by index. A report that stops at the
            // runway, or ends with "Send", gets no suffix, because its last entry is not in the
            // LandingType group.
            var transitionOption = SelectedOptions.Last();

            string regimeString = string.Empty;
            if (transitionOption.MessageGroup == EntityState.LandingType)
            {
                if (transitionOption.Code == LandingType.Landing.ToString())
                    regimeString = ", full stop";
                else
                    regimeString = ", touch and go";
            }
            // For example, Left Base, then a runway, then Full Stop gives "<callsign>, is on <leg>
            // <runway>, full stop".
            return $"{Emitter.ToString(synth)}, is on {position.ToString(synth)} {runway.ToString(synth)}{regimeString}";
        }
    }
}
