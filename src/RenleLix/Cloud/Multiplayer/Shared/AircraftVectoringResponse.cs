/*
 * Builds the aircraft's readback of a vectoring instruction. Sending copies the direction and
 * altitude change from the parent ApproachVectoringRequest, along with any approach clearance
 * flags and the altitude to maintain. ToString builds heading and altitude clauses from the
 * parent's options, found by MessageGroup. When neither exists, it uses "continue as filed" or
 * "resume own navigation". It then appends any approach clearance, taken from the last parent
 * option, and ends with the emitter.
 */
namespace RenleLix.Cloud.Multiplayer.Shared {
    using ProtoBuf;
    using System.Linq;

    [ProtoContract()]
    [MessageMetadata(new ATCEntityType[] {
            ATCEntityType.Approach,
            ATCEntityType.Departure,
            ATCEntityType.Center})]
    public class AircraftVectoringResponse : ATCMessage {
        [ProtoMember(1)]
        public TurnDirection Direction { get; set; }
        [ProtoMember(2)]
        public AltitudeChange Climb { get; set; }
        // Altitude text to hold until established on the localizer; it is set only when the parent
        // includes a clearance.
        [ProtoMember(3)]
        public string MaintainAltString { get; set; }
        [ProtoMember(4)]
        public bool IncludesILSClearance { get; set; }
        [ProtoMember(5)]
        public bool IncludesGPSClearance { get; set; }
        [ProtoMember(6)]
        public bool IncludeVisualClearance { get; set; }

        public AircraftVectoringResponse() {
            this.Label = "Reply";
            ParentMessages.Add(typeof(ApproachVectoringRequest));
        }

        public override bool IsAcknowledge { get { return true; } }

        public override void Sending() {
            // Any other parent type throws, and base.Sending is not reached.
            if (ParentMessage is ApproachVectoringRequest) {
                ApproachVectoringRequest appReq = (ParentMessage as ApproachVectoringRequest);
                this.Direction = appReq.Direction;
                this.Climb = appReq.Climb;
                // Clearance fields are copied only when at least one clearance flag is set on the
                // parent; otherwise they are left unchanged.
                if ((appReq != null) && (appReq.IncludesILSClearance || appReq.IncludesGPSClearance || appReq.IncludesVisualClearance)) {
                    IncludesILSClearance = appReq.IncludesILSClearance;
                    IncludesGPSClearance = appReq.IncludesGPSClearance;
                    IncludeVisualClearance = appReq.IncludesVisualClearance;
                    // The parent's MaintainAltString then replaces this default.
                    this.MaintainAltString = "current altitude";
                    if (appReq != null) {
                        MaintainAltString = appReq.MaintainAltString;
                    }
                }
            } else {
                throw new System.InvalidCastException(string.Format("Parent Message is of unexpected type: {0}", ParentMessage));
            }
            base.Sending();
        }

        public override string ToString(bool synth) {
            string mssg = string.Empty;
            MessageOption msl = ParentMessageOptions.Where(x => x.MessageGroup == EntityState.AssignedAltitude).FirstOrDefault();
            MessageOption msh = ParentMessageOptions.Where(x => x.MessageGroup == EntityState.AssignedHeading).FirstOrDefault();
            string climb = string.Empty;
            if (this.Climb == AltitudeChange.Climb) { climb = "climb and maintain"; } else if (this.Climb == AltitudeChange.Descend) { climb = "descend and maintain"; } else if (this.Climb == AltitudeChange.Maintain) { climb = "maintain"; }
            // Example: altitude only gives "climb and maintain <alt>"; heading only gives "Turn
            // <direction> Heading <hdg>"; with both, the two clauses are joined by a comma.
            if ((msl != null) && (msh == null)) {
                mssg = string.Format("{1} {2}", Emitter.ToString(synth), climb, msl.ToString(synth));
            } else if ((msl == null) && ((msh != null))) {
                mssg = string.Format("Turn {1} Heading {2}", Emitter.ToString(synth), this.Direction, msh.ToString(synth));
            } else if ((msl != null) && ((msh != null))) {
                mssg = string.Format("Turn {1} Heading {2}, {3} {4}", Emitter.ToString(synth), this.Direction, msh.ToString(synth), climb, msl.ToString(synth));
            } else {
                // With neither option, the phrase depends on whether the first parent option's
                // Code equals the ContinueAsFiled value written as a number string.
                if (ParentMessageOptions[0].Code == ((int)ApproachVectoringRequest.Options.ContinueAsFiled).ToString()) {
                    mssg = "Continue as filed";
                } else {
                    mssg = "Resume own navigation";
                }
            }
            // Only one clearance is appended, checked in the order ILS, GPS, visual; the last
            // parent option is taken as the approach being cleared.
            if (IncludesILSClearance) {
                MessageOption app = ParentMessageOptions.Last();
                mssg += string.Format(", Maintain {0} until established on the localizer, cleared {1} {2}", MaintainAltString, IncludesILSClearance ? "ILS" : "GPS", app.ToString(synth));
            } else if (IncludesGPSClearance) {
                MessageOption app = ParentMessageOptions.Last();
                mssg += string.Format(", cleared GPS {0}", app.ToString(synth));
            } else if (IncludeVisualClearance) {
                MessageOption app = ParentMessageOptions.Last();
                mssg += string.Format(", cleared visual {0}", app.ToString(synth));
            }
            // The emitter is always appended last, after any clearance.
            mssg += string.Format(", {0}", Emitter.ToString(synth));
            return mssg;
        }
    }
}
