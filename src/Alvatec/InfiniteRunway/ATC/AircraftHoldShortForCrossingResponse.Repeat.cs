using System.Runtime.Serialization;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	/// <summary>
    /// Aircraft response to hold short for crossing
    /// </summary>
    [ProtoContract]
    [DataContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftHoldShortForCrossingResponse: ATCMessage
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
