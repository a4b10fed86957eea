/*
 * Aircraft acknowledgement of a Ground hold-short instruction, linked to GroundHoldShortRequest,
 * that reads back the first option the controller chose as "Hold short of ..." followed by the
 * emitter's text.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftHoldShortForCrossingResponse : ATCMessage
    {
        public AircraftHoldShortForCrossingResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(GroundHoldShortRequest));
        }

        public override string ToString(bool synth)
        {
            return $"Hold short of {ParentMessageOptions[0].ToString(synth)}, {Emitter.ToString(synth)}";
        }
        public override bool IsAcknowledge => true;
    }
}
