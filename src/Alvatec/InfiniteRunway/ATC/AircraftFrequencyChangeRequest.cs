/*
 * Defines the aircraft's request for a frequency change, tagged for ground, tower, approach,
 * departure and center. It is rendered as the emitter text followed by the request.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower, ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class AircraftFrequencyChangeRequest : ATCMessage
    {
        public AircraftFrequencyChangeRequest()
        {
            Label = "Request Frequency Change";
        }
        public override string ToString(bool synth)
        {
            return string.Format("{0}, request frequency change", Emitter.ToString(synth));
        }
    }
}
