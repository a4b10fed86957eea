/*
 * Guard-frequency message that carries its text as protobuf field 1. It builds no reply options,
 * and sets HelpMessage to GUARD after the base send step.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Ground, ATCEntityType.Center, ATCEntityType.Tower, ATCEntityType.Departure })]
    [ProtoContract()]
	public class OnGuardMessage : ATCMessage
	{

        [ProtoMember(1)]
        public string Message { set; private get; }

		public OnGuardMessage()
		{
		}    
        public override void Sending()
        {
            base.Sending();

            this.HelpMessage = "GUARD";
        }

        public override void UpdateMessageOptions()
        {
        }

    }
}
