/*
 * Protobuf message that carries a turn direction and an altitude change as fields 1 and 2, and
 * always reports itself as an acknowledgement.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center })]
    [ProtoContract()]
    public class AircraftApproachResponse : ATCMessage
	{
        [ProtoMember(1)]
        public TurnDirection Direction { set; private get; }
        [ProtoMember(2)]
        public AltitudeChange Climb { set; private get; }

        public AircraftApproachResponse()
            : base()
        {
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        // Empty, with no call to base.Sending, so the base send step does not run for this type.
        public override void Sending()
        {
        }
    }
}
