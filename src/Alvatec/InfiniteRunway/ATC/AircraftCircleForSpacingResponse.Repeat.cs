using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Response sent by Tower to an aircraft instructed to circle for spacing
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class AircraftCircleForSpacingResponse : ATCMessage
    {
        /// <summary>
        /// Circle-for-spacing reply, counted as an acknowledgement.
        /// </summary>
        public AircraftCircleForSpacingResponse() : base()
        {

        }

        public override bool IsAcknowledge
        {
            get { return true; }
        }
    }
}
