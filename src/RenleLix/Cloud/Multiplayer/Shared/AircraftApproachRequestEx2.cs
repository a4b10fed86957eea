/*
 * Builds the aircraft's approach request: a menu of airports, each with its runways and guidance
 * types, and the text for the chosen entry. UpdateMessageOptions gathers airports in range of the
 * emitter, moves the flight plan destination to the top, and appends the result to MessageOptions.
 * AddAirportRunways builds each airport's submenu. Sending stores where the aircraft is relative
 * to the closest airport in the serialized AirplanePosition, so ToString can phrase the request
 * with or without a position. CanShow also hides the message when this packet type is not
 * compatible with the receiver's app version.
 */
namespace RenleLix.Cloud.Multiplayer.Shared {
    using ProtoBuf;
    using System.Collections.Generic;
    using System.Linq;
    using Models.DataTransfer;
    using Multiplayer.Shared;

    [ProtoContract]
    [MessageMetadata(new ATCEntityType[] {
            ATCEntityType.Approach,
            ATCEntityType.Center,
            ATCEntityType.Departure})]
    public class AircraftApproachRequestEx2 : ATCMessage {
        // Position text set at send time; a null or empty value makes ToString leave out the "is
        // ..." clause.
        [ProtoMember(1)]
        public string AirplanePosition { get; set; }

        public AircraftApproachRequestEx2() {
            this.Label = "Request Approach";
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage) {
            bool show = base.CanShow(strip, lastReceivedMessage);

            // The base rules may allow the message, but it is still hidden when
            // PacketVersionManager reports this type as incompatible with the receiver's reported
            // app version.
            if (!PacketVersionManager.IsCompatible(GetType(), this.Receiver.AppVersionF, false)) {
                show = false;
            }
            return show;
        }

        public override void UpdateMessageOptions() {
            List<MessageOption> airportOptions = new List<MessageOption>();
            // Each airport in range becomes one top-level option; any airport for which
            // AddAirportRunways returns null is skipped.
            foreach (var airport in ATCAviationDataManager.AviationDataManger.GetAirportsInRange(Emitter.Location)) {
                var options = AddAirportRunways(airport);
                if (options != null) {
                    airportOptions.Add(options);
                }                

            }
            ATCFlightStrip strip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
            if ((strip != null) && (strip.FlightPlan != null) && (strip.FlightPlan.DestinationAirport != null)) {
                MessageOption opt = null;
                // Matching is by ICAO code; if several options share the code, the last match is
                // kept.
                foreach (var o in airportOptions) {
                    if (o.Code == strip.FlightPlan.DestinationAirport.ICAO) {
                        opt = o;
                    }
                }
                // The destination always goes first. If it is already in range, it is moved;
                // otherwise it is built separately and inserted, so it appears even outside range.
                // Example: [A, B, DEST] becomes [DEST, A, B].
                if (opt != null) {
                    airportOptions.Remove(opt);
                    airportOptions.Insert(0, opt);
                } else { 
                    var options = AddAirportRunways(strip.FlightPlan.DestinationAirport);
                    if (options != null) {
                        airportOptions.Insert(0, options);
                    }
                }
            }

            // A single disabled placeholder keeps the menu from being empty when no airport
            // produced options.
            if (airportOptions.Count == 0) {
                airportOptions.Add(new MessageOption() { Label = "No Available Approaches", Enabled = false });
            }
            // The new options are appended, so any options already in MessageOptions stay ahead of
            // them.
            this.MessageOptions.AddRange(airportOptions);
        }

