/*
 * Carries an ATIS broadcast as four protobuf fields: message, text, information and procedures;
 * the field tags, not the declaration order, define the wire layout.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[ProtoContract()]
	public class ATISMessage : ATCMessage
	{
		[ProtoMember(1)]
		public string Message { set; private get; }
		[ProtoMember(3)]
		public string TextMessage { set; private get; }
		[ProtoMember(2)]
		public string Information { set; private get; }
        [ProtoMember(4)]
        public ATCProcedureDefinition[] Procedures { set; private get; }
	}

}
