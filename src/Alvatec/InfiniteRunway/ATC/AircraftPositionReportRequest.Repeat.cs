/*
 * Tower-entity message with no serialisation attributes that keeps base option building and
 * reports Multiplayer visibility, as AircraftGoAroundRequest does.
 */
using Alvatec.RenleLix;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftPositionReportRequest : ATCMessage
    {
        public AircraftPositionReportRequest() : base()
        {

        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Multiplayer; }
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
