using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Response message sent by Tower to an aircraft inbound with pertinent ATC landing instructions
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class AircraftClearToLandResponse : ATCMessage
    {
        /// <summary>
        /// Landing clearance counts as an acknowledgement of the inbound call.
        /// </summary>
        public AircraftClearToLandResponse() : base()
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
