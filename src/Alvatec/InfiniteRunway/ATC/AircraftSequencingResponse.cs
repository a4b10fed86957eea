using Alvatec.RenleLix;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// ATC Tower Response on acceptance of sequencing and instruction to aircraft inbound to make specified downwind height change
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftSequencingResponse : ATCMessage
    {
        /// <summary>
        /// Sequencing reply with a downwind height change, counted as an acknowledgement.
        /// </summary>
        public AircraftSequencingResponse() : base()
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
