/*
 * Models the pilot's readback of a hold-short instruction from TowerHoldShortRequest. It echoes
 * the first parent option, the runway, before the callsign, for example "Holding short <runway>,
 * <callsign>".
 */
namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftHoldShortResponse : ATCMessage
    {
        public AircraftHoldShortResponse()
        {            
            Label = "Reply";
            ParentMessages.Add(typeof(TowerHoldShortRequest));
        }

        public override string ToString(bool synth)
        {
            var runway = ParentMessageOptions[0];

            return $"Holding short {runway.ToString(synth)}, {Emitter.ToString(synth)}";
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
