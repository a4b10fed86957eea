/*
 * Builds the controller's reply to an aircraft's radar vectors request, offered to approach,
 * departure and center positions. Both options tag the strip's guidance group, one with radar
 * vectors and one with flight following. Sending it clears the strip's current runway. The spoken
 * text pairs the chosen option with an airport named by the parent request, using the airport's
 * synthesized name when the aviation data lookup finds it.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract()]
    [MessageMetadata(targets: new[]{ ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center})]
    public class ApproachRadarVectorsResponse : ATCMessage
    {
        public ApproachRadarVectorsResponse(): base()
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
            flightStrip.RemoveState(EntityState.CurrentRunway);
            base.UpdateFlightStrip(flightStrip);
        }
       
        public override string ToString(bool synth)
        {
            // The parent request's first option code is read as an airport identifier; if the
            // lookup returns null, the raw code is spoken unchanged.
            string airportLabel = ParentMessageOptions[0].Code;
            var airport = ATCAviationDataManager.AviationDataManger.GetAirport(airportLabel);
            
            if (airport != null)
            {
                airportLabel = airport.SynthesizedName;
            }
            return $"{Receiver.ToString(synth)}, {SelectedOptions[0]} {airportLabel}";
        }
    }
}
