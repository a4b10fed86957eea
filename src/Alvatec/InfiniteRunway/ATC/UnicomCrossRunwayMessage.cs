/*
 * Declares a Unicom-tagged ATC message with no fields of its own. Its visibility is fixed at
 * public and private, and it overrides message options with an empty body.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    public class UnicomCrossRunwayMessage : ATCMessage
    {
        public UnicomCrossRunwayMessage()
        {
        }

        /// <summary>
        /// Every instance returns the same value.
        /// </summary>
        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.PublicAndPrivate; }
        }

        public override void UpdateMessageOptions() { }
    }
}
