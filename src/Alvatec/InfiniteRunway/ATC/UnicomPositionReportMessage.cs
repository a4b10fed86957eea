/*
 * Declares a Unicom-tagged position report message with no fields of its own. Its visibility is
 * fixed at public and private. It overrides the send callback, the message options and the
 * synthesizable string, so none of those use base class behaviour.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    public class UnicomPositionReportMessage : ATCMessage
    {
        public UnicomPositionReportMessage()
        {
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.PublicAndPrivate; }
        }

        /// <summary>
        /// An empty override, so base class behaviour at send time does not run for this message.
        /// </summary>
        public override void MessageSent()
        {
            
        }

        public override void UpdateMessageOptions() { }

        public override string SynthetizableString
        {
            get
            {
                return "test";
            }
        }
    }
}
