/*
 * Aircraft acknowledgement of a Ground or Tower hold-position instruction, linked to
 * GroundHoldPositionRequest as its parent and rendered as "Holding position" followed by the
 * emitter's text.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class AircraftHoldPositionResponse : ATCMessage
    {
        public AircraftHoldPositionResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(GroundHoldPositionRequest));
        }

        public override string ToString(bool synth)
        {
            return $"Holding position, {Emitter.ToString(synth)}";
        }

        public override bool IsAcknowledge => true;
    }
}
