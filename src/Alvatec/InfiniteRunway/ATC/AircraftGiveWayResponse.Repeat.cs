using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
    /// Aircraft response to give way
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftGiveWayResponse: ATCMessage
    {
        /// <summary>
        /// Not treated as an acknowledgement.
        /// </summary>
        public override bool IsAcknowledge
        {
            get { return false; }
        }
    }
}
