/*
 * Models the pilot's readback of a landing clearance. It is built from the three options the tower
 * selected in TowerClearToLandRequest: runway, wind and the call-base item, in that order.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftClearToLandResponse : ATCMessage
    {
        public AircraftClearToLandResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(TowerClearToLandRequest));
           }

        public override string ToString(bool synth)
        {
            
            MessageOption runway = ParentMessageOptions[0];
            MessageOption wind = ParentMessageOptions[1];
            MessageOption callBase = ParentMessageOptions[2];


            // The runway uses its raw Label while the other two go through ToString(synth), so the
            // runway text is the same in the spoken and written forms.
            return $"{runway.Label}, {wind.ToString(synth)}, {callBase.ToString(synth)}, {Emitter.ToString(synth)}";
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
