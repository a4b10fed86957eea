using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for Hold Position
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class GroundHoldPositionRequest: ATCMessage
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
