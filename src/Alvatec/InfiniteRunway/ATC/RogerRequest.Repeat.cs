/*
 * Protobuf message type with no fields that always counts as an acknowledgement; it keeps the
 * inherited option building, unlike the types that blank it.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure, ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Aircraft })]
	public class RogerRequest : ATCMessage
	{

		public RogerRequest()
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
