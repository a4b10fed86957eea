/*
 * Produces the aircraft's readback of a missed approach instruction. Sending copies the turn
 * direction and altitude change from the parent ApproachMissedApproachRequest. ToString reads back
 * the parent's heading and altitude options with a climb, descend or maintain phrase.
 */
using System;
using System.Linq;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftMissedApproachResponse : ATCMessage
    {
        [ProtoMember(1)]
        public TurnDirection Direction { get; set; }

        [ProtoMember(2)]
        public AltitudeChange Climb { get; set; }

        public AircraftMissedApproachResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(ApproachMissedApproachRequest));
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
            // The parent must be an ApproachMissedApproachRequest before sending. Any other
            // parent, including none, throws InvalidCastException, and base.Sending is not
            // reached.
            if (this.ParentMessage is ApproachMissedApproachRequest)
            {
                Direction = (this.ParentMessage as ApproachMissedApproachRequest).Direction;
                Climb = (this.ParentMessage as ApproachMissedApproachRequest).Climb;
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
            // The first parent option in each of the altitude and heading groups is used. If
            // either is missing, the readback is an empty string.
            MessageOption opta = this.ParentMessageOptions.Where(x => x.MessageGroup == EntityState.AssignedAltitude).FirstOrDefault();
            MessageOption optb = this.ParentMessageOptions.Where(x => x.MessageGroup == EntityState.AssignedHeading).FirstOrDefault();

            if (opta != null && optb != null)
            {
                string climbText = string.Empty;
                // Any other AltitudeChange value leaves climbText empty, so only the altitude
                // follows the heading.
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
                retVal = string.Format("Executing Missed Approach, Turn {1} Heading {2}, {3} {4}, {0}", Emitter.ToString(synth), Direction, optb.ToString(synth), climbText, opta.ToString(synth));
            }

            return retVal;
        }
    }
}
