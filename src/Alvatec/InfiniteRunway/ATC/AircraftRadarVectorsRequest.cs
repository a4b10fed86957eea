/*
 * Builds the aircraft's request for radar vectors to its flight plan destination. Updating the
 * options offers that destination, or a disabled placeholder when the flight strip has none.
 * Sending records a position description computed by ATCUtilities from the receiver. ToString
 * names the destination by its synthesized airport name when the airport can be found.
 */
using System;
using ProtoBuf;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftRadarVectorsRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string AirplanePosition { get; set; }

        public AircraftRadarVectorsRequest()
        {
            Label = "Request Radar Vectors";
        }

        public override void Sending()
        {
            // The position is taken at send time, so ToString reflects where the airplane was when
            // the message went out.
            AirplanePosition = ATCUtilities.GetAirplanePositioningFromClosestAirport((Receiver as ATCEntity));
            base.Sending();
        }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();
            // Clearing first keeps repeated updates from stacking options. Unlike flight
            // following, there is no free-flight choice here.
            this.MessageOptions.Clear();

            ATCFlightStrip strip = ATCFlightStripsManager.GetFlightStrip(this.Emitter.ID);
            if (strip != null && strip.FlightPlan != null && strip.FlightPlan.DestinationAirport != null)
            {
                options.Add(new MessageOption()
                {
                    Label = String.Format("{0} ({1})", strip.FlightPlan.DestinationAirport.ICAO, strip.FlightPlan.DestinationAirport.CapitalizedName),
                    MessageGroup = EntityState.CurrentAirport,
                    Code = strip.FlightPlan.DestinationAirport.ICAO
                });
            }
            else
            {
                options.Add(new MessageOption()
                {
                    Enabled = false,
                    Label = "No Destination Airport in Flight Plan"
                });
            }

            this.MessageOptions.AddRange(options);
        }

        public override string ToString(bool synth)
        {
            // The first selected option's Code holds the destination ICAO. When the aviation data
            // has no such airport, the raw code is used instead.
            string destination = this.SelectedOptions[0].Code;
            ATCAirportDefinition airport = ATCAviationDataManager.AviationDataManger.GetAirport(destination);
            if (airport != null)
            {
                destination = airport.SynthesizedName;
            }
            string retVal = string.Empty;
            // Without a position, the call omits the "is ..." part.
            if (string.IsNullOrEmpty(this.AirplanePosition))
            {
                retVal = string.Format("{0}, Requesting Radar Vectors to {1}", this.Emitter.ToString(synth), destination);
            }
            else
            {
                retVal = string.Format("{0} is {1}, Requesting Radar Vectors to {2}", this.Emitter.ToString(synth), this.AirplanePosition, destination);
            }
            return retVal;
        }
    }
}
