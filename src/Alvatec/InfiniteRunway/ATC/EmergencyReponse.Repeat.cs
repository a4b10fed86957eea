/*
 * Protobuf message type with no fields; its empty UpdateMessageOptions override means no reply
 * options are produced.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[MessageMetadata(new ATCEntityType[] {ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Center, ATCEntityType.Approach, ATCEntityType.Departure })]
	[ProtoContract()]
	public class EmergencyReponse : ATCMessage
	{
        public EmergencyReponse()
            : base()
		{
        }

        public override void UpdateMessageOptions()
        {
        }

    }
}
