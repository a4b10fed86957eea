/*
 * Builds the pilot's readback for a PatternInstructionRequest and chooses the phrasing from how
 * many options the tower selected. One option is a status-report instruction mapped to fixed text.
 * Three options are a traffic report. Any other count is treated as a sequencing instruction whose
 * fifth option names the pattern leg of the traffic to follow.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftPatternInstructionResponse : ATCMessage
    {
        public AircraftPatternInstructionResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(PatternInstructionRequest));

        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        public override string ToString(bool synth)
        {
           
            var executeIfInstruction = string.Empty;
          

            // With a single option, its Code holds the integer value of a
            // PatternStatusReport.StatusReport member.
            if (ParentMessageOptions.Count == 1) // we have a status report instruction
            {
                var mainInstruction = ParentMessageOptions[0];

                executeIfInstruction = string.Empty;

                // int.Parse throws on a non-numeric code. A number with no matching case leaves
                // the text empty, so the readback begins with ", " before the callsign.
                switch (int.Parse(mainInstruction.Code))
                {
                    case (int)PatternStatusReport.StatusReport.AskCallBase:
                        executeIfInstruction = "You'll call my base";
                        break;
                    case (int)PatternStatusReport.StatusReport.AskCallFinal:
                        executeIfInstruction = "Continuing inbound";
                        break;
                    case (int)PatternStatusReport.StatusReport.AskCallRightDownWind:
                        executeIfInstruction = "Extending downwind";
                        break;
                    case (int)PatternStatusReport.StatusReport.AskCallUpWind:
                        executeIfInstruction = "Extending upwind";
                        break;
                    case (int)PatternStatusReport.StatusReport.AskCallUpCrossWind:
                        executeIfInstruction = "Turning crosswind";
                        break;
                    case (int)PatternStatusReport.StatusReport.AskCallLeftBase:
                        executeIfInstruction = "Turning base";
                        break;
                    case (int)PatternStatusReport.StatusReport.AskCallPatternAltitude:
                        executeIfInstruction = "Descending to pattern altitude";
                        break;
                }
             
                // The text is lowercased, so for example AskCallBase reads "you'll call my base,
                // <callsign>".
                return $"{executeIfInstruction.ToLower()}, {Emitter.ToString(synth)}";
          
            }
            else if (ParentMessageOptions.Count == 3) 
            {
                // The enum member is compared through its integer value converted to a string. For
                // this report and the cancel-landing-clearance one below, option 1 is read before
                // option 2.
                if (ParentMessageOptions[0].Code == ((int)PatternTrafficReport.TrafficReport.RepeatTheNumbers).ToString())
                {
                    var instruction = ParentMessageOptions[2];
                    var instruction2 = ParentMessageOptions[1];

                    return $"{instruction2.ToString(synth)}, {instruction.ToString(synth)}, {Emitter.ToString(synth)}";
                }
                else if (ParentMessageOptions[0].Code == ((int)PatternTrafficReport.TrafficReport.CancelLandingClranceForIn).ToString())
                {
                    var instruction = ParentMessageOptions[2];
                    var instruction2 = ParentMessageOptions[1];

                    // Same order as the branch above, with "Cancel landing clearance" spoken
                    // first.
                    return $"Cancel landing clearance, {instruction2.ToString(synth)}, {instruction.ToString(synth)}, {Emitter.ToString(synth)}";
                }
                else
                {
                    // Any other traffic report reads option 0 and then option 1, separated by a
                    // space, and does not speak option 2.
                    var instruction = ParentMessageOptions[1];
                    var instruction2 = ParentMessageOptions[0];

                    return $"{instruction2.ToString(synth)} {instruction.ToString(synth)}, {Emitter.ToString(synth)}";

                }
            }
            else
            {
                var modifier = string.Empty;
                // This branch needs at least five options. Enum.Parse throws if the fifth Code is
                // neither a PatternStage name nor a number.
                switch ((PatternStage)System.Enum.Parse(typeof(PatternStage), ParentMessageOptions[4].Code))
                {
                    case PatternStage.RightDownwind:
                        modifier = "behind the traffic on right downwind";
                        break;
                    case PatternStage.LeftDownwind:
                        modifier = "behind the traffic on left downwind";
                        break;
                    case PatternStage.RightBase:
                        modifier = "behind the traffic on right base";
                        break;
                    case PatternStage.LeftBase:
                        modifier = "behind the traffic on left base";
                        break;
                    case PatternStage.Final:
                        modifier = "behind the traffic on final";
                        break;
                    // Any other stage leaves the modifier empty, so the readback has an empty slot
                    // between two commas.
                    default:
                        break;
                }

                // Reads options 0 and 1, then the modifier. For example, stage LeftBase gives
                // "<opt0>, <opt1>, behind the traffic on left base, <callsign>", and options 2 and
                // 3 are not spoken.
                return $"{ParentMessageOptions[0].ToString(synth)}, {ParentMessageOptions[1].ToString(synth)}, {modifier.ToLower()}, {Emitter.ToString(synth)}";
            }
        }
    }
}
