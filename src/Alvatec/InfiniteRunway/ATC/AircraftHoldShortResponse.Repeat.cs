/*
 * Tower-entity message that overrides only IsAcknowledge, returning true; it carries no
 * protobuf-net or DataContract attribute.
 */
using Alvatec.RenleLix;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftHoldShortResponse : ATCMessage
    {
        public AircraftHoldShortResponse() : base()
        {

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
