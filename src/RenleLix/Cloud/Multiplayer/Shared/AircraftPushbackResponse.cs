/*
 * Aircraft acknowledgement of a Ground pushback approval, linked to GroundPushbackResponse as its
 * parent and rendered as "Pushback approved" followed by the emitter's text.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftPushbackResponse : ATCMessage
    {
        public AircraftPushbackResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(GroundPushbackResponse));
        }

        public override bool IsAcknowledge => true;

        public override string ToString(bool synth)
        {
            return $"Pushback approved, {Emitter.ToString(synth)}";
        }
    }
}
