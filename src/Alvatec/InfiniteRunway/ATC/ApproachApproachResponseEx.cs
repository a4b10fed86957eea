/*
 * Newer controller reply offering vectors for an ILS, GPS or radar-vector approach, or a refusal.
 * GetDestinationAirport picks the airport the reply is about, and both the option tree and Sending
 * call it, so the menu and the sent ICAO agree as long as the strip does not change in between.
 * Sending also writes that airport into the flight strip's current-airport state. ToString and
 * GetShortcutName branch on the first selected option's code (the refusal codes 'unable1' and
 * 'unable2', or a guidance type name) and read the runway from the second.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoBuf.ProtoContract]
    [MessageMetadata(new[] {ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center,})]
    public class ApproachApproachResponseEx : ATCMessage
    {
        [ProtoBuf.ProtoMember(1)]
        public string ICAO { get; set; }

        public ApproachApproachResponseEx()
        {
            Label = "Expect Vectors for...";
            ParentMessages.Add(typeof(AircraftApproachRequest));
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            var canShow = base.CanShow(strip, lastReceivedMessage);
            // The base result is overwritten, so visibility depends only on the receiver's app
            // version supporting this message type.
            canShow = true;
            if (!PacketVersionManager.IsCompatible(GetType(), Receiver.AppVersionF, false))
            {
                canShow = false;
            }

            return canShow;
        }

        public override void UpdateMessageOptions()
        {
            var destinationSource = string.Empty;
            var destinationAirport = GetDestinationAirport(ref destinationSource);
            if (!string.IsNullOrEmpty(destinationAirport))
            {
                // Adds the airport and where it came from to each guidance label; for example,
                // code 'ABCD' taken from the flight plan gives 'ILS Approach (ABCD Flight Plan)'.
                destinationAirport = string.Format(" ({0} {1})", destinationAirport, destinationSource);
            }

            var ilsOption = new MessageOption
            {
                Label = "ILS Approach" + destinationAirport,
                Children = GetAirportOptions(true),
                MessageGroup = EntityState.ATCGuidance,
                Code = ATCGuidanceType.ILS.ToString()
            };
            // ILS and GPS entries appear only when they have runways; radar vectors is added even
            // with an empty list.
            if (ilsOption.Children.Any())
            {
                MessageOptions.Add(ilsOption);
            }

            // This unfiltered list is used as the children of both the GPS and radar-vector
            // options, so the same option objects sit under both.
            var airportOptions = GetAirportOptions(false);
            var gpsOption = new MessageOption
            {
                Label = "GPS Approach" + destinationAirport,
                Children = airportOptions,
                MessageGroup = EntityState.ATCGuidance,
                Code = ATCGuidanceType.GPS.ToString()
            };
            if (gpsOption.Children.Any())
            {
                MessageOptions.Add(gpsOption);
            }

            MessageOptions.Add(new MessageOption
            {
                Label = "Radar Vectors" + destinationAirport,
                Children = airportOptions,
                MessageGroup = EntityState.ATCGuidance,
                Code = ATCGuidanceType.RadarVectors.ToString()
            });
            // Refusal options carry fixed codes that ToString and GetShortcutName compare against,
            // each with a single Confirm child as its second selection level.
            var outOfAreaTarget = MessageOptions;
            var outOfAreaOption = new MessageOption();
            outOfAreaOption.Label = "Unable (Outside of Coverage Area)";
            outOfAreaOption.Code = "unable1";
            var outOfAreaParent = outOfAreaOption;
            var outOfAreaChildren = new List<MessageOption>();
            outOfAreaChildren.Add(new MessageOption
            {
                Label = "Confirm?"
            });
            outOfAreaParent.Children = outOfAreaChildren;
            outOfAreaTarget.Add(outOfAreaOption);
            var unableTarget = MessageOptions;
            var unableOption = new MessageOption();
            unableOption.Label = "Unable at this time";
            unableOption.Code = "unable2";
            var unableParent = unableOption;
            var unableChildren = new List<MessageOption>();
            unableChildren.Add(new MessageOption
            {
                Label = "Confirm?"
            });
            unableParent.Children = unableChildren;
            unableTarget.Add(unableOption);
        }

        private List<MessageOption> GetAirportOptions(bool ilsOnly)
        {
            var items = new List<MessageOption>();
            var airportReference = string.Empty;
            // Resolves the destination again on every call, so the children match the airport
            // named in the labels.
            var destinationAirport = GetDestinationAirport(ref airportReference);
            if (!string.IsNullOrEmpty(destinationAirport))
            {
                var runwayOptions = ATCUtilities.GetRunwayOptions(ATCAviationDataManager.AviationDataManger.GetAirport(destinationAirport), null, ilsOnly);
                items.AddRange(runwayOptions);
            }

            return items;
        }

        // Picks the airport in rising priority. The flight plan's destination code is taken first,
        // and the strip's current airport overrides it. When the code so far is not a known
        // airport, the airport nearest the emitter replaces it. destinationSource names the
        // winner: 'Flight Plan', 'Flight Strip' or 'Default'. With no strip the result is empty;
        // with an unknown code and no nearest airport, that code is returned as is.
        private string GetDestinationAirport(ref string destinationSource)
        {
            var airportCode = string.Empty;
            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (flightStrip != null)
            {
                if (flightStrip.FlightPlan != null && !string.IsNullOrEmpty(flightStrip.FlightPlan.DestinationAirportCode))
                {
                    airportCode = flightStrip.FlightPlan.DestinationAirportCode;
                    destinationSource = "Flight Plan";
                }

                if (flightStrip.State.ContainsKey(EntityState.CurrentAirport))
                {
                    airportCode = flightStrip.State[EntityState.CurrentAirport];
                    destinationSource = "Flight Strip";
                }

                if (ATCAviationDataManager.AviationDataManger.GetAirport(airportCode) == null)
                {
                    // The nearest-airport fallback needs the emitter's location, so it applies
                    // only when the emitter is an ATCEntity and otherwise keeps the code found so
                    // far.
                    if (Emitter is ATCEntity atcEntity)
                    {
                        var nearestAirport = ATCAviationDataManager.AviationDataManger.GetNearestAirport(atcEntity.Location);
                        if (nearestAirport != null)
                        {
                            airportCode = nearestAirport.ICAO;
                            destinationSource = "Default";
                        }
                    }
                }
            }

            return airportCode;
        }

        public override void Sending()
        {
            var destinationSource = string.Empty;
            ICAO = GetDestinationAirport(ref destinationSource);
            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (flightStrip != null)
            {
                // Storing the airport in the strip makes later lookups resolve it from the strip
                // with source 'Flight Strip', overriding the flight plan.
                flightStrip.State[EntityState.CurrentAirport] = ICAO;
            }

            // Without an airport the reply cannot name it, so sending is stopped with an
            // exception.
            if (string.IsNullOrEmpty(ICAO))
            {
                throw new System.Exception(string.Format("ILS Approach Response: no airport in flight strip for: {0}", Receiver.ID));
            }
        }

        public override string ToString(bool synth)
        {
            var reply = string.Empty;
            var code = SelectedOptions[0].Code;
            if (code == "unable1")
            {
                reply = string.Format("{0}, requested airport is outside of coverage area. Proceed on course.", Receiver.ToString(synth));
            }
            else if (code == "unable2")
            {
                reply = string.Format("{0}, unable to provide services to this airport at the moment. Proceed on course.", Receiver.ToString(synth));
            }
            else
            {
                // The first selected code picks the wording: ILS and GPS name the approach, and
                // any other guidance code takes the runway-closed wording.
                var isIls = code == ATCGuidanceType.ILS.ToString();
                var isGps = code == ATCGuidanceType.GPS.ToString();
                var messageOption = SelectedOptions[1];
                // The airport is looked up from the ICAO fixed at send time, not re-resolved from
                // the strip.
                var airport = ATCAviationDataManager.AviationDataManger.GetAirport(ICAO);
                var icao = ICAO;
                if (airport != null)
                {
                    icao = airport.SynthesizedName;
                }

                if (isIls)
                {
                    reply = string.Format("{0}, expect vectors for the ILS approach {1} at {2}", Receiver.ToString(synth), messageOption.ToString(synth), icao);
                }
                else if (isGps)
                {
                    reply = string.Format("{0}, expect vectors for the GPS approach {1} at {2}", Receiver.ToString(synth), messageOption.ToString(synth), icao);
                }
                else
                {
                    reply = string.Format("{0}, requested runway is closed, expect vectors for {1} at {2}", Receiver.ToString(synth), messageOption.ToString(synth), icao);
                }
            }

            return reply;
        }

        public override string GetShortcutName()
        {
            if (SelectedOptions.Count == 0)
            {
                return string.Empty;
            }

            var code = SelectedOptions[0].Code;
            if (code == "unable1")
            {
                return "Unable out of area";
            }

            if (code == "unable2")
            {
                return "Unable at this time";
            }

            // Only a guidance selection with a chosen runway gets a shortcut name; a lone guidance
            // choice returns an empty string.
            if (SelectedOptions.Count > 1)
            {
                var messageOption = SelectedOptions[1];
                if (code == ATCGuidanceType.ILS.ToString())
                {
                    // Uses the runway option's ShortcutText rather than its Label, so the ' (ILS)'
                    // or ' (GPS)' label suffix stays out of the shortcut.
                    return string.Format("Expect ILS {0} {1}", messageOption.ShortcutText, ICAO);
                }

                return string.Format("Expect GPS {0} {1}", messageOption.ShortcutText, ICAO);
            }

            return string.Empty;
        }
    }
}
