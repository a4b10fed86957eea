/*
 * Produces the aircraft's readback of a vectoring instruction from ApproachVectoringRequest,
 * optionally followed by an approach clearance. Sending copies the turn direction, the altitude
 * change and any clearance flags, with their maintain-altitude text, from the parent. ToString
 * builds the instruction from whichever heading and altitude options the parent carries. It then
 * adds at most one clearance and ends with the emitter text.
 */
using System;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftVectoringResponse : ATCMessage
    {
        [ProtoMember(1)]
        public TurnDirection Direction { get; set; }

        [ProtoMember(2)]
        public AltitudeChange Climb { get; set; }

        [ProtoMember(3)]
        public string MaintainAltString { get; set; }

        [ProtoMember(4)]
        public bool IncludesILSClearance { get; set; }

        [ProtoMember(5)]
        public bool IncludesGPSClearance { get; set; }

        [ProtoMember(6)]
        public bool IncludeVisualClearance { get; set; }

        public AircraftVectoringResponse()
        {
            Label = "Reply";
            this.ParentMessages.Add(typeof(ApproachVectoringRequest));
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        public override void Sending()
        {
            // The parent must be an ApproachVectoringRequest; any other parent throws
            // InvalidCastException before base.Sending.
            if (this.ParentMessage is ApproachVectoringRequest)
            {
                ApproachVectoringRequest castMessage = (this.ParentMessage as ApproachVectoringRequest);
                Direction = castMessage.Direction;
                Climb = castMessage.Climb;
                // Clearance fields are copied only when the parent grants at least one clearance;
                // otherwise they keep their existing values.
                if (castMessage != null && (castMessage.IncludesILSClearance || castMessage.IncludesGPSClearance || castMessage.IncludesVisualClearance))
                {
                    IncludesILSClearance = castMessage.IncludesILSClearance;
                    IncludesGPSClearance = castMessage.IncludesGPSClearance;
                    IncludeVisualClearance = castMessage.IncludesVisualClearance;
                    // Starts from "current altitude" and then takes the parent's
                    // MaintainAltString.
                    MaintainAltString = "current altitude";
                    if (castMessage != null)
                    {
                        MaintainAltString = castMessage.MaintainAltString;
                    }
                }
            }
            else
            {
                throw new InvalidCastException(String.Format("Parent Message is of unexpected type: {0}", this.ParentMessage));
            }
            base.Sending();
        }

        public override string ToString(bool synth)
        {
            string retVal = string.Empty;
            // The first parent option in the altitude group and the first in the heading group
            // decide which of four wordings applies.
            MessageOption opta = this.ParentMessageOptions.Where(x => x.MessageGroup == EntityState.AssignedAltitude).FirstOrDefault();
            MessageOption optb = this.ParentMessageOptions.Where(x => x.MessageGroup == EntityState.AssignedHeading).FirstOrDefault();
            string climbText = string.Empty;
            if (Climb == AltitudeChange.Climb)
            {
                climbText = "climb and maintain";
            }
            else if (Climb == AltitudeChange.Descend)
            {
                climbText = "descend and maintain";
            }
            else if (Climb == AltitudeChange.Maintain)
            {
                climbText = "maintain";
            }

            // Altitude only gives, for example, "climb and maintain <altitude>". Heading only
            // gives "Turn <direction> Heading <heading>". Both together join the two with a comma.
            if (opta != null && optb == null)
            {
                retVal = string.Format("{1} {2}", Emitter.ToString(synth), climbText, opta.ToString(synth));
            }
            else if (opta == null && optb != null)
            {
                retVal = string.Format("Turn {1} Heading {2}", Emitter.ToString(synth), Direction, optb.ToString(synth));
            }
            else if (opta != null && optb != null)
            {
                retVal = string.Format("Turn {1} Heading {2}, {3} {4}", Emitter.ToString(synth), Direction, optb.ToString(synth), climbText, opta.ToString(synth));
            }
            else
            {
                // With neither option, a first-option Code of "7" reads "Continue as filed", and
                // any other code reads "Resume own navigation".
                if (this.ParentMessageOptions[0].Code == 7.ToString())
                {
                    retVal = "Continue as filed";
                }
                else
                {
                    retVal = "Resume own navigation";
                }
            }

            // ILS takes precedence over GPS, and GPS over visual; the approach text comes from the
            // parent's last option. Inside this branch the ILS flag is true, so the clearance
            // reads "cleared ILS".
            if (this.IncludesILSClearance)
            {
                MessageOption optga = this.ParentMessageOptions.Last();
                retVal += string.Format(", Maintain {0} until established on the localizer, cleared {1} {2}", MaintainAltString,
                    IncludesILSClearance ? "ILS" : "GPS", optga.ToString(synth));
            }
            else if (this.IncludesGPSClearance)
            {
                MessageOption optgb = this.ParentMessageOptions.Last();
                retVal += string.Format(", cleared GPS {0}", optgb.ToString(synth));
            }
            else if (this.IncludeVisualClearance)
            {
                MessageOption optgc = this.ParentMessageOptions.Last();
                retVal += string.Format(", cleared visual {0}", optgc.ToString(synth));
            }

            // The emitter text always ends the readback. For example, a heading and descent with
            // an ILS clearance give "Turn <direction> Heading <heading>, descend and maintain
            // <altitude>, Maintain <alt> until established on the localizer, cleared ILS
            // <approach>, <emitter>".
            retVal += string.Format(", {0}", Emitter.ToString(synth));
            return retVal;
        }
    }
}
