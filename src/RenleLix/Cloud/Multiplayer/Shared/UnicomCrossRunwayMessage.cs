/*
 * Reports a runway crossing to Unicom. The receiver's runway list is the only set of options, and
 * ToString speaks the first selection after "crossing".
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    [ProtoContract]
    public class UnicomCrossRunwayMessage : ATCMessage
    {
        public UnicomCrossRunwayMessage()
        {
            Label = "Cross Runway";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            // No extra list is passed, so only what GetRunwayOptions builds from the receiver is
            // offered.
            var heldShortVariants = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);
            MessageOptions.AddRange(heldShortVariants);
        }
        
        public override string ToString(bool synth)
        {
            return string.Format("{0}, {1}, crossing {2}", Receiver.ToString(synth), Emitter.ToString(synth), SelectedOptions[0].ToString(synth));
        }
    }
}
