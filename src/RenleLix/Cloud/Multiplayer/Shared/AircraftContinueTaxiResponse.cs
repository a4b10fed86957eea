/*
 * Aircraft readback of a Ground or Tower continue-taxi instruction: it is registered as a reply to
 * GroundContinueTaxiRequest, flagged as an acknowledgement, and rendered as "Continue taxi"
 * followed by the emitter's text.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class AircraftContinueTaxiResponse : ATCMessage
    {
        public AircraftContinueTaxiResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(GroundContinueTaxiRequest));
        }

        public override bool IsAcknowledge => true;

        public override string ToString(bool synth)
        {
            return $"Continue taxi, {Emitter.ToString(synth)}";
        }
    }
}
