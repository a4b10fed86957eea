/*
 * Models the pilot's acknowledgement of a tower back-taxi instruction. It reads back the runway
 * and the follow-up choice, both taken from the options selected in the parent
 * TowerBackTaxiRequest.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftBackTaxiResponse : ATCMessage
    {
        public AircraftBackTaxiResponse()
        {
            Label = "Reply";
            // 0 is the runway, 1 is the messageoption "Backtaxi" vs 'LUAW'
            ParentMessages.Add(typeof(TowerBackTaxiRequest));
        }

        public override string ToString(bool synth)
        {
            // 0 is the runway
            var parentMsg0 = ParentMessageOptions[0];

            // 1 is the more specific instruction
            var parentLup = ParentMessageOptions[1];

            // Code "2" on the second parent option produces the line-up-and-wait readback. Every
            // other code falls through to the contact-ground readback, so a new instruction code
            // needs its own branch here.
            if (parentLup.Code == "2")
                return $"Back Taxi {parentMsg0.ToString(synth)}, line up and wait, {Emitter.ToString(synth)}";
            else
                return $"Back Taxi {parentMsg0.ToString(synth)}, contact ground when off the runway, {Emitter.ToString(synth)}";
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
