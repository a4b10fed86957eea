/*
 * Declares a Unicom-tagged ATC message with no fields of its own. It is visible both publicly and
 * privately, and its message options override does nothing.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    public class UnicomAdvisoriesRequest : ATCMessage
    {
        public UnicomAdvisoriesRequest()
        {
        }

        /// <summary>
        /// Returns the same fixed value for every instance.
        /// </summary>
        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.PublicAndPrivate; }
        }

        public override void UpdateMessageOptions() { }

    }
}