        // Returns one airport option whose children are three "Any Runway" entries followed by the
        // runway ends, each runway end with its own submenu of guidance types.
        static MessageOption AddAirportRunways(ATCAirportDefinition airport) {
            List<MessageOption> runwayOptions = ATCUtilities.GetRunwayOptions(airport);
            foreach (var option in runwayOptions) {
                option.MessageGroup = 0;
                // Tag is read as an ATCRunway. Matching ShortcutText against the high or low end
                // identifier decides which end's ILS flag applies; an option matching neither end
                // gets no children.
                ATCRunway runway = option.Tag as ATCRunway;
                if (option.ShortcutText == runway.HighEndIdentifier) {
                    if (runway.HighEndILS) {
                        // ILS is offered only when that runway end has ILS; Visual and GPS are
                        // offered for every matched end.
                        option.Children = new List<MessageOption>() { new MessageOption() { Label = "Visual", Code = ATCGuidanceType.Visual.ToString() }, new MessageOption() { Label = "ILS", Code = ATCGuidanceType.ILS.ToString() }, new MessageOption() { Label = "GPS", Code = ATCGuidanceType.GPS.ToString() } };
                    } else { 
                        option.Children = new List<MessageOption>() { new MessageOption() { Label = "Visual", Code = ATCGuidanceType.Visual.ToString() }, new MessageOption() { Label = "GPS", Code = ATCGuidanceType.GPS.ToString() } };
                    }
                } else if (option.ShortcutText == runway.LowEndIdentifier) {
                    if (runway.LowEndILS) {
                        option.Children = new List<MessageOption>() { new MessageOption() { Label = "Visual", Code = ATCGuidanceType.Visual.ToString() }, new MessageOption() { Label = "ILS", Code = ATCGuidanceType.ILS.ToString() }, new MessageOption() { Label = "GPS", Code = ATCGuidanceType.GPS.ToString() } };
                    } else { 
                        option.Children = new List<MessageOption>() { new MessageOption() { Label = "Visual", Code = ATCGuidanceType.Visual.ToString() }, new MessageOption() { Label = "GPS", Code = ATCGuidanceType.GPS.ToString() } };
                    }
                }
            }

            // Each insert at index 0 pushes the earlier ones down, so the final order is Visual,
            // GPS, ILS, then the runways.
            runwayOptions.Insert(0, new MessageOption() { Label = "Any Runway (ILS)", Code = ATCGuidanceType.ILS.ToString() });
            runwayOptions.Insert(0, new MessageOption() { Label = "Any Runway (GPS)", Code = ATCGuidanceType.GPS.ToString() });
            runwayOptions.Insert(0, new MessageOption() { Label = "Any Runway (Visual)", Code = ATCGuidanceType.Visual.ToString() });

            if ((runwayOptions != null) && (runwayOptions.Any())) {
                // Code holds the ICAO code, which ToString later looks up to get the airport's
                // spoken name.
                return new MessageOption() { Label = string.Format("{0} ({1})", airport.ICAO, airport.CapitalizedName), MessageGroup = EntityState.CurrentAirport, Code = airport.ICAO, Tag = airport, Children = runwayOptions };
            }
            return null;
        }

        public override void Sending() {
            // Position is computed from the emitter just before the base send, so it travels in
            // the serialized field.
            this.AirplanePosition = ATCUtilities.GetAirplanePositioningFromClosestAirport(Emitter as ATCEntity);
            base.Sending();
        }

        public override string ToString(bool synth) {
            // SelectedOptions[0] is the airport. SelectedOptions[1] is either an "Any Runway"
            // entry, whose Code is a guidance type, or a runway whose chosen guidance child is at
            // [2].
            var approachType = SelectedOptions[1];
            string airport = SelectedOptions[0].Code;
            // Falls back to the raw ICAO code when no aviation data or no matching airport is
            // available.
            if (ATCAviationDataManager.AviationDataManger != null) {
                ATCAirportDefinition apt = ATCAviationDataManager.AviationDataManger.GetAirport(airport);
                if (apt != null) {
                    airport = apt.SynthesizedName;
                }
            }
            string str = string.Empty;


            string approach = string.Empty;
            string runway = "any runway";
            // For an "Any Runway" pick, ILS or GPS is spoken as the code name, Visual as "visual",
            // and the runway stays "any runway".
            if ((approachType.Code == ATCGuidanceType.ILS.ToString()) || (approachType.Code == ATCGuidanceType.GPS.ToString())) {
                approach = approachType.Code;
            } else if (approachType.Code == ATCGuidanceType.Visual.ToString()) {
                approach = "visual";
            } else {
                // For a specific runway, the guidance type comes from the child at [2] and the
                // runway text comes from the runway option itself.
                approach = SelectedOptions[2].Code;
                runway = approachType.ToString(synth);
            }
            // Example without a position: "<emitter>, requesting ILS approach any runway at
            // <airport>".
            if (string.IsNullOrEmpty(AirplanePosition)) {
                str = string.Format("{0}, requesting {3} approach {1} at {2}", Emitter.ToString(synth), runway, airport, approach);
            } else {
                str = string.Format("{0} is {1}, requesting {4} approach {2} at {3}", Emitter.ToString(synth), AirplanePosition, runway, airport, approach);
            }
            return str;
        }
    }
}
