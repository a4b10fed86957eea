/*
 * Tower-entity message with Public visibility and base option building; it has no serialisation
 * attribute and does not override IsAcknowledge.
 */
using ProtoBuf;
using System.Xml.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerGoAroundResponse : ATCMessage
    {
        public TowerGoAroundResponse():base()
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
