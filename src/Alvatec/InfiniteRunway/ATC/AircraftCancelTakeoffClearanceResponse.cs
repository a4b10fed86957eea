/*
 * Models the pilot's "Wilco" acknowledgement of a tower request to cancel takeoff clearance. The
 * spoken text carries only the callsign, and IsAcknowledge marks the message as an
 * acknowledgement.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftCancelTakeoffClearanceResponse : ATCMessage
    {
        public AircraftCancelTakeoffClearanceResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(TowerCancelTakeoffClearanceRequest));
        }

        public override string ToString(bool synth)
        {
            var parentMsg0 = ParentMessageOptions[0];

            return $"Wilco, {Emitter.ToString(synth)}";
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
