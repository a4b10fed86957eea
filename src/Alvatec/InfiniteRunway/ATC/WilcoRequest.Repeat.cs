/*
 * Protobuf message type with no fields that always reports itself as an acknowledgement and keeps
 * the inherited option building.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure, ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Aircraft })]
	public class WilcoRequest : ATCMessage
	{

		public WilcoRequest()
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
