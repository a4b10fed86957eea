/*
 * Tower-entity message for protobuf-net that overrides two base properties: it does not count as
 * an acknowledgement, and its visibility is Public.
 */
using System.Xml.Serialization;
using ProtoBuf;
using Alvatec.RenleLix;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class AircraftGoAroundResponse : ATCMessage
    {
        public AircraftGoAroundResponse() : base()
        {

        }

        /// <summary>
        /// False, as in AircraftInboundResponse; most Tower responses in these files return true.
        /// </summary>
        public override bool IsAcknowledge
        {
            get
            {
                return false;
            }
        }

        public override MessageVisibilitySelection Visibility
        {
            get
            {
                return MessageVisibilitySelection.Public;
            }
        }
    }
}
