/*
 * Free-text protobuf message that carries its text as field 1; sending sets HelpMessage to
 * FREE_TEXT after the base step runs.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[ProtoContract()]
	public class FreeTextMessage : ATCMessage
	{

        [ProtoMember(1)]
        public string Message { set; private get; }

        public FreeTextMessage()
            : base()
        {
        }
        public override void Sending()
        {
            base.Sending();

            this.HelpMessage = "FREE_TEXT";
        }
	}

}
