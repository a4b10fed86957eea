/*
 * Tower-entity message for protobuf-net with Public visibility and unchanged base option building.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class TowerRequestCircleForSpacingRequest : ATCMessage
    {
        public TowerRequestCircleForSpacingRequest() :base()
        {

        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
