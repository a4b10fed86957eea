/*
 * Produces an aircraft's acknowledgement readback to a tower request to circle for spacing, and is
 * registered as a reply to TowerRequestCircleForSpacingRequest.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftCircleForSpacingResponse : ATCMessage
    {
        public AircraftCircleForSpacingResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(TowerRequestCircleForSpacingRequest));
        }

        public override string ToString(bool synth)
        {
            // The phrase leads with the parent's first option, lower-cased; text meant for speech
            // splits the number as "3 60".
            return
                $"Making a {ParentMessageOptions[0].ToString(synth).ToLower()} {(synth ? "3 60" : "360")}, {Emitter.ToString(synth)}";
        }

        public override bool IsAcknowledge => true;
    }
}
