/*
 * Declares ATCMessage, the protobuf-net root for every ATC message type, and a local DummyMessage.
 * MessageBase includes ATCMessage under tag 1550, and each ProtoInclude here gives one subtype its
 * own field number under ATCMessage. The serializer writes this chain of tags to record which
 * concrete type follows, then reads it back to construct that type. For example, a
 * TowerClearToLandRequest goes out as field 1550 holding field 2200, which holds the request's own
 * fields. Attribute order is free, as the unsorted groups show, but each number must stay unique
 * and unchanged, or peers decode the wrong type.
 */
using Alvatec.InfiniteRunway.Common;
using ProtoBuf;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    #region ATC Messages

    
    //
    // Common
    //
    [ProtoInclude(8000, typeof(RogerRequest))]
    [ProtoInclude(8001, typeof(StandByRequest))]
    [ProtoInclude(8002, typeof(ReportUserRequest))]
    [ProtoInclude(8003, typeof(FreeTextMessage))]
    [ProtoInclude(8004, typeof(OnGuardMessage))]
    [ProtoInclude(8005, typeof(UnableRequest))]
    [ProtoInclude(8006, typeof(DenyEntryRequest))]
    [ProtoInclude(8007, typeof(BroadcastMessage))]
    [ProtoInclude(8008, typeof(CorrectionRequest))]
    [ProtoInclude(8009, typeof(WilcoRequest))]
    [ProtoInclude(8010, typeof(AircraftEmercencyRequest))]
    [ProtoInclude(8011, typeof(EmergencyReponse))]
    [ProtoInclude(8012, typeof (MarkTapeRequest))]
    [ProtoInclude(10000, typeof(ATISMessage))]
    //
    // Common Aircraft Requests
    //
    [ProtoInclude(9731, typeof (AircraftVectoringResponse))]
    [ProtoInclude(9733, typeof (AircraftFrequencyChangeRequest))]
    [ProtoInclude(9734, typeof (AircraftFlightFollowingRequest))]
    [ProtoInclude(9735, typeof (AircraftFlightFollowingResponse))]
    [ProtoInclude(9736, typeof (AircraftClearedILSResponse))]
    [ProtoInclude(9737, typeof (AircraftAltitudeRequest))]
    [ProtoInclude(9738, typeof (AircraftApproachResponse))]
    [ProtoInclude(9739, typeof(AircraftRadarVectorsRequest))]
    [ProtoInclude(9740, typeof(AircraftMissedApproachResponse))]
    [ProtoInclude(9741, typeof (AircraftMissedApproachRequest))]
    [ProtoInclude(9742, typeof(AircraftCheckinRequest))]
    [ProtoInclude(9744, typeof (AircraftApproachRequestEx2))]
    [ProtoInclude(9745, typeof(AircraftAirportInSightRequest))]

    [ProtoInclude(9746, typeof(AircraftStarDescentRequest))]
    [ProtoInclude(9747, typeof(AircraftStarDescentResponse))]
    //
    // Ground
    //
    [ProtoInclude(2700, typeof (GroundTaxiResponse))]
    [ProtoInclude(2800, typeof (GroundHoldPositionRequest))]
    [ProtoInclude(2805, typeof (GroundContinueTaxiRequest))]
    [ProtoInclude(2815, typeof (GroundHoldShortRequest))]
    [ProtoInclude(2820, typeof (GroundCrossRunwayRequest))]
    [ProtoInclude(2825, typeof (GroundGiveWayRequest))]
    [ProtoInclude(2830, typeof (GroundPushbackResponse))]
    [ProtoInclude(2835, typeof (GroundProgressiveTaxiRequest))]

    [ProtoInclude(1010, typeof (AircraftTaxiRequest))]
    [ProtoInclude(1020, typeof (AircraftHoldPositionResponse))]
    [ProtoInclude(1030, typeof (AircraftTaxiResponse))]
    [ProtoInclude(1040, typeof (AircraftTakeOffRequest))]
    [ProtoInclude(1050, typeof (AircraftTakeOffResponse))]
    [ProtoInclude(1100, typeof (AircraftHoldShortResponse))]
    [ProtoInclude(1200, typeof (AircraftInboundRequest))]
    [ProtoInclude(1300, typeof (AircraftInboundResponse))]
    [ProtoInclude(1400, typeof (AircraftClearToLandResponse))]
    [ProtoInclude(1610, typeof(AircraftContactOtherFrequencyResponse))]

    [ProtoInclude(1660, typeof(AircraftCircleForSpacingResponse))]
    [ProtoInclude(1650, typeof (AircraftLineUpAndWaitResponse))]
    [ProtoInclude(1670, typeof (AircraftGoAroundRequest))]
    [ProtoInclude(1675, typeof (AircraftGoAroundResponse))]
    [ProtoInclude(1680, typeof (AircraftAirborneDepartureRequest))]
    [ProtoInclude(1690, typeof (AircraftPositionReportRequest))]
    [ProtoInclude(1705, typeof(AircraftCrossRunwayResponse))]
    [ProtoInclude(1710, typeof(AircraftGiveWayResponse))]
    [ProtoInclude(1715, typeof (AircraftPushbackRequest))]
    [ProtoInclude(1720, typeof (AircraftPushbackResponse))]
    [ProtoInclude(1725, typeof(AircraftPatternInstructionResponse))]
    [ProtoInclude(1726, typeof (AircraftSequencingResponse))]
    [ProtoInclude(1730, typeof(AircraftRunwayChangeRequest))]
    [ProtoInclude(1731, typeof(AircraftContinueTaxiResponse))]
    [ProtoInclude(1732, typeof(AircraftSpeedResponse))]


    [ProtoInclude(1733, typeof(AircraftTransitionRequest))]
    [ProtoInclude(1734, typeof(AircraftTransitionResponse))]
    [ProtoInclude(1735, typeof(AircraftHoldShortForCrossingResponse))]
    [ProtoInclude(1736, typeof(AircraftCrossingRequest))]
    [ProtoInclude(1737, typeof(AircraftBackTaxiResponse))]
    [ProtoInclude(1738, typeof(AircraftCancelTakeoffClearanceResponse))]
    [ProtoInclude(1739, typeof(AircraftProgressiveTaxiResponse))]


    [ProtoInclude(1740, typeof(TowerTakeOffSequencingRequest))]

    //
    // Tower
    //
    [ProtoInclude(2900, typeof (TowerTakeOffResponse))]
    [ProtoInclude(2000, typeof (TowerHoldShortRequest))]
    [ProtoInclude(2100, typeof (TowerInboundResponse))]
    [ProtoInclude(2200, typeof (TowerClearToLandRequest))]
    [ProtoInclude(2300, typeof (TowerGoAroundRequest))]
    [ProtoInclude(2301, typeof (TowerGoAroundResponse))]
    [ProtoInclude(2560, typeof(TowerRequestCircleForSpacingRequest))]
    [ProtoInclude(2570, typeof (TowerLineUpAndWaitRequest))]
    [ProtoInclude(2580, typeof (TowerAirborneDepartureResponse))]
    [ProtoInclude(2590, typeof (PatternInstructionRequest))]
    [ProtoInclude(2591, typeof (TowerExitRunwayRequest))]
    [ProtoInclude(2592, typeof (TowerTransitionResponse))]
    [ProtoInclude(2593, typeof (TowerBackTaxiRequest))]
    [ProtoInclude(2594, typeof (TowerCancelTakeoffClearanceRequest))]
    [ProtoInclude(2595, typeof (TowerSequencingRequest))]

    //
    // Approach
    //
    [ProtoInclude(5001, typeof (ApproachVectoringRequest))]
    [ProtoInclude(5003, typeof(ContactOtherFrequencyRequest))]
    [ProtoInclude(5004, typeof (ApproachFlightFollowingResponse))]
    [ProtoInclude(5005, typeof (ApproachClearedILSRequest))]
    [ProtoInclude(5006, typeof (SayIntentionsRequest))]
    [ProtoInclude(5007, typeof (ApproachSpeedRequest))]
    [ProtoInclude(5008, typeof (ApproachRadarVectorsResponse))]
    [ProtoInclude(5009, typeof (ApproachMissedApproachRequest))]
    [ProtoInclude(5011, typeof (ApproachHoldRequest))]
    [ProtoInclude(5012, typeof (AircraftHoldResponse))]

    [ProtoInclude(5013, typeof(ApproachApproachResponseEx2))]
    [ProtoInclude(5014, typeof(ApproachRadarContactResponse))]
    [ProtoInclude(5015, typeof(ApproachReportFieldInSightRequest))]
    [ProtoInclude(5016, typeof(ApproachStarDescentRequest))]
    [ProtoInclude(5017, typeof(ApproachStarDescentResponse))]


    //
    // Unicom
    //
    [ProtoInclude(3570, typeof(UnicomCallInboundMessage))]
    [ProtoInclude(3600, typeof(UnicomAdvisoriesRequest))]
    [ProtoInclude(3700, typeof(UnicomAdvisoriesResponse))]
    [ProtoInclude(3800, typeof(UnicomPositionReportMessage))]
    [ProtoInclude(3900, typeof(UnicomTakeoffMessage))]
    [ProtoInclude(3000, typeof(UnicomClearOfRunwayMessage))]
    [ProtoInclude(3100, typeof(UnicomTaxiMessage))]
    [ProtoInclude(3200, typeof(UnicomGoAroundMessage))]
    [ProtoInclude(3210, typeof(UnicomHoldingShortMessage))]
    [ProtoInclude(3220, typeof(UnicomCrossRunwayMessage))]

    [ProtoInclude(80000, typeof(MiscMessageRequest))]

    [DataContract]
    [ProtoContract()]

    public class ATCMessage : MessageBase
    {
    }



    #endregion

    /// <summary>
    /// Not listed among the protobuf subtypes and has no contract attributes, so protobuf-net
    /// cannot send it as a message subtype; it serves only locally.
    /// </summary>
    public class DummyMessage : MessageBase
    {
        /// <summary>
        /// Starts null and keeps whatever the Text setter last stored, including null or empty
        /// strings. Like MessageBase's fields, it has no getter, so only code inside this class can
        /// read it.
        /// </summary>
        private string _text;

        /// <summary>
        /// Has no contract attribute, so this text is never serialized.
        /// </summary>
        public string Text
        {
            // Overwrites any earlier text without validation, so assigning null later clears it.
            set { _text = value; }
        }
    }
}
