/*
 * Announces taxiing to Unicom. The receiver's runway list is offered, and ToString names the first
 * selection after "taxiing to".
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    [ProtoContract]
    public class UnicomTaxiMessage : ATCMessage
    {
        
        public UnicomTaxiMessage()
        {
            Label = "Taxi";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            // Called with no extra option list, so the runway list is offered just as
            // GetRunwayOptions builds it.
            var options = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);
            MessageOptions.AddRange(options);
        }
        
        public override string ToString(bool synth)
        {
            return string.Format("{0}, {1}, taxiing to {2}", Receiver.ToString(synth), Emitter.ToString(synth), SelectedOptions[0].ToString(synth));
        }
    }
}
