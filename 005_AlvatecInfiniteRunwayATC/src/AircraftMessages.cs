using ProtoBuf;

using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    // Each ProtoInclude number is the wire tag that tells the reader which subtype follows.
    // Renumbering or reassigning one breaks decoding of messages from peers that use the old
    // mapping. A new subtype needs a number not used here or by any field on this class or
    // MessageBase.
    [ProtoContract]
    [DataContract]
    [ProtoInclude(1600, typeof(AircraftTaxiRequest))]
    [ProtoInclude(1700, typeof(AircraftHoldPositionResponse))]
    [ProtoInclude(1800, typeof(AircraftTaxiResponse))]
    [ProtoInclude(1900, typeof(AircraftTakeOffRequest))]
    [ProtoInclude(2000, typeof(AircraftTakeOffResponse))]
    [ProtoInclude(2100, typeof(AircraftHoldShortResponse))]
    [ProtoInclude(2200, typeof(AircraftInboundRequest))]
    [ProtoInclude(2300, typeof(AircraftInboundResponse))]
    [ProtoInclude(2400, typeof(AircraftClearToLandResponse))]
    [ProtoInclude(2500, typeof(AircraftClearToLandResponse))]
    [ProtoInclude(2600, typeof(AircraftFrequencyChangeResponse))]
    [ProtoInclude(2700, typeof(GroundTaxiResponse))]
    [ProtoInclude(2800, typeof(GroundHoldPositionRequest))]
    [ProtoInclude(2900, typeof(TowerTakeOffResponse))]
    [ProtoInclude(3000, typeof(TowerHoldShortRequest))]
    [ProtoInclude(3100, typeof(TowerInboundResponse))]
    [ProtoInclude(3200, typeof(TowerClearToLandRequest))]
    [ProtoInclude(3300, typeof(TowerGoAroundRequest))]
    [ProtoInclude(3400, typeof(TowerFrequencyChangeRequest))]
    [ProtoInclude(3500, typeof(UnicomCallInboundMessage))]
    [ProtoInclude(3600, typeof(UnicomAdvisoriesRequest))]
    [ProtoInclude(3700, typeof(UnicomAdvisoriesResponse))]
    [ProtoInclude(3800, typeof(UnicomPositionReportMessage))]
    [ProtoInclude(3900, typeof(UnicomTakeoffMessage))]
    [ProtoInclude(4000, typeof(UnicomClearOfRunwayMessage))]
    [ProtoInclude(4100, typeof(UnicomTaxiMessage))]
    [ProtoInclude(4200, typeof(UnicomGoAroundMessage))]
    [ProtoInclude(4210, typeof(UnicomHoldingShortMessage))]
    [ProtoInclude(4220, typeof(UnicomCrossRunwayMessage))]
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
            // Links this reply to the tower request it answers.
            this.ParentMessages.Add(typeof(TowerFrequencyChangeRequest));
        }

        public override string ToString()
        {
            return string.Format("Frequency Change Approved, {0}", this.Emitter);
        }
    }
}
