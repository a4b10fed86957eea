/*
 * Builds the controller's answer to an aircraft's radar-vectors request: grant it or deny it. Each
 * choice carries the ATCGuidance group, with radar vectors or flight following as its code. Either
 * way, the text names the destination airport taken from the parent request.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata (new ATCEntityType [] { ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center })]
    public class ApproachRadarVectorsResponse : ATCMessage
    {
        public ApproachRadarVectorsResponse()
        {
            Label = "Respond to Radar Vectors Request";
            ParentMessages.Add(typeof(AircraftRadarVectorsRequest));
        }

        public override void UpdateMessageOptions()
        {
            MessageOptions.Add(new MessageOption()
            {
                Label = "Send",
                FullString = "Expect vectors to",
                MessageGroup = EntityState.ATCGuidance,
                Code = ATCGuidanceType.RadarVectors.ToString()
            });
            MessageOptions.Add(new MessageOption()
            {
                Label = "Deny request",
                FullString = "Unable at this time, proceed on course to",
                MessageGroup = EntityState.ATCGuidance,
                Code = ATCGuidanceType.FlightFollowing.ToString()
            });
            base.UpdateMessageOptions();
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            // Once the vectors request is answered, the current runway state is cleared before the
            // base strip update.
            flightStrip.RemoveState(EntityState.CurrentRunway);
            base.UpdateFlightStrip(flightStrip);
        }

        public override string ToString(bool synth)
        {
            // The parent request's first option Code is an airport identifier. When the lookup
            // finds it, the synthesized name is spoken; otherwise the raw identifier is used.
            string airportName = ParentMessageOptions[0].Code;
            ATCAirportDefinition airport = ATCAviationDataManager.AviationDataManger.GetAirport(airportName);
            if (airport != null)
                airportName = airport.SynthesizedName;

            return string.Format("{0}, {1} {2}", Receiver.ToString(synth), SelectedOptions[0], airportName);
        }
    }
}
