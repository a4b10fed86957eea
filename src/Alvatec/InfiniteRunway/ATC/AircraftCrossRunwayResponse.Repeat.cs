using System.Runtime.Serialization;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for Cross Runway Response
    /// </summary>
    [ProtoContract]
    [DataContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class AircraftCrossRunwayResponse: ATCMessage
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
