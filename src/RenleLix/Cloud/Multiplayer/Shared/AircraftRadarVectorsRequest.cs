/*
 * Builds the aircraft's request for radar vectors to the destination in its flight plan.
 * UpdateMessageOptions offers that one airport, or a disabled placeholder when the flight strip
 * has no destination. Sending stores position text in the serialized AirplanePosition, and
 * ToString turns the chosen airport code into the request text.
 */
namespace RenleLix.Cloud.Multiplayer.Shared {
    using ProtoBuf;
    using System.Collections.Generic;
    using Models.DataTransfer;
    using Multiplayer.Shared;

    [ProtoContract]
    [MessageMetadata(new ATCEntityType[] {
            ATCEntityType.Approach,
            ATCEntityType.Departure,
            ATCEntityType.Center})]
    public class AircraftRadarVectorsRequest : ATCMessage {
        [ProtoMember(1)]
        public string AirplanePosition { get; set; }

        public AircraftRadarVectorsRequest() {
            this.Label = "Request Radar Vectors";
        }

        public override void Sending() {
            // Position is taken relative to the closest airport of the Receiver entity and is
            // stored before the base send.
            this.AirplanePosition = ATCUtilities.GetAirplanePositioningFromClosestAirport(Receiver as ATCEntity);
            base.Sending();
        }

        public override void UpdateMessageOptions() {
            List<MessageOption> airportOptions = new List<MessageOption>();
            // Clearing first keeps repeated calls from adding duplicate airport entries.
            MessageOptions.Clear();
            ATCFlightStrip strip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
            if ((strip != null) && (strip.FlightPlan != null) && (strip.FlightPlan.DestinationAirport != null)) {
                airportOptions.Add(new MessageOption() { Label = string.Format("{0} ({1})", strip.FlightPlan.DestinationAirport.ICAO, strip.FlightPlan.DestinationAirport.CapitalizedName), MessageGroup = EntityState.CurrentAirport, Code = strip.FlightPlan.DestinationAirport.ICAO });
            } else {
                airportOptions.Add(new MessageOption() { Enabled = false, Label = "No Destination Airport in Flight Plan" });
            }
            this.MessageOptions.AddRange(airportOptions);
        }

        public override string ToString(bool synth) {
            // Code is the ICAO code set in UpdateMessageOptions. When the aviation data has a
            // matching airport, its synthesized name is used instead.
            string airport = SelectedOptions[0].Code;
            ATCAirportDefinition apt = ATCAviationDataManager.AviationDataManger.GetAirport(airport);
            if (apt != null) {
                airport = apt.SynthesizedName;
            }

            string str = string.Empty;
            // Without a position, the "is ..." clause is left out.
            if (string.IsNullOrEmpty(AirplanePosition)) {
                str = string.Format("{0}, Requesting Radar Vectors to {1}", Emitter.ToString(synth), airport);
            } else {
                str = string.Format("{0} is {1}, Requesting Radar Vectors to {2}", Emitter.ToString(synth), AirplanePosition, airport);
            }
            return str;
        }
    }
}
