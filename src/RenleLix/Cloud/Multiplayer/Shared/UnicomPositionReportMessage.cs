/*
 * Lets an airborne aircraft report on Unicom which traffic-pattern leg it is on, choosing a leg
 * and then a runway. UpdateMessageOptions builds the seven leg options, each with the same runway
 * list as children, and both text forms read the first two selections as leg then runway. After
 * sending, MessageSent moves the emitter's flight strip to the next leg. It works from the leg
 * already stored on the strip, not from the leg chosen in this message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    [ProtoContract]

    public class UnicomPositionReportMessage : ATCMessage
    {
    
        public UnicomPositionReportMessage()
        {
            Label = "Report Position";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;
        
        /// <summary>
        /// After sending, the emitter's flight strip advances to the next leg of the pattern:
        /// crosswind to downwind, downwind to base, base to final, and final to Unknown.
        /// </summary>
        public override void MessageSent()
        {
           // The strip is looked up by the emitter, the aircraft making the report. With no strip,
           // or no PatternPosition entry on it, the strip is left unchanged.
           var sendee = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
           string currentstage = string.Empty;
           if (sendee != null && sendee.State.TryGetValue(EntityState.PatternPosition, out currentstage)) {
                // Enum.Parse throws if the stored string does not name a PatternStage member.
                var ps = (PatternStage)Enum.Parse(typeof(PatternStage), currentstage);
                // Any stage not listed in the switch, including Unknown, becomes Final.
                var applied = PatternStage.Final;

                switch (ps) {
                    case PatternStage.Final:
                        applied = PatternStage.Unknown;
                        break;
                     case PatternStage.LeftBase:
                        applied = PatternStage.Final;
                        break;
                     case PatternStage.RightBase:
                        applied = PatternStage.Final;
                        break;
                    case PatternStage.RightDownwind:
                        applied = PatternStage.RightBase;
                        break;
                    case PatternStage.LeftDownwind:
                        applied = PatternStage.LeftBase;
                        break;
                    case PatternStage.RightCrosswind:
                        applied = PatternStage.RightDownwind;
                        break;
                    case PatternStage.LeftCrosswind:
                        applied = PatternStage.LeftDownwind;
                        break;
                }
                // The stage is stored by its enum name so the next report can parse it back. For
                // example, a strip holding "LeftDownwind" is rewritten as "LeftBase".
                sendee.State[EntityState.PatternPosition] = applied.ToString();
           }

        }
            
        public override void UpdateMessageOptions()
        {

            // The runway options come from the receiver, and this one list object is the Children
            // of every leg option below.
            var heldShortVariants = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);

            // Each position option carries runway children, so index 0 is the position and index 1
            // is the runway.
            var outerClass = new List<MessageOption>
            {
                new MessageOption { MessageGroup=EntityState.PatternPosition, Label = "Left Downwind", Code = PatternStage.LeftDownwind.ToString(), Children = heldShortVariants },
                new MessageOption { MessageGroup=EntityState.PatternPosition, Label = "Left Base", Code = PatternStage.LeftBase.ToString(), Children = heldShortVariants },
                new MessageOption { MessageGroup=EntityState.PatternPosition, Label = "Right Downwind", Code = PatternStage.RightDownwind.ToString(), Children = heldShortVariants },
                new MessageOption { MessageGroup=EntityState.PatternPosition, Label = "Right Base", Code = PatternStage.RightBase.ToString(), Children = heldShortVariants },
                new MessageOption { MessageGroup=EntityState.PatternPosition, Label = "Final", Code = PatternStage.Final.ToString(), Children = heldShortVariants },
                new MessageOption { MessageGroup=EntityState.PatternPosition, Label = "Left Crosswind", Code = PatternStage.LeftCrosswind.ToString() , Children = heldShortVariants},
                new MessageOption { MessageGroup=EntityState.PatternPosition, Label = "Right Crosswind", Code = PatternStage.RightCrosswind.ToString() , Children = heldShortVariants}
            };
            // The options are appended, so any entries already in MessageOptions stay ahead of
            // them.
            MessageOptions.AddRange(outerClass);
        }

        public override string ToString(bool synth)
        {
            // Both selections must exist. A report with only a leg selected fails at
            // SelectedOptions[1] instead of producing partial text.
            return String.Format("{0}, {1} is on {2}, {3}", Receiver.ToString(synth), Emitter.ToString(synth), SelectedOptions[0].ToString(synth), SelectedOptions[1].ToString(synth));
        }

        /// <summary>
        /// This uses full synthesizable names rather than ToString(true).
        /// </summary>
        public override string SynthetizableString
        {
            get
            {
                // This reads the same two selections as ToString, so it has the same need for both
                // a leg and a runway.
                return string.Format("{0}, {1} is on {2}, {3}", Receiver.FullSynthetizableName, Emitter.FullSynthetizableName, SelectedOptions[0].SynthetizableString, SelectedOptions[1].SynthetizableString);
            }
        }
    }
}
