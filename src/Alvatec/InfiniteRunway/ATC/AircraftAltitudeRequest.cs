/*
 * Defines the aircraft's request for a new altitude, for approach, departure and center. The
 * altitude choices come from ATCUtilities, and the chosen target decides whether the request reads
 * as a climb or a descent.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftAltitudeRequest : ATCMessage
    {
        [ProtoMember(1)]
        public AltitudeChange Climb { get; set; }

        public AircraftAltitudeRequest()
        {
            Label = "Request Altitude Change";
        }

        /// <summary>
        /// Fills the options from ATCUtilities.GetAltitudeOptions(null), puts each in no state
        /// group, and appends them to the existing MessageOptions.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            List<MessageOption> options = new List<MessageOption>();
            options.AddRange(ATCUtilities.GetAltitudeOptions(null));
            foreach (MessageOption o in options)
            { o.MessageGroup = EntityState.None; }
            this.MessageOptions.AddRange(options);
        }

        public override void Sending()
        {
            // The target altitude is the Tag of the option at index 1, cast to int. GetAltDiff
            // compares it with the current airplane to set Climb before the base send.
            MessageOption option = this.SelectedOptions[1];
            Climb = ATCUtilities.GetAltDiff(ATCUtilities.CurrentAirplaneEntity, (int)option.Tag);
            base.Sending();
        }

        public override string ToString(bool synth)
        {
            MessageOption option = this.SelectedOptions[1];
            // Any Climb value other than Climb is spoken as a descent.
            return string.Format("{0}, requesting {1} to {2}", Emitter.ToString(synth), Climb == AltitudeChange.Climb ? "climb" : "descent", option.ToString(synth));
        }
    }
}
