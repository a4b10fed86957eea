/*
 * Declares a protobuf message type with no fields and no overrides, so all of its behavior and
 * options come from ATCMessage.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Center, ATCEntityType.Approach, ATCEntityType.Departure })]
    public class AircraftAirportInSightRequest : ATCMessage
    {

        public AircraftAirportInSightRequest()
            : base()
        {
        }
    }
}
