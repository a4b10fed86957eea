/*
 * Declares a Unicom-tagged ATC message with no fields of its own. It keeps the base class's
 * Visibility because it does not override it.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    public class UnicomAdvisoriesResponse : ATCMessage
    {
        public UnicomAdvisoriesResponse()
        {
        }

        public override void UpdateMessageOptions() { }
    }
}
