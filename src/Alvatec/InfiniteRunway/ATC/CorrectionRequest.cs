/*
 * Protobuf message type with no fields; its empty UpdateMessageOptions override builds no reply
 * options.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Tower, ATCEntityType.Ground, ATCEntityType.Clearance, ATCEntityType.Center, ATCEntityType.Aircraft, ATCEntityType.Approach, ATCEntityType.Departure })]
	public class CorrectionRequest : ATCMessage
	{

		public CorrectionRequest()
		{
		}

        public override void UpdateMessageOptions()
        {
        }

    }
}
