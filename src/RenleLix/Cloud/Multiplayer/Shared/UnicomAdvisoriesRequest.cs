/*
 * Announces an inbound aircraft and asks the Unicom receiver for traffic advisories. No options
 * are added, so the text depends only on the receiver and the emitter.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    [ProtoContract]
    public class UnicomAdvisoriesRequest : ATCMessage
    {
        public UnicomAdvisoriesRequest()
        {
            Label = "Request Traffic Advisories";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        public override void UpdateMessageOptions()
        {
        }

        public override string ToString(bool synth)
        {
            return string.Format("{0}, {1} is inbound, request traffic advisories", Receiver.ToString(synth), Emitter.ToString(synth));
        }
    }
}
