/*
 * Builds an aircraft's approach request in which each runway end is tagged ILS or GPS, so the
 * pilot can ask for either kind. UpdateMessageOptions collects in-range airports through
 * AddAirportRunways and moves the flight-plan destination to the front, adding it even when it is
 * out of range. Sending records the aircraft's position relative to the closest airport. ToString
 * reads the ' (GPS)' tag back from the chosen runway's label to pick the approach type in the
 * spoken text.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoBuf.ProtoContract]
    [MessageMetadata(new[] {ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure,})]
    public class AircraftApproachRequestEx : ATCMessage
    {
        [ProtoBuf.ProtoMember(1)]
        public string AirplanePosition { get; set; }

        public AircraftApproachRequestEx()
        {
            Label = "Request Approach";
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
            var itemsEx = new List<MessageOption>();
            foreach (var airport in ATCAviationDataManager.AviationDataManger.GetAirportsInRange(Emitter.Location))
            {
                var airportOption = AddAirportRunways(airport);
                if (airportOption != null)
                {
                    itemsEx.Add(airportOption);
                }
            }

            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
            if (flightStrip != null && flightStrip.FlightPlan != null && flightStrip.FlightPlan.DestinationAirport != null)
            {
                MessageOption messageOption = null;
                // If several options share the destination code, the last one found is the one
                // moved.
                foreach (var item in itemsEx)
                {
                    if (item.Code == flightStrip.FlightPlan.DestinationAirport.ICAO)
                    {
                        messageOption = item;
                    }
                }

                if (messageOption != null)
                {
                    // Remove then Insert moves the existing entry to the front rather than
                    // duplicating it.
                    itemsEx.Remove(messageOption);
                    itemsEx.Insert(0, messageOption);
                }
                else
                {
                    // The destination is added even though the range query missed it, so the
                    // planned airport is offered whenever it has runway options.
                    var destinationOption = AddAirportRunways(flightStrip.FlightPlan.DestinationAirport);
                    if (destinationOption != null)
                    {
                        itemsEx.Insert(0, destinationOption);
                    }
                }
            }

            // With no airports at all, a single disabled placeholder keeps the menu from being
            // empty.
            if (itemsEx.Count == 0)
            {
                itemsEx.Add(new MessageOption
                {
                    Label = "No Available Approaches",
                    Enabled = false
                });
            }

            MessageOptions.AddRange(itemsEx);
        }

        // Returns an airport option whose children are the airport's runway options, each label
        // suffixed with the approach available at that end, or null when there are none.
        private static MessageOption AddAirportRunways(ATCAirportDefinition airport)
        {
            var options = ATCUtilities.GetRunwayOptions(airport, null, false);
            foreach (var option in options)
            {
                var runway = option.Tag as ATCRunway;
                // Each option stands for one runway end: its ShortcutText is matched against the
                // high and low end identifiers to read that end's ILS flag. For example, a label
                // '09' on a high end with ILS becomes '09 (ILS)', otherwise '09 (GPS)'.
                if (option.ShortcutText == runway.HighEndIdentifier)
                {
                    if (runway.HighEndILS)
                    {
                        option.Label += " (ILS)";
                    }
                    else
                    {
                        option.Label += " (GPS)";
                    }

                    // Skips the low-end check once the high end matched.
                    continue;
                }

                if (option.ShortcutText == runway.LowEndIdentifier)
                {
                    if (runway.LowEndILS)
                    {
                        option.Label += " (ILS)";
                    }
                    else
                    {
                        option.Label += " (GPS)";
                    }
                }
            }

            if (options != null && options.Any())
            {
                return new MessageOption
                {
                    Label = string.Format("{0} ({1})", airport.ICAO, airport.CapitalizedName),
                    MessageGroup = EntityState.CurrentAirport,
                    Code = airport.ICAO,
                    Tag = airport,
                    Children = options
                };
            }

            return null;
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
            var messageOption = SelectedOptions[1];
            var code = SelectedOptions[0].Code;
            // A missing data manager is tolerated here, and the raw code is spoken instead of the
            // synthesized name.
            if (ATCAviationDataManager.AviationDataManger != null)
            {
                var airport = ATCAviationDataManager.AviationDataManger.GetAirport(code);
                if (airport != null)
                {
                    code = airport.SynthesizedName;
                }
            }

            var iLS = "ILS";
            // The label suffix added by AddAirportRunways is the only source of the approach type;
            // a runway option without ' (GPS)' is spoken as ILS.
            if (messageOption.Label.Contains("(GPS)"))
            {
                iLS = "GPS";
            }

            var empty = string.Empty;
            // Without a position the phrase drops the 'is ...' clause; the format indexes are
            // reordered so the approach type still lands before the runway.
            if (string.IsNullOrEmpty(AirplanePosition))
            {
                empty = string.Format("{0}, requesting {3} approach {1} at {2}", Emitter.ToString(synth), messageOption.ToString(synth), code, iLS);
            }
            else
            {
                empty = string.Format("{0} is {1}, requesting {4} approach {2} at {3}", Emitter.ToString(synth), AirplanePosition, messageOption.ToString(synth), code, iLS);
            }

            return empty;
        }
    }
}
