/*
 * Builds the controller's request to report the airport in sight. It has no options of its own,
 * and the text is always the receiver's callsign followed by the fixed request.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata (new ATCEntityType [] { ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure })]
    public class ApproachReportFieldInSightRequest : ATCMessage
    {
        public ApproachReportFieldInSightRequest()
        {
            Label = "Report Airport in Sight";
        }

        public override string ToString(bool synthesizable)
        {
            return string.Format("{0}, report airport in sight", Receiver.ToString(synthesizable));
        }
    }
}
