/*
 * Ground-entity message for protobuf-net with Public visibility that strips every ROGER and
 * ROGER_WILCO option after the base builds the list, so neither plain acknowledgement is offered
 * as a reply.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[ProtoContract()]
	[MessageMetadata(ATCEntityType.Ground)]
	public class GroundPushbackResponse : ATCMessage
	{

		public GroundPushbackResponse() : base()
		{
		}

		public override void UpdateMessageOptions()
		{
			base.UpdateMessageOptions();

			// Both lists are snapshotted before any removal, so each removal loop works on a fixed
			// array.
			MessageOption[] roger = MessageOptions.Where(m => m.Id == MessageOptionId.ROGER).ToArray();
			MessageOption[] rogerWilco = MessageOptions.Where(m => m.Id == MessageOptionId.ROGER_WILCO).ToArray();

			foreach (MessageOption mo in roger)
			{
				MessageOptions.Remove(mo);
			}

			foreach (MessageOption mo in rogerWilco)
			{
				MessageOptions.Remove(mo);
			}
		}

		public override MessageVisibilitySelection Visibility
		{
			get { return MessageVisibilitySelection.Public; }
		}
	}
}
