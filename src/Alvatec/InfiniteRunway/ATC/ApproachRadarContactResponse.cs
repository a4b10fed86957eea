/*
 * Builds the controller's radar-contact reply to an aircraft check-in, which counts as an
 * acknowledgement. The controller chooses a plain reply or one that also asks for an approach
 * request. ToString words it for the controller or, when an aircraft sends it, as the pilot's
 * readback.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata (new ATCEntityType [] {
        ATCEntityType.Approach,
        ATCEntityType.Center,
        ATCEntityType.Departure
    })]
    public class ApproachRadarContactResponse : ATCMessage
    {
        private static readonly string SendOnly = "0";
        private static readonly string SendAndAskApproach = "0";

        public ApproachRadarContactResponse()
        {
            Label = "Radar Contact";
            ParentMessages.Add(typeof(AircraftCheckinRequest));
        }

        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();
            options.Add(new MessageOption()
            {
                Label = "Send",
                Code = "0"
            });
            options.Add(new MessageOption()
            {
                Label = "Send and Ask Approach Request",
                Code = "1"
            });
            MessageOptions.AddRange(options);
            base.UpdateMessageOptions();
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
            string message = "Radar Contact";
            // An aircraft emitter reads back with its own callsign last, e.g. 'Radar Contact,
            // <callsign>'. A controller reply with no selected option falls through to the version
            // that asks for the approach request.
            if (Emitter.Type == ATCEntityType.Aircraft)
                return string.Format("{1}, {0}", Emitter.ToString(synth), message);
            else if (SelectedOptions.Count > 0 && SelectedOptions[0].Code == SendOnly)
                return string.Format("{0}, {1}", Receiver.ToString(synth), message);
            else
                return string.Format("{0}, {1}, say approach request", Receiver.ToString(synth), message);
        }
    }
}
