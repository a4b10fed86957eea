/*
 * Reports that the aircraft is holding short of a runway. The options come only from
 * GetRunwayOptions for the receiver, and ToString places the first selection after "holding
 * short".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    [ProtoContract]
    public class UnicomHoldingShortMessage : ATCMessage
    {
        
        public UnicomHoldingShortMessage()
        {
            Label = "Hold Short";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            var heldShortVariants = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);
            MessageOptions.AddRange(heldShortVariants);
        }
        
        public override string ToString(bool synth)
        {
            // Index 0 must exist, so the text can only be built once a runway option has been
            // selected.
            return string.Format("{0}, {1}, holding short {2}", Receiver.ToString(synth), Emitter.ToString(synth), SelectedOptions[0].ToString(synth));
        }
    }
}
