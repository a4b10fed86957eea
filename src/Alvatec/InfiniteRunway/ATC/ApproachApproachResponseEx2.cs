/*
 * Builds the controller's answer to AircraftApproachRequestEx2. It offers ILS, GPS, visual or
 * radar-vector approaches to one destination, plus two "unable" replies. GetDestinationAirport
 * resolves that destination from the receiver's flight strip; it is called for the labels, for
 * each runway list, and again in Sending. Each approach choice leads to runway options, and then
 * to "Continue as filed" or "Expect Vectors". Sending stores the resolved ICAO both in the
 * serialized field and in the strip's CurrentAirport state. ToString and GetShortcutName read the
 * guidance code at index 0, the runway at index 1, and the last selected option.
 */
using Alvatec.InfiniteRunway.ATC;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(new ATCEntityType[]
    {
        ATCEntityType.Approach,
        ATCEntityType.Departure,
        ATCEntityType.Center
    })]
    public class ApproachApproachResponseEx2 : ATCMessage
    {
        // These are the Codes of the two leaf options under every runway. ToString and
        // GetShortcutName only test the last selection against ContinueAsFiledID; any other last
        // code is treated as vectors.
        public const string ExpectVectorsID = "Vectors";
        public const string ContinueAsFiledID = "Filed";

        // Serialized as protobuf field 1. It is set in Sending and used by ToString and
        // GetShortcutName.
        [ProtoMember(1)]
        public string ICAO { get; set; }

        public ApproachApproachResponseEx2()
        {
            Label = "Expect Approach...";
            // Lists AircraftApproachRequestEx2 in ParentMessages, tying this response to that
            // request.
            ParentMessages.Add(typeof(AircraftApproachRequestEx2));
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            var result = base.CanShow(strip, lastReceivedMessage);

            // The base result is overwritten, so the message is shown unless the version check
            // below fails.
            result = true;

            if (!PacketVersionManager.IsCompatible(GetType(), this.Receiver.AppVersionF, false))
            {
                result = false;
            }

            return result;
        }

        public override void UpdateMessageOptions()
        {
            var option2 = string.Empty;
            // option2 receives the source label from GetDestinationAirport, giving a label suffix
            // such as " (KXYZ Flight Plan)". The suffix is omitted when no airport is resolved.
            var airport = GetDestinationAirport(ref option2);
            if (!string.IsNullOrEmpty(airport))
            {
                airport = string.Format(" ({0} {1})", airport, option2);
            }

            // The ILS entry's children come from GetAirportOptions(true), so only ILS-capable
            // runways appear. The entry is added only if at least one runway qualifies.
            var ilsOption = new MessageOption()
            {
                Label = "ILS Approach" + airport,
                Children = GetAirportOptions(true),
                MessageGroup = EntityState.ATCGuidance,
                Code =ATCGuidanceType.ILS.ToString()
            };
            if (ilsOption.Children.Any())
            {
                MessageOptions.Add(ilsOption);
            }

            // This one list instance is shared as the children of the GPS, Visual and Radar
            // Vectors entries. Radar Vectors is added even when the list is empty.
            var gpsOptions = GetAirportOptions(false);
            var gpsOption = new MessageOption()
            {
                Label = "GPS Approach" + airport,
                Children =gpsOptions,
                MessageGroup = EntityState.ATCGuidance,
                Code =ATCGuidanceType.GPS.ToString()
            };
            if (gpsOption.Children.Any())
            {
                MessageOptions.Add(gpsOption);
            }

            var visualOptions = new MessageOption()
            {
                Label = "Visual Approach" + airport,
                Children = gpsOptions,
                MessageGroup = EntityState.ATCGuidance,
                Code =ATCGuidanceType.Visual.ToString()
            };


            if (visualOptions.Children.Any())
            {
                MessageOptions.Add(visualOptions);
            }

            MessageOptions.Add(new MessageOption()
            {
                Label = "Radar Vectors" + airport,
                Children =gpsOptions,
                MessageGroup = EntityState.ATCGuidance,
                Code =ATCGuidanceType.RadarVectors.ToString()
            });

            // ToString and GetShortcutName recognise the two unable replies by the codes "unable1"
            // and "unable2". The single "Confirm?" child has no Code.
            MessageOptions.Add(new MessageOption()
            {
                Label = "Unable (Outside of Coverage Area)",
                Code = "unable1",
                Children = new List<MessageOption>()
                        {
                            new MessageOption()
                            {
                                Label = "Confirm?"
                            }
                        }
            });

            MessageOptions.Add(new MessageOption()
            {
                Label = "Unable at this time",
                Code = "unable2",
                Children = new List<MessageOption>()
                        {
                            new MessageOption()
                            {
                                Label = "Confirm?"
                            }
                        }
            });
        }

        // Returns an empty list when no destination resolves. Otherwise it passes the two
        // follow-up options to GetRunwayOptions, which builds the runway list for the destination,
        // filtered to ILS when ilsOnly is true.
        private List<MessageOption> GetAirportOptions(bool ilsOnly)
        {
            var options = new List<MessageOption>();
            var destinationSource = string.Empty;
            var icao = GetDestinationAirport(ref destinationSource);
            if (!string.IsNullOrEmpty(icao))
            {
                ATCAirportDefinition destination = ATCAviationDataManager.AviationDataManger.GetAirport(icao);
                var optionsAvailable = new List<MessageOption>();
                optionsAvailable.Add(new MessageOption()
                {
                    Label = "Continue as filed",
                    Code = ContinueAsFiledID
                });

                optionsAvailable.Add(new MessageOption()
                {
                    Label = "Expect Vectors",
                    Code = ExpectVectorsID
                });
                var runwayOptions = ATCUtilities.GetRunwayOptions(destination, optionsAvailable, ilsOnly);
                options.AddRange(runwayOptions);
            }

            return options;
        }

        // The flight plan's destination code is taken first, and the strip's CurrentAirport
        // overrides it. If the result is not a known airport, the airport nearest the emitter
        // replaces it. For example, a plan with KAAA and a strip with a known KBBB return KBBB
        // with "Flight Strip". Without a strip, the result stays string.Empty and
        // destinationSource is not touched.
        private string GetDestinationAirport(ref string destinationSource)
        {
            string icao = string.Empty;
            var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (strip != null)
            {
                if (strip.FlightPlan != null && !string.IsNullOrEmpty(strip.FlightPlan.DestinationAirportCode))
                {
                    icao = strip.FlightPlan.DestinationAirportCode;
                    destinationSource = "Flight Plan";
                }

                if (strip.State.ContainsKey(EntityState.CurrentAirport))
                {
                    icao = strip.State[EntityState.CurrentAirport];
                    destinationSource = "Flight Strip";
                }

                // This also covers the case where neither the plan nor the strip supplied a code.
                if (ATCAviationDataManager.AviationDataManger.GetAirport(icao) == null)
                {
                    var entity = Emitter as ATCEntity;
                    if (entity != null)
                    {
                        var nearestAirport = ATCAviationDataManager.AviationDataManger.GetNearestAirport(entity.Location);
                        if (nearestAirport != null)
                        {
                            icao = nearestAirport.ICAO;
                            destinationSource = "Default";
                        }
                    }
                }
            }

            return icao;
        }

        public override void Sending()
        {
            var source = string.Empty;
            // Resolves the airport again at send time and writes it into the strip's
            // CurrentAirport. Later messages such as ApproachClearedILSRequest read that state.
            // The write happens before the empty check, so the strip is updated even when the
            // exception follows.
            ICAO = GetDestinationAirport(ref source);
            var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (strip != null)
            {
                strip.State[EntityState.CurrentAirport] = ICAO;
            }

            if (string.IsNullOrEmpty(ICAO))
            {
                // Throwing here stops the send when no airport could be found.
                throw new Exception(string.Format("ILS Approach Response: no airport in flight strip for: {0}",Receiver.ID));
            }
        }

        public override string ToString(bool synth)
        {
            var result = string.Empty;
            // The unable codes short-circuit. Otherwise index 0 holds the guidance code and index
            // 1 holds the runway.
            var op1 = SelectedOptions[0].Code;
            if (op1 == "unable1")
            {
                result = string.Format("{0}, requested airport is outside of coverage area. Proceed on course.", Receiver.ToString(synth));
            }
            else if (op1 == "unable2")
            {
                result = string.Format("{0}, unable to provide services to this airport at the moment. Proceed on course.", Receiver.ToString(synth));
            }
            else
            {
                var isILS = op1 == ATCGuidanceType.ILS.ToString();
                var isGPS = op1 == ATCGuidanceType.GPS.ToString();
                var isVisual = op1 == ATCGuidanceType.Visual.ToString();
                var runway = SelectedOptions[1];
                var airport = ATCAviationDataManager.AviationDataManger.GetAirport(ICAO);
                var airportShortcut = ICAO;
                if (airport != null)
                {
                    airportShortcut = airport.SynthesizedName;
                }

                // The phrase is chosen from the last selection. For example, ILS, a runway and
                // "Continue as filed" read "<receiver>, continue as filed, expect the ILS approach
                // <runway> at <airport>". The final else branch covers Radar Vectors and always
                // says "expect vectors for".
                var expectString = "expect vectors for";
                if (SelectedOptions.Last().Code == ContinueAsFiledID)
                {
                    expectString = "continue as filed, expect";
                }

                if (isILS)
                {
                    result = string.Format("{0}, {3} the ILS approach {1} at {2}",
                        Receiver.ToString(synth), runway.ToString(synth), airportShortcut, expectString);
                }
                else if (isGPS)
                {
                    result = string.Format("{0}, {3} the GPS approach {1} at {2}",
                        Receiver.ToString(synth), runway.ToString(synth), airportShortcut, expectString);
                }
                else if (isVisual)
                {
                    result = string.Format("{0}, {3} the visual approach {1} at {2}",
                        Receiver.ToString(synth), runway.ToString(synth), airportShortcut, expectString);
                }
                else
                {
                    result = string.Format("{0}, expect vectors for {1} at {2}",
                        Receiver.ToString(synth), runway.ToString(synth), airportShortcut);
                }
            }

            return result;
        }

        public override string GetShortcutName()
        {
            //the shortcut names of the message options are important for this class
            if (SelectedOptions.Count == 0)
            {
                return string.Empty;
            }
            else
            {
                // For example, GPS with runway shortcut "27" and Continue as filed gives "Expect
                // GPS 27 <ICAO> (F)". A selection with only one level and no unable code yields
                // string.Empty.
                var option1 = SelectedOptions[0];
                var guidanceType = option1.Code;
                if (guidanceType == "unable1")
                {
                    return "Unable out of area";
                }
                else if (guidanceType == "unable2")
                {
                    return "Unable at this time";
                }
                else if (SelectedOptions.Count > 1)
                {
                    var runway = SelectedOptions[1];
                    var expectInfo = " (V)";
                    if (SelectedOptions.Last().Code == ContinueAsFiledID)
                    {
                        expectInfo = " (F)";
                    }

                    if (guidanceType == ATCGuidanceType.ILS.ToString())
                    {
                        return string.Format("Expect ILS {0} {1}{2}", runway.ShortcutText, ICAO, expectInfo);
                    }
                    else if (guidanceType == ATCGuidanceType.GPS.ToString())
                    {
                        return string.Format("Expect GPS {0} {1}{2}", runway.ShortcutText, ICAO, expectInfo);
                    }
                    else if (guidanceType == ATCGuidanceType.RadarVectors.ToString())
                    {
                        return string.Format("Expect RV {0} {1}{2}", runway.ShortcutText, ICAO, expectInfo);
                    }
                    else
                    {
                        // Any guidance code not matched above, including Visual, falls through to
                        // the "Expect Visual" text.
                        return string.Format("Expect Visual {0} {1}{2}", runway.ShortcutText, ICAO, expectInfo);
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
