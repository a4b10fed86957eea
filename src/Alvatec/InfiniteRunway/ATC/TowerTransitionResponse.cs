/*
 * Tower-entity message, marked for DataContract and protobuf-net serialisation, that removes every
 * ROGER and ROGER_WILCO option once the base has built the list, as GroundPushbackResponse does.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract()]
    [ProtoContract()]
    public class TowerTransitionResponse : ATCMessage
    {
        public TowerTransitionResponse() : base()
        {

        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();

            // Both sets of matches are copied to arrays first, so removing them does not disturb
            // the enumeration.
            MessageOption[] roger = MessageOptions.Where(m => m.Id == MessageOptionId.ROGER).ToArray();
            MessageOption[] rogerWilco = MessageOptions.Where(m => m.Id == MessageOptionId.ROGER_WILCO).ToArray();

            foreach (MessageOption mo in roger)
            {
                MessageOptions.Remove(mo);
            }

            foreach (MessageOption mo in rogerWilco)
            {
                MessageOptions.Remove(mo);
            }
        }
    }
}
