/*
 * Renders an aircraft's acknowledgement readback to a TowerSequencingRequest. It echoes the
 * parent's first option and turns the pattern stage in the parent's second option into a
 * behind-the-traffic phrase.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftSequencingResponse : ATCMessage
    {
        public AircraftSequencingResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(TowerSequencingRequest));
        }

        public override bool IsAcknowledge => true;

        public override string ToString(bool synth)
        {
            var part = string.Empty;

            // The stage code may be the enum name or its number, since Enum.Parse accepts both. A
            // stage outside the five cases leaves part empty, which produces an empty segment
            // between two commas, e.g. "<option 0>, , <emitter>".
            switch ((PatternStage)PatternStage.Parse(typeof(PatternStage), ParentMessageOptions[1].Code))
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

            var patternBehind = ParentMessageOptions[1];

            return
                $"{ParentMessageOptions[0].ToString(synth)}, {part}, {Emitter.ToString(synth)}";
        }
    }
}
