/*
 * Models the pilot's acknowledgement of a tower go-around instruction from TowerGoAroundRequest.
 * Unlike the other aircraft reply classes in this set, it overrides Visibility to Airborne. Its
 * text ignores the parent options entirely and carries only the callsign.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftGoAroundResponse : ATCMessage
    {
        public AircraftGoAroundResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(TowerGoAroundRequest));
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override string ToString(bool synth)
        {
            return $"Going around, {Emitter.ToString(synth)}";
        }
    }
}
