/*
 * Declares the base type for aircraft messages, serializable through protobuf and data contracts,
 * and a reply whose constructor sets its label and registers TowerFrequencyChangeRequest as its
 * parent message.
 */
using ProtoBuf;

using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [DataContract]
    [ProtoInclude(2600, typeof(AircraftFrequencyChangeResponse))]
    public class AircraftMessage : MessageBase
    {
    }

    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftFrequencyChangeResponse : AircraftMessage
    {
        public AircraftFrequencyChangeResponse()
        {
            Label = "Frequency Change Approved";
            this.ParentMessages.Add(typeof(TowerFrequencyChangeRequest));
        }

        public override string ToString()
        {
            return string.Format("Frequency Change Approved, {0}", this.Emitter);
        }
    }
}
