/*
 * Renders an aircraft's acknowledgement readback to a tower pattern instruction, choosing the
 * phrase by how many options the parent PatternInstructionRequest carried. With one option, a
 * numeric traffic code maps to a fixed phrase. With three, the parent's own option texts are
 * echoed, with a cancel-landing prefix in the go case. With any other count, a pattern stage is
 * read from the fifth option and turned into a behind-the-traffic phrase. Every branch ends with
 * the emitter's text.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftPatternInstructionResponse : ATCMessage
    {
        public AircraftPatternInstructionResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(PatternInstructionRequest));
        }

        public override bool IsAcknowledge => true;

        public override string ToString(bool synth)
        {
            // In the single-option form the code must be a decimal integer, because int.Parse
            // throws FormatException otherwise. A code that matches none of the cases leaves part
            // empty, and the result is just ", <emitter>".
            if (ParentMessageOptions.Count == 1)
            {
                var parentMessageOption = ParentMessageOptions[0];

                var part = string.Empty;

                switch (int.Parse(parentMessageOption.Code))
                {
                    case (int)ExpectedTrafficResponse.FlyRightBase:
                        part = "You'll call my base";
                        break;
                    case (int)ExpectedTrafficResponse.ContinueInbound:
                        part = "Continuing inbound";
                        break;
                    case (int)ExpectedTrafficResponse.OrbitRight:
                        part = "Extending downwind";
                        break;
                    case (int)ExpectedTrafficResponse.OrbitLeft:
                        part = "Extending upwind";
                        break;
                    case (int)ExpectedTrafficResponse.FlyCrosswind:
                        part = "Turning crosswind";
                        break;
                    case (int)ExpectedTrafficResponse.FlyBase:
                        part = "Turning base";
                        break;
                    case (int)ExpectedTrafficResponse.Descend3000:
                        part = "Descending to pattern altitude";
                        break;
                }

                return $"{part.ToLower()}, {Emitter.ToString(synth)}";
            }

            // In the three-option form, index 0 is compared with the stage's integer value as
            // text. A code stored as the enum name would therefore not match and would fall
            // through to the last branch.
            if (ParentMessageOptions.Count == 3)
            {
                var part = string.Empty;

                // The final and go branches both read index 1 before index 2; only the go branch
                // adds the cancel-landing phrase in front.
                if (ParentMessageOptions[0].Code == ((int)PatternStage.Final).ToString())
                {
                    var patternBehind = ParentMessageOptions[2];

                    var followingApproach = ParentMessageOptions[1];

                    return $"{followingApproach.ToString(synth)}, {patternBehind.ToString(synth)}, {Emitter.ToString(synth)}";
                }
                else if (ParentMessageOptions[0].Code == ((int)PatternStage.Go).ToString())
                {
                    var patternBehind = ParentMessageOptions[2];

                    var followingApproach = ParentMessageOptions[1];

                    return $"Cancel landing clearance, {followingApproach.ToString(synth)}, {patternBehind.ToString(synth)}, {Emitter.ToString(synth)}";
                }
                else
                {
                    // Any other stage joins index 0 and index 1 with a space rather than a comma.
                    var followingApproach = ParentMessageOptions[1];

                    var patternBehind = ParentMessageOptions[0];
                    return $"{patternBehind.ToString(synth)} {followingApproach.ToString(synth)}, {Emitter.ToString(synth)}";
                }
            }
            else
            {
                // Every count other than one or three lands here and needs at least five options,
                // since index 4 is read. Enum.Parse accepts either the stage name or its numeric
                // text, and a stage outside the five listed leaves part empty.
                var part = string.Empty;

                switch ((PatternStage)PatternStage.Parse(typeof(PatternStage), ParentMessageOptions[4].Code))
                {
                    case PatternStage.RightDownwind:
                        part = "behind the traffic on right downwind";
                        break;
                    case PatternStage.LeftDownwind:
                        part = "behind the traffic on left downwind";
                        break;
                    case PatternStage.RightBase:
                        part = "behind the traffic on right base";
                        break;
                    case PatternStage.LeftBase:
                        part = "behind the traffic on left base";
                        break;
                    case PatternStage.Final:
                        part = "behind the traffic on final";
                        break;
                }

                // The output is index 0, index 1, the behind-traffic phrase and then the emitter,
                // all separated by commas.
                return
                    $"{ParentMessageOptions[0].ToString(synth)}, {ParentMessageOptions[1].ToString(synth)}, {part.ToLower()}, {Emitter.ToString(synth)}";
            }

        }
    }
}
