/*
 * Protobuf message type with no fields that counts as an acknowledgement; it overrides option
 * building with an empty method, so it builds no reply options.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure, ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Aircraft })]
	public class UnableRequest : ATCMessage
	{

		public UnableRequest()
		{
		}

        public override void UpdateMessageOptions()
        {
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }
    }

}
