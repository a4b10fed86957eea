/*
 * Tower message labelled as an approved frequency change, whose ToString puts the receiver in
 * front of that text; AircraftFrequencyChangeResponse names it as its parent.
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerFrequencyChangeRequest : ATCMessage
    {
        public TowerFrequencyChangeRequest()
        {
            this.Label = "Frequency Change Approved";
        }

        public override string ToString()
        {
            return string.Format("{0} Frequency Change Approved", this.Receiver);
        }
    }
}
