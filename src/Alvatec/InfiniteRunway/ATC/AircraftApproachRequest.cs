/*
 * Builds an aircraft's request for an ILS approach. The option tree lists each in-range airport
 * that has runway options, with those runways as its children, and puts the flight-plan
 * destination first. Sending stamps the aircraft's position relative to the closest airport into
 * the serialized AirplanePosition field. ToString later turns the chosen airport and runway into
 * the spoken request.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoBuf.ProtoContract]
    [MessageMetadata(new[] {ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure,})]
    public class AircraftApproachRequest : ATCMessage
    {
        [ProtoBuf.ProtoMember(1)]
        public string AirplanePosition { get; set; }

        public AircraftApproachRequest()
        {
            Label = "Request ILS Approach";
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            var canShow = base.CanShow(strip, lastReceivedMessage);
            // Hidden when the receiver's app version cannot handle this message type, whatever the
            // base check decided.
            if (!PacketVersionManager.IsCompatible(GetType(), Receiver.AppVersionF, false))
            {
                canShow = false;
            }

            return canShow;
        }

        public override void UpdateMessageOptions()
        {
            var items = new List<MessageOption>();
            foreach (var airport in ATCAviationDataManager.AviationDataManger.GetAirportsInRange(Emitter.Location))
            {
                // Airports whose runway lookup returns null or nothing are left out, so no airport
                // entry without children is offered.
                var list = ATCUtilities.GetRunwayOptions(airport, null, true);
                if (list != null && list.Any())
                {
                    items.Add(new MessageOption
                    {
                        Label = string.Format("{0} ({1})", airport.ICAO, airport.CapitalizedName),
                        MessageGroup = EntityState.CurrentAirport,
                        Code = airport.ICAO,
                        Tag = airport,
                        Children = list
                    });
                }
            }

            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
            if (flightStrip != null && flightStrip.FlightPlan != null && flightStrip.FlightPlan.DestinationAirport != null)
            {
                // Ordering descending on a bool puts the destination match (true) first; LINQ
                // ordering is stable, so the other airports keep their range order.
                items = items.OrderByDescending(x => x.Code == flightStrip.FlightPlan.DestinationAirport.ICAO).ToList();
            }

            // With no airports listed, a single disabled placeholder keeps the menu from being
            // empty.
            if (items.Count == 0)
            {
                items.Add(new MessageOption
                {
                    Label = "No Available Approaches",
                    Enabled = false
                });
            }

            MessageOptions.AddRange(items);
        }

        public override void Sending()
        {
            // Set before base.Sending so the position is already in the message when the base
            // sending step runs.
            AirplanePosition = ATCUtilities.GetAirplanePositioningFromClosestAirport(Receiver as ATCEntity);
            base.Sending();
        }

        public override string ToString(bool synth)
        {
            // Expects the airport at index 0 and the runway at index 1, matching the two-level
            // option tree built above; fewer selections would fail here.
            var messageOption = SelectedOptions[1];
            var code = SelectedOptions[0].Code;
            var airport = ATCAviationDataManager.AviationDataManger.GetAirport(code);
            if (airport != null)
            {
                code = airport.SynthesizedName;
            }

            var empty = string.Empty;
            // Without a position the phrase drops the 'is ...' clause, giving '<emitter>,
            // requesting ILS approach <runway> at <airport>'.
            if (string.IsNullOrEmpty(AirplanePosition))
            {
                empty = string.Format("{0}, requesting ILS approach {1} at {2}", Emitter.ToString(synth), messageOption.ToString(synth), code);
            }
            else
            {
                empty = string.Format("{0} is {1}, requesting ILS approach {2} at {3}", Emitter.ToString(synth), AirplanePosition, messageOption.ToString(synth), code);
            }

            return empty;
        }
    }
}
