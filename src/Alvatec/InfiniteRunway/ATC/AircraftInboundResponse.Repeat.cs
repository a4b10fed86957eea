/*
 * Tower-entity message whose only override makes IsAcknowledge false, as AircraftGoAroundResponse
 * does.
 */
using Alvatec.RenleLix;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftInboundResponse : ATCMessage
    {
        public AircraftInboundResponse():base()
        {

        }

        public override bool IsAcknowledge
        {
            get
            {
                return false;
            }
        }
    }
}
