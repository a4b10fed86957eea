/*
 * Models the pilot's acknowledgement of the tower's reply to an inbound call
 * (TowerInboundResponse). It reads back the first two parent options joined by a space, then the
 * callsign, so the parent must carry at least two options.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftInboundResponse : ATCMessage
    {
        public AircraftInboundResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(TowerInboundResponse));
        }

        public override string ToString(bool synth)
        {
            MessageOption first = ParentMessageOptions[0];

            MessageOption second = ParentMessageOptions[1];
            
            return $"{first.ToString(synth)} {second.ToString(synth)}, {Emitter.ToString(synth)}";
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }
    }
}
