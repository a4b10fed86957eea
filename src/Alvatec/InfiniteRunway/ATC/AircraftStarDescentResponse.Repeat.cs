/*
 * Acknowledging response that carries the procedure name, the procedure type and a response-type
 * string as protobuf fields 1 to 3.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
	[MessageMetadata(new ATCEntityType[] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center })]
	[ProtoContract()]
	public class AircraftStarDescentResponse : ATCMessage
	{

        [ProtoMember(1)]
        public string ProcedureName { set; private get; }
        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { set; private get; }
        [ProtoMember(3)]
        public string ResponseType { set; private get; }

        public AircraftStarDescentResponse()
            : base()
		{
		}

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        // Does nothing and skips base.Sending, so the base send step does not run for this type.
        public override void Sending()
        {
        }
	}
}
