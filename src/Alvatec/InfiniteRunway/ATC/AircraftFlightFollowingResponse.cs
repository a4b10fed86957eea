/*
 * Defines the aircraft's "Proceed on course" acknowledgement of an
 * ApproachFlightFollowingResponse, for approach, departure and center.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftFlightFollowingResponse : ATCMessage
    {
        public AircraftFlightFollowingResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(ApproachFlightFollowingResponse));
        }

        /// <summary>
        /// Marks this message as an acknowledgement.
        /// </summary>
        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }

        public override string ToString(bool synth)
        {
            return string.Format("Proceed on course, {0}", Emitter.ToString(synth));
        }
    }
}
