/*
 * Tower-entity message for protobuf-net with Public visibility; its UpdateMessageOptions override
 * only forwards to the base.
 */
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract()]
    public class TowerLineUpAndWaitRequest : ATCMessage
    {
        public TowerLineUpAndWaitRequest() : base()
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
