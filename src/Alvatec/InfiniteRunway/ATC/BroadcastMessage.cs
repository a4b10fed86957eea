/*
 * Message type whose reply options are the default set from UpdateDefaultMessageOptions; it has no
 * protobuf attributes or fields of its own.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure })]
	public class BroadcastMessage : ATCMessage
	{
		public BroadcastMessage()
        {
        }

        public override void UpdateMessageOptions() 
        { 
            UpdateDefaultMessageOptions(); 
        }

    }

}
