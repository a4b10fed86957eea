/*
 * Protobuf message type with no fields; it overrides option building with an empty method, so it
 * builds no reply options.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure, ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Aircraft })]
	public class MarkTapeRequest : ATCMessage
	{
		public MarkTapeRequest()
		{
		}

        public override void UpdateMessageOptions()
        {
        }

    }

}
