/*
 * Issues the approach clearance for the runway and airport already stored in the receiver's flight
 * strip. The guidance type is read from the strip's ATCGuidance state, and the menu offers at most
 * one option: the runway option whose Code equals the stored runway identifier. Sending captures
 * the airport and an altitude text, ToString phrases the clearance from GuidanceType, and
 * UpdateFlightStrip drops the airspeed assignments before the base update.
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
        ATCEntityType.Departure,
        ATCEntityType.Center
    })]
    public class ApproachClearedILSRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string ICAO { get; set; }

        [ProtoMember(2)]
        public string MaintainAltString { get; set; }

        [ProtoMember(3)]
        public ATCGuidanceType GuidanceType { get; set; }

        public ApproachClearedILSRequest()
        {
            Label = "Clear for Approach";
        }

        public override bool CanShow(ATCFlightStrip strip, MessageBase lastReceivedMessage)
        {
            var result = base.CanShow(strip, lastReceivedMessage);
            // The base result is replaced. The message is shown only when the strip holds both a
            // current runway and a current airport, for example after ApproachApproachResponseEx2
            // stored CurrentAirport.
            if (strip != null && strip.State != null
                && strip.State.ContainsKey(EntityState.CurrentRunway)
                && strip.State.ContainsKey(EntityState.CurrentAirport))
            {
                result = true;
            }
            else
            {
                result = false;
            }
            
            return result;
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            // Clears airspeed requirement and assigned speed before the base strip update runs.
            flightStrip.RemoveState(EntityState.AirspeedRequirement);
            flightStrip.RemoveState(EntityState.AssignedAirspeed);

            base.UpdateFlightStrip(flightStrip);
        }

        public override void UpdateMessageOptions()
        {
            var options = new List<MessageOption>();
            var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (strip != null && strip.State.ContainsKey(EntityState.CurrentAirport) &&
                strip.State.ContainsKey(EntityState.CurrentRunway))
            {
                var ICAO = strip.State[EntityState.CurrentAirport];
                var runwayIdentifier = strip.State[EntityState.CurrentRunway];

                //go to airport and check for that runway identifier
                var guidanceType = ATCGuidanceType.ILS;
                // Only the exact strings "GPS" and "Visual" change the guidance. A missing state
                // or any other value keeps ILS.
                if (strip.State.ContainsKey(EntityState.ATCGuidance))
                {
                    if (strip.State[EntityState.ATCGuidance] == "GPS")
                    {
                        guidanceType = ATCGuidanceType.GPS;
                    }
                    else if (strip.State[EntityState.ATCGuidance] == "Visual")
                    {
                        guidanceType = ATCGuidanceType.Visual;
                    }
                }

                // Stored in the serialized property (field 3) because ToString picks its wording
                // from it.
                GuidanceType = guidanceType;
                // For ILS, only ILS runways are listed, so the stored runway is found only if it
                // supports ILS. If there is no match, MessageOptions stays empty and ToString
                // returns string.Empty.
                var possibleRunwayOption = ATCUtilities.GetRunwayOptions(ATCAviationDataManager.AviationDataManger.GetAirport(ICAO), null, guidanceType == ATCGuidanceType.ILS)
                    .Where(x => x.Code == runwayIdentifier).FirstOrDefault();
                if (possibleRunwayOption != null)
                {
                    options.Add(possibleRunwayOption);
                }
            }

            MessageOptions.AddRange(options);
        }

        public override void Sending()
        {
            var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            if (strip != null)
            {
                if (strip.State.ContainsKey(EntityState.CurrentAirport))
                {
                    ICAO = strip.State[EntityState.CurrentAirport];
                }
                // Defaults to "current altitude" and is replaced by the strip's assigned altitude
                // when one is recorded.
                MaintainAltString = "current altitude";
                if (strip.State.ContainsKey(EntityState.AssignedAltitude))
                {
                    MaintainAltString = string.Format("{0}", strip.State[EntityState.AssignedAltitude]);
                }
            }

            base.Sending();
        }

        public override string ToString(bool synth)
        {
            if (SelectedOptions.Any())
            {
                var runway = SelectedOptions[0];
                if (GuidanceType == ATCGuidanceType.Visual)
                {
                    return string.Format("{0}, cleared visual approach {1}.",
                        Receiver.ToString(synth), runway.ToString(synth));
                }
                else if (GuidanceType == ATCGuidanceType.GPS)
                {
                    return string.Format("{0}, cleared GPS approach {1}.",
                        Receiver.ToString(synth), runway.ToString(synth));
                }
                else
                {
                     // This branch is reached for every GuidanceType other than Visual and GPS.
                     // For ILS it reads "<receiver>, cleared ILS <runway> approach."
                     return string.Format("{0}, cleared {3} {2} approach.",
                        Receiver.ToString(synth), MaintainAltString,
                        runway.ToString(synth), GuidanceType == ATCGuidanceType.ILS ? "ILS" : "GPS");
                }
                
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
