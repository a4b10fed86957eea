/*
 * Builds the aircraft's readback of a missed approach instruction. Sending copies the turn
 * direction and altitude change from the controller's ApproachMissedApproachRequest into
 * serialized fields. ToString combines them with the heading and altitude options that request
 * carried.
 */
namespace RenleLix.Cloud.Multiplayer.Shared {
    using ProtoBuf;
    using System.Linq;

    [ProtoContract]
    [MessageMetadata(new ATCEntityType[] {
            ATCEntityType.Approach,
            ATCEntityType.Departure,
            ATCEntityType.Center})]
    public class AircraftMissedApproachResponse : ATCMessage {
        [ProtoMember(1)]
        public TurnDirection Direction { get; set; }
        [ProtoMember(2)]
        public AltitudeChange Climb { get; set; }

        public AircraftMissedApproachResponse() {
            this.Label = "Reply";
            ParentMessages.Add(typeof(ApproachMissedApproachRequest));
        }

        public override bool IsAcknowledge { get { return true; } }

        public override void Sending() {
            // Only this parent type is accepted; any other parent throws, and base.Sending is not
            // reached.
            if (ParentMessage is ApproachMissedApproachRequest) {
                this.Direction = (ParentMessage as ApproachMissedApproachRequest).Direction;
                this.Climb = (ParentMessage as ApproachMissedApproachRequest).Climb;
            } else {
                throw new System.InvalidCastException(string.Format("Parent Message is of unexpected type: {0}", ParentMessage));
            }
            base.Sending();
        }

        public override string ToString(bool synth) {
            string mssg = string.Empty;
            // Heading and altitude are found by MessageGroup, not by their position in the
            // parent's options.
            MessageOption msl = ParentMessageOptions.Where(x => x.MessageGroup == EntityState.AssignedAltitude).FirstOrDefault();
            MessageOption msh = ParentMessageOptions.Where(x => x.MessageGroup == EntityState.AssignedHeading).FirstOrDefault();
            // If either the altitude option or the heading option is missing, the reply text is
            // empty.
            if ((msl != null) && msh != null) {
                string climb = string.Empty;
                // Any AltitudeChange value other than these three leaves the verb empty.
                if (this.Climb == AltitudeChange.Climb) { climb = "climb and maintain"; } else if (this.Climb == AltitudeChange.Descend) { climb = "descend and maintain"; } else if (this.Climb == AltitudeChange.Maintain) { climb = "maintain"; }
                mssg = string.Format("Executing Missed Approach, Turn {1} Heading {2}, {3} {4}, {0}", Emitter.ToString(synth), this.Direction, msh.ToString(synth), climb, msl.ToString(synth));
            }
            return mssg;
        }

    }
}
