/*
 * Controller reply to an ILS approach request, limited to the airport already stored in the
 * receiver's flight strip. The option tree offers ILS-only runways, all runways for radar vectors,
 * or one of two refusals, each refusal followed by a single Confirm step. Sending copies the
 * strip's current airport into the serialized ICAO field and throws when there is none. ToString
 * and GetShortcutName then branch on the first selected code: 'unable1' and 'unable2' for
 * refusals, a guidance type name otherwise.
 */
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoBuf.ProtoContract]
    [MessageMetadata(new[] {ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center,})]
    public class ApproachApproachResponse : ApproachVectoringRequest
    {
        [ProtoBuf.ProtoMember(1)]
        public string ICAO { get; set; }

        public ApproachApproachResponse()
        {
            Label = "Respond to ILS Approach Request (OLD)";
            // Registers the ILS request type as this reply's parent message.
            ParentMessages.Add(typeof(AircraftApproachRequest));
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            var canShow = base.CanShow(strip, lastReceivedMessage);
            // The base result is replaced: the reply shows only for a strip whose state holds both
            // a current runway and a current airport.
            if (strip != null && strip.State != null && strip.State.ContainsKey(EntityState.CurrentRunway) && strip.State.ContainsKey(EntityState.CurrentAirport))
            {
                canShow = true;
            }
            else
            {
                canShow = false;
            }

            return canShow;
        }

        public override void UpdateMessageOptions()
        {
            MessageOptions.Add(new MessageOption
            {
                Label = "ILS Approach",
                Children = GetAirportOptions(true),
                MessageGroup = EntityState.ATCGuidance,
                Code = ATCGuidanceType.ILS.ToString()
            });
            MessageOptions.Add(new MessageOption
            {
                Label = "Radar Vectors",
                Children = GetAirportOptions(false),
                MessageGroup = EntityState.ATCGuidance,
                Code = ATCGuidanceType.RadarVectors.ToString()
            });
            // Refusal options carry fixed codes that ToString and GetShortcutName compare against,
            // and the Confirm child gives them a second selection level like the runway choices.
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
            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            // With no strip or no current airport the list is empty, leaving that guidance option
            // without children.
            if (flightStrip != null && flightStrip.State.ContainsKey(EntityState.CurrentAirport))
            {
                var code = flightStrip.State[EntityState.CurrentAirport];
                // ilsOnly is passed as the third argument: true for the ILS branch, false for
                // radar vectors.
                var list = ATCUtilities.GetRunwayOptions(ATCAviationDataManager.AviationDataManger.GetAirport(code), null, ilsOnly);
                items.AddRange(list);
            }

            return items;
        }

        public override void Sending()
        {
            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (flightStrip != null && flightStrip.State.ContainsKey(EntityState.CurrentAirport))
            {
                // ICAO comes from the strip, not from the request, so the reply names whatever
                // airport the strip holds at send time.
                ICAO = flightStrip.State[EntityState.CurrentAirport];
                return;
            }

            // Without a strip airport the reply cannot name its airport, so sending is stopped
            // with an exception.
            throw new System.Exception(string.Format("ILS Approach Response: no airport in flight strip for: {0}", Receiver.ID));
        }

        public override string ToString(bool synth)
        {
            var text = string.Empty;
            var code = SelectedOptions[0].Code;
            if (code == "unable1")
            {
                text = string.Format("{0}, requested airport is outside of coverage area. Proceed on course.", Receiver.ToString(synth));
            }
            else if (code == "unable2")
            {
                text = string.Format("{0}, unable to provide services to this airport at the moment. Proceed on course.", Receiver.ToString(synth));
            }
            else
            {
                // The first selected code is the guidance type name; any code other than ILS, here
                // radar vectors, takes the runway-closed wording.
                var isILS = code == ATCGuidanceType.ILS.ToString();
                var messageOption = SelectedOptions[1];
                var airport = ATCAviationDataManager.AviationDataManger.GetAirport(ICAO);
                var icao = ICAO;
                if (airport != null)
                {
                    icao = airport.SynthesizedName;
                }

                if (isILS)
                {
                    text = string.Format("{0}, expect vectors for the ILS approach {1} at {2}", Receiver.ToString(synth), messageOption.ToString(synth), icao);
                }
                else
                {
                    text = string.Format("{0}, requested runway is closed, expect vectors for {1} at {2}", Receiver.ToString(synth), messageOption.ToString(synth), icao);
                }
            }

            return text;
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
                // Uses the runway option's Label, so any suffix in that label appears in the
                // shortcut name too.
                return string.Format("Expect ILS {0} {1}", messageOption.Label, ICAO);
            }

            return string.Empty;
        }
    }
}
