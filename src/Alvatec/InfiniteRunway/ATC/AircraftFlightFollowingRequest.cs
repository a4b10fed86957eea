/*
 * Builds the aircraft's VFR request for flight following. Updating the options offers the flight
 * plan's destination airport, or a disabled placeholder when there is none, plus a free-flight
 * choice. Sending records a position description computed by ATCUtilities from the receiving
 * entity. ToString then says either "requesting flight following to" a destination or "flying
 * VFR".
 */
using System;
using ProtoBuf;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftFlightFollowingRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string AirplanePosition { get; set; }
        public AircraftFlightFollowingRequest()
        {
            Label = "Request Flight Following (VFR)";
        }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();
            // The list is cleared first so that repeated updates rebuild the choices instead of
            // adding to them.
            this.MessageOptions.Clear();

            ATCFlightStrip strip = ATCFlightStripsManager.GetFlightStrip(this.Emitter.ID);
            if (strip != null && strip.FlightPlan != null && strip.FlightPlan.DestinationAirport != null)
            {
                // The destination option carries the ICAO code in Code, which ToString later uses
                // to look up the airport.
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

            // The free-flight option has no Code, so choosing it leads ToString to the "flying
            // VFR" wording.
            options.Add(new MessageOption() { Label = "Flying VFR (Free Flight)" });
            this.MessageOptions.AddRange(options);
        }

        public override void Sending()
        {
            AirplanePosition = ATCUtilities.GetAirplanePositioningFromClosestAirport((Receiver as ATCEntity));
            base.Sending();
        }

        public override string ToString(bool synth)
        {
            // Only a non-empty Code that the aviation data manager resolves gives an airport. An
            // unknown code also falls back to the VFR wording.
            string destination = this.SelectedOptions[0].Code;
            ATCAirportDefinition airport = null;
            if (!string.IsNullOrEmpty(destination))
            {
                airport = ATCAviationDataManager.AviationDataManger.GetAirport(destination);
                if (airport != null)
                { destination = airport.SynthesizedName; }
            }
            string retVal = string.Empty;
            string withPosition = string.Empty;
            if (!string.IsNullOrEmpty(this.AirplanePosition))
            {
                // The position text is optional; when it is empty, the emitter text is followed
                // directly by the rest of the call.
                withPosition = string.Format(" is {0}", this.AirplanePosition);
            }

            if (airport == null)
            {
                retVal = string.Format("{0}{1}, flying VFR", this.Emitter.ToString(synth), withPosition);
            }
            else
            {
                retVal = string.Format("{0}{1}, requesting flight following to {2}", this.Emitter.ToString(synth), withPosition, destination);
            }
            return retVal;
        }
    }
}
