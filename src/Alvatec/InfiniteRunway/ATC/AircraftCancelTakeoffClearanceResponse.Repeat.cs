using ProtoBuf;
using Alvatec.RenleLix;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Response message sent by Tower to an aircraft indicating clearance to take off is cancelled
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class AircraftCancelTakeoffClearanceResponse : ATCMessage
    {
        /// <summary>
        /// Cancelling a takeoff clearance is flagged as an acknowledgement rather than a new
        /// exchange.
        /// </summary>
        public AircraftCancelTakeoffClearanceResponse() : base()
        {

        }

        public override bool IsAcknowledge
        {
            get { return true; }
        }
    }
}
