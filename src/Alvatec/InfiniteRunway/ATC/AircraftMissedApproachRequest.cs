/*
 * Defines the aircraft's missed approach announcement, also tagged for tower. It reads as
 * "Executing missed approach" plus the emitter text.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Tower, ATCEntityType.Center)]
    public class AircraftMissedApproachRequest : ATCMessage
    {
        public AircraftMissedApproachRequest()
        {
            Label = "Announce Missed Approach";
        }


        public override void UpdateMessageOptions()
        {
            // A "Confirm?" option is appended ahead of base processing.
            this.MessageOptions.Add(new MessageOption() { Label = "Confirm?" });
            base.UpdateMessageOptions();
        }

        public override string ToString(bool synth)
        {
            return string.Format("Executing missed approach, {0}", Emitter.ToString(synth));
        }
    }
}
