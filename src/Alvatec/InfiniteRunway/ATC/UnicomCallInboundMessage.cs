/*
 * Defines an ATC message for an inbound Unicom call that carries the airplane position as a
 * protobuf field and reports a fixed visibility.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Unicom inbound call; unlike most Unicom messages here, its Visibility is Private only.
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    public class UnicomCallInboundMessage : ATCMessage
    {
        /// <summary>
        /// Tag 1 is the protobuf wire number, so changing it breaks compatibility with data
        /// serialized under the old tag.
        /// </summary>
        [ProtoMember(1)]
        public string AirplanePosition { get; set; }


        public UnicomCallInboundMessage()
        {
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Private; }
        }

        public override void UpdateMessageOptions() { }

        public override void Sending()
        {
        }

        private void UpdatePosition()
        {
        }

    }
}
