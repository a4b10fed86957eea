/*
 * Tower-entity message, marked for DataContract and protobuf-net serialisation, with Public
 * visibility; its UpdateMessageOptions override only calls the base.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract()]
    [ProtoContract()]
    public class TowerAirborneDepartureResponse : ATCMessage
    {
        public TowerAirborneDepartureResponse() : base()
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
