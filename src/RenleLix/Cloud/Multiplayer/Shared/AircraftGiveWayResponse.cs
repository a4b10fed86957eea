/*
 * Aircraft readback of a Ground give-way instruction, registered as a reply to
 * GroundGiveWayRequest and flagged as an acknowledgement.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftGiveWayResponse : ATCMessage
    {
        public AircraftGiveWayResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(GroundGiveWayRequest));
        }

        public override bool IsAcknowledge => true;

        public override string ToString(bool synth)
        {
            // Two parent options mean the controller picked "Aircraft exiting runway" and then a
            // runway, so index 1 is that runway. Any other choice is read back generically.
            if (ParentMessageOptions.Count == 2)
            {
                return $"Give way to aircraft exiting {ParentMessageOptions[1].ToString(synth)}, {Emitter.ToString(synth)}";
            }
            else
            {
                return $"Give way to aircraft, {Emitter.ToString(synth)}";
            }
        }
    }
}
