/*
 * Defines the aircraft's plain acknowledgement of an approach reply, read back as "Roger" followed
 * by the emitter text.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftApproachResponse : ATCMessage
    {
        [ProtoMember(1)]
        public TurnDirection Direction { get; set; }

        [ProtoMember(2)]
        public AltitudeChange Climb { get; set; }

        public AircraftApproachResponse()
        {
            Label = "Reply";
            // Registers ApproachApproachResponseEx2 as the message this one answers.
            this.ParentMessages.Add(typeof(ApproachApproachResponseEx2));
        }

        /// <summary>
        /// Marks the message as an acknowledgement.
        /// </summary>
        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        public override void Sending()
        {
            base.Sending();
        }

        public override string ToString(bool synth)
        {
            return string.Format("Roger, {0}", Emitter.ToString(synth));
        }
    }
}
