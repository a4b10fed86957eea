/*
 * Produces the aircraft's readback of a speed instruction from ApproachSpeedRequest. Sending
 * copies whether the speed change is an increase or a reduction. ToString picks the wording from
 * the code of the parent's first option. When a specific speed was assigned, the speed and its
 * requirement come from the parent's third and fourth options.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Tower, ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftSpeedResponse : ATCMessage
    {
        [ProtoMember(1)]
        public AirspeedDifference AirspeedDifference { get; set; }

        public AircraftSpeedResponse()
        {
            Label = "Reply";
            this.ParentMessages.Add(typeof(ApproachSpeedRequest));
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
            // Copies the speed direction so that ToString can choose between increase, reduce and
            // maintain wording.
            this.AirspeedDifference = (this.ParentMessage as ApproachSpeedRequest).AirspeedDifference;
            base.Sending();
        }

        public override string ToString(bool synth)
        {
            string retVal = string.Empty;
            MessageOption option = this.ParentMessageOptions[0];
            if (option.Code == ApproachSpeedRequest.MaintainSpeed)
            {
                MessageOption castSpeedOption = this.ParentMessageOptions[2];
                MessageOption assignedOption = this.ParentMessageOptions[3];
                // Requirement codes are compared with AirspeedRequirement member names; for
                // example, "Above" gives "Maintain ... or greater".
                if (assignedOption.Code == AirspeedRequirement.Maintain.ToString())
                {
                    string discriptor = "maintain";
                    // A difference that is neither Increase nor Reduce keeps "maintain".
                    if (AirspeedDifference == AirspeedDifference.Increase)
                    { discriptor = "increase speed to"; }
                    else if (AirspeedDifference == AirspeedDifference.Reduce)
                    { discriptor = "reduce speed to"; }
                    return string.Format("{1} {2}, {0}", Emitter.ToString(synth), discriptor, castSpeedOption.ToString(synth));
                }
                else if (assignedOption.Code == AirspeedRequirement.Above.ToString())
                {
                    return string.Format("Maintain {1} or greater, {0}", Emitter.ToString(synth), castSpeedOption.ToString(synth));
                }
                else if (assignedOption.Code == AirspeedRequirement.Below.ToString())
                {
                    return string.Format("Do not exceed {1}, {0}", Emitter.ToString(synth), castSpeedOption.ToString(synth));
                }
            }
            else if (option.Code == ApproachSpeedRequest.MaintainPresentSpeed)
            {
                // The present, slowest practical, best forward and follow codes all echo the
                // chosen option text before the emitter text.
                return string.Format("{1}, {0}", Emitter.ToString(synth), option.ToString(synth));
            }
            else if (option.Code == ApproachSpeedRequest.MaintainSlowestPracticalSpeed)
            {
                return string.Format("{1}, {0}", Emitter.ToString(synth), option.ToString(synth));
            }
            else if (option.Code == ApproachSpeedRequest.MaintainBestForwardSpeed)
            {
                return string.Format("{1}, {0}", Emitter.ToString(synth), option.ToString(synth));
            }
            else if (option.Code == ApproachSpeedRequest.AdjustSpeedToFollow)
            {
                return string.Format("{1}, {0}", Emitter.ToString(synth), option.ToString(synth));
            }
            else if (option.Code == ApproachSpeedRequest.SpeedAtDiscretion)
            {
                // Speed at discretion is acknowledged with "Roger"; the option argument is not
                // used by the format.
                return string.Format("Roger, {0}", Emitter.ToString(synth), option.ToString(synth));
            }
            // An unmatched code, or a MaintainSpeed requirement matching none of the three,
            // returns an empty string.
            return retVal;
        }
    }
}
