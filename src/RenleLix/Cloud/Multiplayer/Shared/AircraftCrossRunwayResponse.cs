/*
 * Aircraft readback of a Ground or Tower runway-crossing clearance, registered as a reply to
 * GroundCrossRunwayRequest and flagged as an acknowledgement.
 */
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class AircraftCrossRunwayResponse : ATCMessage
    {
        public AircraftCrossRunwayResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(GroundCrossRunwayRequest));
        }

        public override string ToString(bool synth)
        {
            // If the controller's chosen options contain the AlreadyInstructed code, the reply is
            // a plain "Roger". Otherwise the first parent option, the runway, is read back.
            if (ParentMessageOptions.Where(x => x.Code == GroundCrossRunwayRequest.AlreadyInstructed).FirstOrDefault() !=
                null)
            {
                return $"Roger, {Emitter.ToString(synth)}";
            }
            else
            {
                return $"Crossing {ParentMessageOptions[0].ToString(synth)}, {Emitter.ToString(synth)}";
            }
        }

        public override bool IsAcknowledge => true;
    }
}
