/*
 * Builds the aircraft's readback of a controller speed instruction. Sending copies
 * AirspeedDifference from the parent request. ToString chooses the phrase from the parent's
 * selected options: the first option's Code says which kind of speed instruction was given, and
 * later indices hold its values.
 */
namespace RenleLix.Cloud.Multiplayer.Shared {
    using ProtoBuf;

    [ProtoContract(), MessageMetadata(new ATCEntityType[] {
            ATCEntityType.Tower,
            ATCEntityType.Approach,
            ATCEntityType.Departure,
            ATCEntityType.Center})]
    public class AircraftSpeedResponse : ATCMessage {
        [ProtoMember(1)]
        public AirspeedDifference AirspeedDifference { get; set; }

        public AircraftSpeedResponse() {
            this.Label = "Reply";
            ParentMessages.Add(typeof(ApproachSpeedRequest));
        }

        public override bool IsAcknowledge { get { return true; } }

        public override void Sending() {
            // AirspeedDifference comes from the parent, which the constructor registers as
            // ApproachSpeedRequest.
            this.AirspeedDifference = (ParentMessage as ApproachSpeedRequest).AirspeedDifference;
            base.Sending();
        }

        public override string ToString(bool synth) {
            string mssg = string.Empty;
            var firstOption = ParentMessageOptions[0];
            // For a specific speed, [2] is the speed value and [3] is the requirement: Maintain,
            // Above or Below.
            if (firstOption.Code == ApproachSpeedRequest.MaintainSpeed) {
                MessageOption airspeed = ParentMessageOptions[2];
                MessageOption airspeedReq = ParentMessageOptions[3];
                // With Maintain, the verb follows AirspeedDifference. For example, Reduce gives
                // "reduce speed to <speed>, <emitter>"; with no difference the verb is plain
                // "maintain".
                if (airspeedReq.Code == AirspeedRequirement.Maintain.ToString()) {
                    string aStr = "maintain";
                    if (this.AirspeedDifference == Shared.AirspeedDifference.Increase) {
                        aStr = "increase speed to";
                    } else if (this.AirspeedDifference == Shared.AirspeedDifference.Reduce) {
                        aStr = "reduce speed to";
                    }
                    return string.Format("{1} {2}, {0}", Emitter.ToString(synth), aStr, airspeed.ToString(synth));
                } else if (airspeedReq.Code == AirspeedRequirement.Above.ToString()) {
                    return string.Format("Maintain {1} or greater, {0}", Emitter.ToString(synth), airspeed.ToString(synth));
                } else if (airspeedReq.Code == AirspeedRequirement.Below.ToString()) {
                    return string.Format("Do not exceed {1}, {0}", Emitter.ToString(synth), airspeed.ToString(synth));
                }
            } else if (firstOption.Code == ApproachSpeedRequest.ApproachSpeed) {
                return string.Format("{1}, {0}", Emitter.ToString(synth), ParentMessageOptions[1].ToString(synth));
            } else if (firstOption.Code == ApproachSpeedRequest.MaintainPresentSpeed) {
                return string.Format("{1}, {0}", Emitter.ToString(synth), firstOption.ToString(synth));
            } else if (firstOption.Code == ApproachSpeedRequest.MaintainSlowestPracticalSpeed) {
                return string.Format("{1}, {0}", Emitter.ToString(synth), firstOption.ToString(synth));
            } else if (firstOption.Code == ApproachSpeedRequest.MaintainBestForwardSpeed) {
                return string.Format("{1}, {0}", Emitter.ToString(synth), firstOption.ToString(synth));
            } else if (firstOption.Code == ApproachSpeedRequest.AdjustSpeedToFollow) {
                return string.Format("{1}, {0}", Emitter.ToString(synth), firstOption.ToString(synth));
            } else if (firstOption.Code == ApproachSpeedRequest.SpeedAtDiscretion) {
                // Speed at discretion is acknowledged with a plain "Roger".
                return string.Format("Roger, {0}", Emitter.ToString(synth), firstOption.ToString(synth));
            }
            // Unmatched codes, including an unrecognised requirement under a specific speed,
            // return an empty string.
            return mssg;
        }
    }
}
