/*
 * Builds an airborne pilot's initial inbound call to a tower. UpdateMessageOptions takes ATIS from
 * the emitter's flight strip, builds a menu of landing type, then approach kind, then runway, and
 * records the aircraft's position. Sending refreshes that position just before transmission.
 * SetState marks touch-and-go selections for local guidance. ToString picks one of three phrasings
 * depending on how many levels of the menu were selected. AirplanePosition and ATISInformation are
 * protobuf members, so they travel with the message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftInboundRequest : ATCMessage
    {
        /// <summary>
        /// Describes where the aircraft is relative to the receiving airport and is refreshed by
        /// UpdatePosition. It is spoken only in the two "inbound for" phrasings, not in the
        /// instrument or visual approach phrasing.
        /// </summary>
        [ProtoMember(1)]
        public string AirplanePosition { get; set; }

        /// <summary>
        /// Holds the ATIS string from the flight strip. It stays unset when no strip or no ATIS is
        /// found, and in that case ToString leaves out the "with information" clause.
        /// </summary>
        [ProtoMember(2)]
        public string ATISInformation { get; set; }

        /// <summary>
        /// Codes for the approach options. They are stored as strings in MessageOption.Code and
        /// compared as strings in ToString, so "Send" is "0" and a specific-runway request is "5".
        /// </summary>
        public const int NoRequest = 0;
        public const int SpecialRunwayRequest = 5;
        public const int ILS = 1;
        public const int GPS = 2;
        public const int Visual = 3;

        public AircraftInboundRequest()
        {            
            Label = "Call Inbound";
        }

        public override void UpdateMessageOptions()
        {
            // The flight strip is looked up by the emitter's ID; if there is no strip,
            // ATISInformation is left as it was.
            var flightstrip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);

            if (flightstrip != null)
            {
                string atis, closed;

                // Receiver is cast to ATCEntity and dereferenced directly, so this call requires
                // the receiver to be an ATCEntity. The out parameter returns the closure text
                // alongside the ATIS.
                atis = flightstrip.GetATISInformation((Receiver as ATCEntity).AirportDefinition.ICAO, out closed);

                if (!string.IsNullOrEmpty(atis))
                {                    
                    ATISInformation = atis;
                    
                    bool noPattern = closed.Contains("no_pattern_work");
                }
            }

            // This one runway list instance becomes the children of every approach option below,
            // so tagging each runway with CurrentRunway here applies to all of those branches.
            var runwayOptions = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);

            foreach (var option in runwayOptions)
            {
                option.MessageGroup = EntityState.CurrentRunway;
            }

            // Second menu level. "Send" has no children, which ends the selection after two picks;
            // every other entry leads on to a runway, giving three picks.
            var approachOptions = new List<MessageOption>()
            {
                new MessageOption() { Label = "Send", Code = NoRequest.ToString(), Children = null },
                 new MessageOption() { Label = "Request Specific Runway", Children = runwayOptions, Code = SpecialRunwayRequest.ToString() },
                new MessageOption() { Label = "On the ILS", Children = runwayOptions, Code = ILS.ToString() },
                new MessageOption() { Label = "On the GPS", Children = runwayOptions, Code = GPS.ToString() },
                new MessageOption() { Label = "On the Visual", Children = runwayOptions, Code = Visual.ToString()}
            };

            // Top menu level, the landing type. Both entries share the approach list, so the tree
            // runs landing type, then approach, then runway. For example, Touch and Go, then On
            // the GPS, then a runway leaves three entries in SelectedOptions.
            var landingOptions = new List<MessageOption>() {
              new MessageOption() { Label = "Landing", Code = LandingType.Landing.ToString(), Children = approachOptions },
              new MessageOption() { Label = "Touch and Go", Code = LandingType.Option.ToString(),  Children = approachOptions } };

            MessageOptions.AddRange(landingOptions);

            // The position is captured when the menu is built and captured again in Sending.
            UpdatePosition();
        }

        public override void SetState()
        {
            // Picking Touch and Go (LandingType.Option) at any level sets ATCGuidance to Local
            // before the base SetState runs. A full-stop landing leaves the guidance entry
            // unchanged.
            if (SelectedOptions.Where(x => x.Code == LandingType.Option.ToString()).Any())
            {
                State[EntityState.ATCGuidance] = ATCGuidanceType.Local.ToString();
            }
                

            base.SetState();
        }

        public override void Sending()
        {
            // Re-reads the position at send time so the spoken position matches the moment of
            // transmission, not the moment the menu was built.
            UpdatePosition();
            base.Sending();
        }

        private void UpdatePosition()
        {
            // We try to update position
            AirplanePosition = ATCUtilities.GetAirplanePositioning(Receiver as ATCEntity);
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override string ToString(bool synth)
        {
            string result = string.Empty;

            string atis = string.Empty;

            if (!string.IsNullOrEmpty(ATISInformation))
            {
                atis = $" with information {ATISInformation}";
            }

            // Three selections mean a runway was chosen under an approach option or under the
            // specific-runway option; two selections mean "Send" was picked at the second level.
            if (SelectedOptions.Count == 3)
            {
                // Instrument and visual approaches leave out the position and name the runway
                // after the approach. Code "5", the specific-runway request, goes to the else
                // branch instead.
                if (SelectedOptions[1].Code == ILS.ToString() || SelectedOptions[1].Code == GPS.ToString() || SelectedOptions[1].Code == Visual.ToString())
                {
                    string touchgo = string.Empty;

                    if (SelectedOptions[0].Code == LandingType.Option.ToString())
                    {
                        touchgo = " for Touch and Go";
                    }

                    // The synthesizable form spells ILS as "I L S" so it is spoken letter by
                    // letter. GPS and Visual use the same text in both forms.
                    string spoken = synth ? "I L S" : "ILS";

                    if (SelectedOptions[1].Code == GPS.ToString())
                        spoken = "GPS";

                    if (SelectedOptions[1].Code == Visual.ToString())
                        spoken = "Visual";


                    // touchgo is empty for a full-stop landing. For example, Touch and Go, then On
                    // the GPS, then a runway reads "inbound on the GPS", then " for Touch and Go",
                    // then the runway, then any ATIS clause.
                    result = $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, inbound on the {spoken} {touchgo} {SelectedOptions[2].ToString(synth)}{atis}";
                }
                else
                {
                    // For a specific-runway request, the position and landing type come first, and
                    // the chosen runway is phrased as a request at the end.
                    result = $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)} is {AirplanePosition}, inbound for {SelectedOptions[0].ToString(synth)}{atis}, requesting {SelectedOptions[2].ToString(synth)}";
                }
            }
            else
            {
                // When "Send" was picked at the second level, only the landing type, the position
                // and any ATIS are spoken.
                result = $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)} is {AirplanePosition}, inbound for {SelectedOptions[0].ToString(synth)}{atis}";
            }

            return result;
        }
    }
}
