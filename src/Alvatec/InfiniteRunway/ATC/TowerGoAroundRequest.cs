/*
 * Tower-entity message with Public visibility whose UpdateMessageOptions only calls the base; it
 * carries no serialisation attribute.
 */
using System.Linq;
using ProtoBuf;
using System.Xml.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Request from Tower to Aircraft to Go Around
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerGoAroundRequest : ATCMessage
    {
        public TowerGoAroundRequest():base()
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
