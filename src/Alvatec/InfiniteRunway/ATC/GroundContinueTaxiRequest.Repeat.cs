/*
 * Continue-taxi request for ground and tower; its only change to the base message is the
 * CurrentAircraftController visibility.
 */
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for Continue Taxiway
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class GroundContinueTaxiRequest: ATCMessage
    {
        public override MessageVisibilitySelection Visibility
        {
            get
            {
                return MessageVisibilitySelection.CurrentAircraftController;
            }
        }
    }
}
