/*
 * Produces the aircraft's readback of an approach clearance. The approach kind defaults to ILS. It
 * switches to GPS or visual only when the emitter's flight strip records an airport, a runway and
 * a matching guidance value. The approach wording comes from the first option of the parent
 * message.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftClearedILSResponse : ATCMessage
    {
        public AircraftClearedILSResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(ApproachClearedILSRequest));
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        public override string ToString(bool synth)
        {
            // Without parent options there is nothing to read back, so an error text is returned
            // instead.
            if (this.ParentMessageOptions == null)
            {
                return string.Format("Error Generating Message (Clear ILS Response: {0})", this.Emitter.ToString(synth));
            }
            MessageOption option = this.ParentMessageOptions[0];
            ATCFlightStrip strip = ATCFlightStripsManager.GetFlightStrip(this.Emitter.ID);
            ATCGuidanceType approachType = ATCGuidanceType.ILS;
            if (strip != null && strip.State.ContainsKey(EntityState.CurrentAirport) && strip.State.ContainsKey(EntityState.CurrentRunway))
            {
                if (strip.State.ContainsKey(EntityState.ATCGuidance))
                {
                    // Matching is exact and case-sensitive; any other guidance value keeps ILS.
                    if (strip.State[EntityState.ATCGuidance] == "GPS")
                    { approachType = ATCGuidanceType.GPS; }
                    else if (strip.State[EntityState.ATCGuidance] == "Visual")
                    { approachType = ATCGuidanceType.Visual; }
                }
            }

            ApproachClearedILSRequest parentMsg = (this.ParentMessage as ApproachClearedILSRequest);

            string maintainAltString = "current altitude";
            string retVal = string.Empty;
            if (approachType == ATCGuidanceType.Visual)
            { retVal = string.Format("Cleared visual {1}, {0}", Emitter.ToString(synth), option.ToString(synth)); }
            else if (approachType == ATCGuidanceType.GPS)
            { retVal = string.Format("Cleared GPS {1}, {0}", Emitter.ToString(synth), option.ToString(synth)); }
            else
            {
                // Only the ILS wording repeats an altitude. It is taken from the parent when that
                // is an ApproachClearedILSRequest, else it stays "current altitude".
                if (parentMsg != null)
                { maintainAltString = parentMsg.MaintainAltString; }
                // approachType is always ILS in this branch, so {3} prints "ILS".
                retVal = string.Format("Maintain {1} until established on the localizer, cleared {3} {2}, {0}", Emitter.ToString(synth),
                    maintainAltString, option.ToString(synth), approachType);
            }
            return retVal;
        }
    }
}
