/*
 * Renders the aircraft's readback approving a transition, in answer to TowerTransitionResponse. It
 * quotes the parent's second option, so the parent needs at least two options.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftTransitionResponse : ATCMessage
    {
        public AircraftTransitionResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(TowerTransitionResponse));
        }

        public override string ToString(bool synth)
        {
            return $"Transition approved at {ParentMessageOptions[1].ToString(synth)}, {Emitter.ToString(synth)}";
        }
    }
}
