/*
 * Protobuf message type with no fields or overrides; all of its behavior, including its reply
 * options, comes from ATCMessage.
 */
using ProtoBuf;


namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure, ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Aircraft })]
	public class StandByRequest : ATCMessage
	{
		public StandByRequest()
		{
		}

    }

}
