/*
 * Marks the aircraft's progressive-taxi reply as not an acknowledgement. Its metadata tags it with
 * the ground and tower entity types.
 */
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Aircraft response to progressive taxi
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class AircraftProgressiveTaxiResponse: ATCMessage
    {
        public override bool IsAcknowledge
        {
            get { return false; }
        }
    }
}
