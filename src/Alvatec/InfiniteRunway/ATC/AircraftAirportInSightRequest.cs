/*
 * Defines a protobuf-serializable ATC message labelled as a request to report the airport in
 * sight, tagged for Center, Approach and Departure. CanShow gates it on the flight strip's
 * guidance state, and ToString renders the reply followed by the emitter's text.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[]{
        ATCEntityType.Center,
        ATCEntityType.Approach,
        ATCEntityType.Departure})]
    [ProtoContract]
    public class AircraftAirportInSightRequest : ATCMessage
    {
        public AircraftAirportInSightRequest()
            : base()
        {
            Label = "Report Airport in Sight";
        }

        // The base result applies only when visual guidance is set. Without guidance state the
        // message is always hidden, whatever the base returns.
        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            var canShow = base.CanShow(strip, lastReceivedMessage);
            if (strip != null && strip.State != null && strip.State.ContainsKey(EntityState.ATCGuidance))
            {
                // The stored guidance value is a string, so the enum is compared by its name; any
                // other guidance value keeps whatever the base returned.
                if (strip.State[EntityState.ATCGuidance] == ATCGuidanceType.Visual.ToString())
                    canShow = true;
            }
            else
                canShow = false;

            return canShow;
        }

        public override string ToString(bool synthesizable)
        {
            return string.Format("Airport in sight, {0}", Emitter.ToString(synthesizable));
        }
    }
}
