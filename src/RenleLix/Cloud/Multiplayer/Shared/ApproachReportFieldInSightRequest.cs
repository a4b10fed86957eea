/*
 * Asks the aircraft to report the airport in sight; it has no options of its own and renders as
 * the receiver followed by that fixed phrase.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
	[ProtoContract]
	[MessageMetadata(targets: new[]{ ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure})]
	public  class ApproachReportFieldInSightRequest: ATCMessage 
	{
		public ApproachReportFieldInSightRequest(): base()
		{
			Label = "Report Airport in Sight";
		}

        public override string ToString(bool synthesizable)
        {
            return $"{Receiver.ToString(synthesizable)}, report airport in sight";
        }
    }
}
