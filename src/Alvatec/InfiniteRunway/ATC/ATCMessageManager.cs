/*
 * Builds two catalogs of radio message types at start-up and later hands out fresh message
 * instances filled in for a given sender and receiver. One catalog holds messages aircraft can
 * send and the other holds messages controllers can send, each keyed by entity type. Initialize
 * registers the types, and RegisterMessage reads each type's MessageMetadataAttribute to decide
 * which entity types receive a prototype. GetAircraftMessages and GetATCMessages pick the catalog
 * and key, and GetMessages builds new instances from the prototypes, attaches context, refreshes
 * options and ranks them. Instance stays null until Initialize has run.
 */
using Alvatec.InfiniteRunway.ATC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Alvatec.InfiniteRunway.ATC {
  /// <summary>
  /// Holds the prototype messages for one entity type. Messages starts empty so RegisterMessage can
  /// append without a null check, and its order is the registration order that GetMessages keeps
  /// among equally ranked messages.
  /// </summary>
  public class MessageClass {
    #region Properties and Indexers
    public ATCEntityType ATCType { get; set; }
    public List<MessageBase> Messages { get; set; }

    #endregion
    #region Constructors and Destructors

    public MessageClass() {
      Messages = new List<MessageBase>();
    }

    #endregion Constructors and Destructors
  }

  public class ATCMessageManager {
    /// <summary>
    /// Assigned only as the last step of Initialize, so it reads null before that and afterwards
    /// refers to the most recently initialized manager.
    /// </summary>
    public static ATCMessageManager Instance { get { return instance; } }

    private static ATCMessageManager instance;

    #region Properties and Indexers
    /// <summary>
    /// Looked up with the receiver's entity type in GetAircraftMessages.
    /// </summary>
    public Dictionary<ATCEntityType, MessageClass> AircraftMessagesByState { get; set; }
    /// <summary>
    /// Looked up with the emitter's entity type in GetATCMessages.
    /// </summary>
    public Dictionary<ATCEntityType, MessageClass> ATCMessagesByState { get; set; }

    #endregion
    #region Public Methods and Operators
    /// <summary>
    /// Replaces both dictionaries, so a second call discards earlier registrations instead of
    /// adding duplicates. The order of the calls fixes the order of messages that tie in the sort
    /// in GetMessages. RogerRequest, WilcoRequest, StandByRequest, UnableRequest and
    /// CorrectionRequest are registered in both catalogs, so both sides can offer them.
    /// </summary>
    public void Initialize() {
      AircraftMessagesByState = new Dictionary<ATCEntityType, MessageClass>();
      ATCMessagesByState = new Dictionary<ATCEntityType, MessageClass>();

      RegisterAircraftMessage(typeof(AircraftTaxiRequest));
      RegisterAircraftMessage(typeof(AircraftHoldPositionResponse));
      RegisterAircraftMessage(typeof(AircraftTaxiResponse));
      RegisterAircraftMessage(typeof(AircraftTakeOffRequest));
      RegisterAircraftMessage(typeof(AircraftTakeOffResponse));
      RegisterAircraftMessage(typeof(AircraftHoldShortResponse));
      RegisterAircraftMessage(typeof(AircraftInboundRequest));
      RegisterAircraftMessage(typeof(AircraftInboundResponse));
      RegisterAircraftMessage(typeof(AircraftClearToLandResponse));
      RegisterAircraftMessage(typeof(AircraftContactOtherFrequencyResponse));
      RegisterAircraftMessage(typeof(AircraftCircleForSpacingResponse));
      RegisterAircraftMessage(typeof(AircraftLineUpAndWaitResponse));
      RegisterAircraftMessage(typeof(AircraftGoAroundRequest));
      RegisterAircraftMessage(typeof(AircraftGoAroundResponse));
      RegisterAircraftMessage(typeof(AircraftAirborneDepartureRequest));
      RegisterAircraftMessage(typeof(AircraftPositionReportRequest));
      RegisterAircraftMessage(typeof(AircraftHoldShortForCrossingResponse));
      RegisterAircraftMessage(typeof(AircraftCrossRunwayResponse));
      RegisterAircraftMessage(typeof(AircraftGiveWayResponse));
      RegisterAircraftMessage(typeof(AircraftProgressiveTaxiResponse));
      RegisterAircraftMessage(typeof(AircraftPushbackRequest));
      RegisterAircraftMessage(typeof(AircraftPushbackResponse));
      RegisterAircraftMessage(typeof(AircraftPatternInstructionResponse));
      RegisterAircraftMessage(typeof(AircraftSequencingResponse));
      RegisterAircraftMessage(typeof(AircraftRunwayChangeRequest));
      RegisterAircraftMessage(typeof(AircraftContinueTaxiResponse));
      RegisterAircraftMessage(typeof(AircraftSpeedResponse));
      RegisterAircraftMessage(typeof(AircraftTransitionResponse));
      RegisterAircraftMessage(typeof(AircraftTransitionRequest));
      RegisterAircraftMessage(typeof(AircraftCrossingRequest));
      RegisterAircraftMessage(typeof(AircraftBackTaxiResponse));
      RegisterAircraftMessage(typeof(AircraftCancelTakeoffClearanceResponse));
      RegisterAircraftMessage(typeof(AircraftVectoringResponse));
      RegisterAircraftMessage(typeof(AircraftApproachRequestEx2));
      RegisterAircraftMessage(typeof(AircraftFlightFollowingRequest));
      RegisterAircraftMessage(typeof(AircraftFlightFollowingResponse));
      RegisterAircraftMessage(typeof(AircraftRadarVectorsRequest));
      RegisterAircraftMessage(typeof(AircraftFrequencyChangeRequest));
      RegisterAircraftMessage(typeof(AircraftClearedILSResponse));
      RegisterAircraftMessage(typeof(AircraftAltitudeRequest));
      RegisterAircraftMessage(typeof(AircraftApproachResponse));
      RegisterAircraftMessage(typeof(AircraftMissedApproachResponse));
      RegisterAircraftMessage(typeof(AircraftMissedApproachRequest));
      RegisterAircraftMessage(typeof(AircraftCheckinRequest));
      RegisterAircraftMessage(typeof(AircraftHoldResponse));
      RegisterAircraftMessage(typeof(AircraftAirportInSightRequest));
      RegisterAircraftMessage(typeof(AircraftStarDescentRequest));
      RegisterAircraftMessage(typeof(AircraftStarDescentResponse));

      RegisterAircraftMessage(typeof(UnicomTaxiMessage));
      RegisterAircraftMessage(typeof(UnicomPositionReportMessage));
      RegisterAircraftMessage(typeof(UnicomGoAroundMessage));
      RegisterAircraftMessage(typeof(UnicomCallInboundMessage));
      RegisterAircraftMessage(typeof(UnicomTakeoffMessage));
      RegisterAircraftMessage(typeof(UnicomClearOfRunwayMessage));
      RegisterAircraftMessage(typeof(UnicomAdvisoriesRequest));
      RegisterAircraftMessage(typeof(UnicomAdvisoriesResponse));
      RegisterAircraftMessage(typeof(UnicomCrossRunwayMessage));
      RegisterAircraftMessage(typeof(UnicomHoldingShortMessage));

      RegisterAircraftMessage(typeof(AircraftMiscMessageRequest));
      RegisterAircraftMessage(typeof(RogerRequest));
      RegisterAircraftMessage(typeof(WilcoRequest));
      RegisterAircraftMessage(typeof(StandByRequest));
      RegisterAircraftMessage(typeof(UnableRequest));
      RegisterAircraftMessage(typeof(CorrectionRequest));
      RegisterAircraftMessage(typeof(ControllerRatingRequest));

      // Emergency
      RegisterAircraftMessage(typeof(AircraftEmercencyRequest));

      // Controller-side messages start here and go into ATCMessagesByState under the entity types
      // their metadata lists.
      RegisterATCMessage(typeof(TowerTakeOffResponse));
      RegisterATCMessage(typeof(TowerCancelTakeoffClearanceRequest));
      RegisterATCMessage(typeof(TowerHoldShortRequest));
      RegisterATCMessage(typeof(TowerLineUpAndWaitRequest));
      RegisterATCMessage(typeof(TowerBackTaxiRequest));
      RegisterATCMessage(typeof(TowerClearToLandRequest));
      RegisterATCMessage(typeof(TowerSequencingRequest));
      RegisterATCMessage(typeof(PatternInstructionRequest));
      RegisterATCMessage(typeof(TowerGoAroundRequest));
      RegisterATCMessage(typeof(TowerGoAroundResponse));
      RegisterATCMessage(typeof(TowerExitRunwayRequest));
      RegisterATCMessage(typeof(TowerRequestCircleForSpacingRequest));
      RegisterATCMessage(typeof(TowerAirborneDepartureResponse));
      RegisterATCMessage(typeof(TowerMiscMessageRequest));
      RegisterATCMessage(typeof(TowerTransitionResponse));

      RegisterATCMessage(typeof(TowerTakeOffSequencingRequest));

      RegisterATCMessage(typeof(GroundTaxiResponse));
      RegisterATCMessage(typeof(GroundProgressiveTaxiRequest));
      RegisterATCMessage(typeof(GroundContinueTaxiRequest));
      RegisterATCMessage(typeof(GroundHoldShortRequest));
      RegisterATCMessage(typeof(GroundCrossRunwayRequest));
      RegisterATCMessage(typeof(GroundGiveWayRequest));
      RegisterATCMessage(typeof(GroundHoldPositionRequest));
      RegisterATCMessage(typeof(GroundPushbackResponse));
      RegisterATCMessage(typeof(GroundMiscMessageRequest));

      RegisterATCMessage(typeof(ApproachFlightFollowingResponse));
      RegisterATCMessage(typeof(ApproachVectoringRequest));
      RegisterATCMessage(typeof(ApproachSpeedRequest));
      RegisterATCMessage(typeof(ApproachApproachResponseEx2));
      RegisterATCMessage(typeof(ContactOtherFrequencyRequest));
      RegisterATCMessage(typeof(ApproachClearedILSRequest));
      RegisterATCMessage(typeof(SayIntentionsRequest));
      RegisterATCMessage(typeof(ApproachMiscMessageRequest));
      RegisterATCMessage(typeof(ApproachRadarVectorsResponse));
      RegisterATCMessage(typeof(ApproachMissedApproachRequest));
      RegisterATCMessage(typeof(ApproachHoldRequest));
      RegisterATCMessage(typeof(ApproachRadarContactResponse));
      RegisterATCMessage(typeof(ApproachReportFieldInSightRequest));
      RegisterATCMessage(typeof(ApproachStarDescentResponse));
      RegisterATCMessage(typeof(ApproachStarDescentRequest));

      RegisterATCMessage(typeof(RogerRequest));
      RegisterATCMessage(typeof(WilcoRequest));
      RegisterATCMessage(typeof(StandByRequest));

      RegisterATCMessage(typeof(ReportUserRequest));
      RegisterATCMessage(typeof(MarkTapeRequest));
      RegisterATCMessage(typeof(FreeTextMessage));
      RegisterATCMessage(typeof(BroadcastMessage));
      RegisterATCMessage(typeof(OnGuardMessage));

      RegisterATCMessage(typeof(UnableRequest));
      RegisterATCMessage(typeof(DenyEntryRequest));
      RegisterATCMessage(typeof(CorrectionRequest));

      // Emergency
      RegisterATCMessage(typeof(EmergencyReponse));

      // Published only after both catalogs are filled.
      instance = this;
    }

    #endregion
    #region Methods

    void RegisterAircraftMessage(Type type) {
      RegisterMessage(AircraftMessagesByState, type);
    }

    void RegisterATCMessage(Type type) {
      RegisterMessage(ATCMessagesByState, type);
    }

    /// <summary>
    /// The attribute may be inherited from a base class. A type without it is skipped silently and
    /// is never offered. For each listed entity type, the MessageClass is created on first use and
    /// a new instance is appended. A type listing two entity types therefore ends up with one
    /// prototype in each of their lists.
    /// </summary>
    void RegisterMessage(Dictionary<ATCEntityType, MessageClass> dictionary, Type type) {
      var metadataAttribute = type.GetCustomAttribute<MessageMetadataAttribute>(true);
      var responseToAttributes = type.GetCustomAttributes<ResponseToAttribute>(true);

      if (metadataAttribute != null) {
        foreach (var atcType in metadataAttribute.ATCTypes) {
          MessageClass messageClass = null;
          if (!dictionary.TryGetValue(atcType, out messageClass)) {
            messageClass = new MessageClass() { ATCType = atcType };
            dictionary.Add(atcType, messageClass);
          }

          // Needs a public parameterless constructor. The instance only records the type, because
          // GetMessages creates new objects from it.
          MessageBase message = (MessageBase)Activator.CreateInstance(type);
          messageClass.Messages.Add(message);
        }
      }
    }
    #endregion
    /// <summary>
    /// Keys the aircraft catalog by the receiver's entity type, with emitter passed on as the
    /// sender. A null receiver yields an empty array. Otherwise, when that type has messages,
    /// GetMessages reads emitter.ID, so emitter must not be null then.
    /// </summary>
    public MessageBase[] GetAircraftMessages(WorldEntity receiver, WorldEntity emitter, WorldEntity frequencyEntity, MessageBase parentMessage) {
      WorldEntity acEntity = receiver;
      WorldEntity atcEntity = emitter;

      if (acEntity != null) {
        return GetMessages(AircraftMessagesByState, emitter, receiver, frequencyEntity, acEntity.Type, parentMessage);
      }

      return new MessageBase[] { };
    }

    /// <summary>
    /// Keys the controller catalog by the emitter's entity type with no null guard, so emitter must
    /// not be null. Receiver must also be non-null whenever that type has messages.
    /// </summary>
    public MessageBase[] GetATCMessages(WorldEntity receiver, WorldEntity emitter, WorldEntity frequencyEntity, MessageBase parentMessage) {
      WorldEntity acEntity = receiver;
      WorldEntity atcEntity = emitter;

      return GetMessages(ATCMessagesByState, emitter, receiver, frequencyEntity, atcEntity.Type, parentMessage);
    }

    /// <summary>
    /// Returns an empty array for an entity type with no registrations. Each call creates new
    /// objects from the prototypes' types, so callers can change their options without touching the
    /// catalog or each other.
    /// </summary>
    private MessageBase[] GetMessages(Dictionary<ATCEntityType, MessageClass> messagesByType, WorldEntity emitter, WorldEntity receiver, WorldEntity frequencyEntity, ATCEntityType type, MessageBase parentMessage, bool showAllMessages = false) {
      List<MessageBase> items = new List<MessageBase>();

      if (messagesByType.ContainsKey(type)) {
        foreach (var message in messagesByType[type].Messages) {
          var messageItem = (MessageBase)Activator.CreateInstance(message.GetType());

          // Without a parent the parent fields keep their defaults. With one, the parent's
          // SelectedOptions are carried over too.
          if (parentMessage != null) {
            messageItem.ParentMessage = parentMessage;
            messageItem.ParentMessageOptions = parentMessage.SelectedOptions;
          }
          messageItem.FrequencyEntity = frequencyEntity;

          messageItem.Receiver = receiver;
          messageItem.Receiver.ID = receiver.ID;
          messageItem.Emitter = emitter;
          messageItem.Emitter.ID = emitter.ID;
          // Runs after parent, frequency, receiver and emitter are assigned, so the options can
          // depend on that context.
          messageItem.UpdateMessageOptions();
          items.Add(messageItem);
        }
      }

      // Sorts on a boolean key in descending order, so messages with IsAcknowledge set or that
      // reply to the parent's type come first. LINQ ordering is stable, so each group keeps
      // registration order. Example: registered [A, Roger, B], where Roger has IsAcknowledge and B
      // replies to the parent, gives [Roger, B, A].
      var messages = items.ToArray().OrderByDescending(x => x.IsAcknowledge || (parentMessage != null && x.IsReplyTo(parentMessage.GetType()))).ToArray();

      return messages;
    }
  }
}
