/*
 * Builds the pilot's approach request. Options are offered for each airport in range of the
 * emitter, with the flight-plan destination moved or added to the front. When the message is sent,
 * it captures a text position for the aircraft. The request is then phrased from the chosen path.
 * UpdateMessageOptions builds the menu as airport, then runway or an "Any Runway" entry, then a
 * guidance type for a specific runway. ToString depends on that shape: index 0 is the airport,
 * index 1 is the runway or any-runway entry, and index 2 is the guidance, read only when a
 * specific runway was picked.
 */
using Alvatec.InfiniteRunway.ATC;
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(new ATCEntityType[]
    {
        ATCEntityType.Approach,
        ATCEntityType.Center,
        ATCEntityType.Departure
    })]
    public class AircraftApproachRequestEx2 : ATCMessage
    {
        // Serialized as protobuf field 1 and filled in Sending. When it is null or empty, ToString
        // uses the shorter phrasing that leaves out the position.
        [ProtoMember(1)]
        public string AirplanePosition { get; set; }

        public AircraftApproachRequestEx2()
        {
            Label = "Request Approach";
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            // Keeps the base decision but hides the message whenever PacketVersionManager reports
            // this type as incompatible with the receiver's app version.
            var result = base.CanShow(strip, lastReceivedMessage);
            if (!PacketVersionManager.IsCompatible(GetType(), this.Receiver.AppVersionF, false))
            {
                result = false;
            }

            return result;
        }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> airportOptions = new List<MessageOption>();
            // Every airport returned for the emitter's location gets its own option subtree. Any
            // airport for which AddAirportRunways returns null is skipped.
            foreach (var airport in ATCAviationDataManager.AviationDataManger.GetAirportsInRange(Emitter.Location))
            {
                var airportOption = AddAirportRunways(airport);
                if (airportOption != null)
                {
                    airportOptions.Add(airportOption);
                }
            }

            var strip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
            if (strip != null && strip.FlightPlan != null && strip.FlightPlan.DestinationAirport != null)
            {
                MessageOption preferredOption = null;
                // Compares option Codes, which AddAirportRunways sets to the ICAO, with the
                // destination ICAO. If several options match, the last match wins.
                foreach (var airPortOption in airportOptions)
                {
                    if (airPortOption.Code == strip.FlightPlan.DestinationAirport.ICAO)
                    {
                        preferredOption = airPortOption;
                    }
                }

                if (preferredOption != null)
                {
                    // Moves the destination, which is already in range, from its place in the list
                    // to index 0, so it is listed first without appearing twice.
                    airportOptions.Remove(preferredOption);
                    airportOptions.Insert(0, preferredOption);
                }
                else
                {
                    //add destination to the front
                    var destinationOption = AddAirportRunways(strip.FlightPlan.DestinationAirport);
                    // The destination is out of range here, so it gets its own option. A null
                    // result leaves the list as it is.
                    if (destinationOption != null)
                    {
                        airportOptions.Insert(0, destinationOption);
                    }
                }
            }

            // Adds a disabled placeholder, so the menu still shows why there is nothing to choose
            // when no airport produced options.
            if (airportOptions.Count == 0)
            {
                airportOptions.Add(new MessageOption()
                {
                    Label = "No Available Approaches",
                    Enabled = false
                });
            }

            // The options are appended after anything MessageOptions already holds.
            MessageOptions.AddRange(airportOptions);
        }

        // Returns one airport-level option (MessageGroup CurrentAirport, Code ICAO, Tag the
        // airport definition). Its children are the three "Any Runway" entries followed by every
        // runway option from GetRunwayOptions, and each runway option gets its own guidance
        // children.
        private static MessageOption AddAirportRunways(ATCAirportDefinition airport)
        {
            var runways = ATCUtilities.GetRunwayOptions(airport, null, false);
            foreach (var runway in runways)
            {
                runway.MessageGroup = 0;
                var rw = (runway.Tag as ATCRunway);
                // The ShortcutText picks which runway end this option stands for, and ILS is
                // offered only if that end has ILS. For example, if the high end "27" has ILS and
                // the low end "09" does not, "27" gets Visual/ILS/GPS and "09" gets Visual/GPS. An
                // option matching neither identifier keeps whatever children it already had.
                if (runway.ShortcutText == rw.HighEndIdentifier)
                {
                    if (rw.HighEndILS)
                    {
                        runway.Children = new List<MessageOption>()
                        {
                            new MessageOption()
                            {
                                Label = "Visual",
                                Code = ATCGuidanceType.Visual.ToString()
                            },
                            new MessageOption()
                            {
                                Label = "ILS",
                                Code = ATCGuidanceType.ILS.ToString(),
                            },
                            new MessageOption()
                            {
                                Label = "GPS",
                                Code = ATCGuidanceType.GPS.ToString()
                            }
                        };
                    }
                    else
                    {
                        runway.Children = new List<MessageOption>()
                        {
                            new MessageOption()
                            {
                                Label = "Visual",
                                Code = ATCGuidanceType.Visual.ToString()
                            },
                            new MessageOption()
                            {
                                Label = "GPS",
                                Code = ATCGuidanceType.GPS.ToString()
                            }
                        };
                    }
                }
                else if (runway.ShortcutText == rw.LowEndIdentifier)
                {
                    if (rw.LowEndILS)
                    {
                        runway.Children = new List<MessageOption>()
                        {
                            new MessageOption()
                            {
                                Label = "Visual",
                                Code = ATCGuidanceType.Visual.ToString()
                            },
                            new MessageOption()
                            {
                                Label = "ILS",
                                Code = ATCGuidanceType.ILS.ToString(),
                            },
                            new MessageOption()
                            {
                                Label = "GPS",
                                Code = ATCGuidanceType.GPS.ToString()
                            }
                        };
                    }
                    else
                    {
                        runway.Children = new List<MessageOption>()
                        {
                            new MessageOption()
                            {
                                Label = "Visual",
                                Code = ATCGuidanceType.Visual.ToString()
                            },
                            new MessageOption()
                            {
                                Label = "GPS",
                                Code = ATCGuidanceType.GPS.ToString()
                            }
                        };
                    }
                }
            }

            // Each insert goes to index 0, so the final order is Any Runway (Visual), (GPS),
            // (ILS), then the real runways. These entries have no children, so a pick ends at
            // depth two with the guidance code at index 1.
            runways.Insert(0, new MessageOption()
            {
                Label = "Any Runway (ILS)",
                Code = ATCGuidanceType.ILS.ToString()
            });

            runways.Insert(0, new MessageOption()
            {
                Label = "Any Runway (GPS)",
                Code = ATCGuidanceType.GPS.ToString()
            });

            runways.Insert(0, new MessageOption()
            {
                Label = "Any Runway (Visual)",
                Code = ATCGuidanceType.Visual.ToString()
            });

            if (runways != null && runways.Any())
            {
                return new MessageOption()
                {
                    Label = string.Format("{0} ({1})", airport.ICAO, airport.CapitalizedName),
                    MessageGroup = EntityState.CurrentAirport,
                    Code = airport.ICAO,
                    Tag = airport,
                    Children = runways
                };
            }
            return null;
        }

        public override void Sending()
        {
            // Derives the position from the closest airport to Receiver cast to ATCEntity. This
            // must happen before base.Sending so the value is set when the base send logic runs.
            AirplanePosition = ATCUtilities.GetAirplanePositioningFromClosestAirport(Receiver as ATCEntity);

            base.Sending();
        }

        public override string ToString(bool synth)
        {
            // Index 1 is either an "Any Runway" entry, whose Code is a guidance name, or a
            // specific runway option.
            var runwayOption = SelectedOptions[1];

            var airport = SelectedOptions[0].Code;
            var result = string.Empty;
            if (ATCAviationDataManager.AviationDataManger != null)
            {
                // Speaks the airport's SynthesizedName when the ICAO is known. Otherwise the raw
                // code from option 0 is kept.
                var airportDefinition = ATCAviationDataManager.AviationDataManger.GetAirport(airport);
                if (airportDefinition != null)
                {
                    airport = airportDefinition.SynthesizedName;
                }
            }

            var guidanceType = string.Empty;
            var runwayString = "any runway";
            // The ILS and GPS codes are used as they are, Visual is spoken as lowercase "visual",
            // and runway text stays "any runway". Any other code means a real runway: the guidance
            // comes from index 2 and the runway text from the option. For example, airport > Any
            // Runway (GPS) gives guidance "GPS" and "any runway".
            if (runwayOption.Code == ATCGuidanceType.ILS.ToString() ||
                runwayOption.Code == ATCGuidanceType.GPS.ToString())
            {
                guidanceType = runwayOption.Code;
            }
            else if (runwayOption.Code == ATCGuidanceType.Visual.ToString())
            {
                guidanceType = "visual";
            }
            else
            {
                guidanceType = SelectedOptions[2].Code;
                runwayString = runwayOption.ToString(synth);
            }

            if (string.IsNullOrEmpty(AirplanePosition))
            {
                result = string.Format("{0}, requesting {3} approach {1} at {2}",
                    Emitter.ToString(synth), runwayString, airport, guidanceType);
            }
            else
            {
                // With a position, the result reads "<emitter> is <position>, requesting visual
                // approach any runway at <airport>" for an Any Runway (Visual) pick.
                result = string.Format("{0} is {1}, requesting {4} approach {2} at {3}",
                    Emitter.ToString(synth), AirplanePosition, runwayString, airport, guidanceType);
            }

            return result;
        }
    }
}
