/*
 * Declares a Unicom-tagged ATC message with no fields of its own. It sets public and private
 * visibility but does not override UpdateMessageOptions, so the base class's behaviour applies.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    public class UnicomGoAroundMessage : ATCMessage
    {
        public UnicomGoAroundMessage()
        {
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.PublicAndPrivate; }
        }
    }
}
