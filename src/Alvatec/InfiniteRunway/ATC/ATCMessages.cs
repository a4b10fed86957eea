/*
 * Defines the ATC radio message types and makes them protobuf-serializable as one polymorphic
 * family: the base ATCMessage lists every subtype with a numeric tag, and concrete messages derive
 * from it. Each concrete message follows the same cycle. Its constructor sets a menu Label and
 * sometimes the parent request types it answers. UpdateMessageOptions builds the tree of
 * MessageOption choices the user picks from, and Sending copies data out of the chosen options
 * just before transmission. ToString(bool) turns the selection into radio text, with the flag
 * choosing the speech-synthesis wording over the display wording. SelectedOptions is read by
 * position, index 0 being the top-level pick and index 1 its child, as the emergency and broadcast
 * messages show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using System.Runtime.Serialization;
using RenleLix.Cloud.Multiplayer.Shared.Utils;
using LZ4;
using System.Xml.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    // Each tag number identifies its subtype on the wire, so every number must stay unique and
    // unchanged for data already encoded to decode into the same class. The numbers are not in
    // order, and a new subtype needs a number not used anywhere in this list.
    [ProtoInclude(1010, typeof(AircraftTaxiRequest))]
    [ProtoInclude(1020, typeof(AircraftHoldPositionResponse))]
    [ProtoInclude(1030, typeof(AircraftTaxiResponse))]
    [ProtoInclude(1040, typeof(AircraftTakeOffRequest))]
    [ProtoInclude(1050, typeof(AircraftTakeOffResponse))]
    [ProtoInclude(1100, typeof(AircraftHoldShortResponse))]
    [ProtoInclude(1200, typeof(AircraftInboundRequest))]
    [ProtoInclude(1300, typeof(AircraftInboundResponse))]
    [ProtoInclude(1400, typeof(AircraftClearToLandResponse))]
    [ProtoInclude(1610, typeof(AircraftContactOtherFrequencyResponse))]
    [ProtoInclude(1650, typeof(AircraftLineUpAndWaitResponse))]
    [ProtoInclude(1660, typeof(AircraftCircleForSpacingResponse))]
    [ProtoInclude(1670, typeof(AircraftGoAroundRequest))]
    [ProtoInclude(1675, typeof(AircraftGoAroundResponse))]
    [ProtoInclude(1680, typeof(AircraftAirborneDepartureRequest))]
    [ProtoInclude(1690, typeof(AircraftPositionReportRequest))]
    [ProtoInclude(1705, typeof(AircraftCrossRunwayResponse))]
    [ProtoInclude(1710, typeof(AircraftGiveWayResponse))]
    [ProtoInclude(1715, typeof(AircraftPushbackRequest))]
    [ProtoInclude(1720, typeof(AircraftPushbackResponse))]
    [ProtoInclude(1725, typeof(AircraftPatternInstructionResponse))]
    [ProtoInclude(1726, typeof(AircraftSequencingResponse))]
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
    [ProtoInclude(9731, typeof(AircraftVectoringResponse))]
    [ProtoInclude(9733, typeof(AircraftFrequencyChangeRequest))]
    [ProtoInclude(9734, typeof(AircraftFlightFollowingRequest))]
    [ProtoInclude(9735, typeof(AircraftFlightFollowingResponse))]
    [ProtoInclude(9736, typeof(AircraftClearedILSResponse))]
    [ProtoInclude(9737, typeof(AircraftAltitudeRequest))]
    [ProtoInclude(9738, typeof(AircraftApproachResponse))]
    [ProtoInclude(9739, typeof(AircraftRadarVectorsRequest))]
    [ProtoInclude(9740, typeof(AircraftMissedApproachResponse))]
    [ProtoInclude(9741, typeof(AircraftMissedApproachRequest))]
    [ProtoInclude(9742, typeof(AircraftCheckinRequest))]
    [ProtoInclude(9744, typeof(AircraftApproachRequestEx2))]
    [ProtoInclude(9745, typeof(AircraftAirportInSightRequest))]
    [ProtoInclude(9746, typeof(AircraftStarDescentRequest))]
    [ProtoInclude(9747, typeof(AircraftStarDescentResponse))]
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
    [ProtoInclude(8012, typeof(MarkTapeRequest))]
    [ProtoInclude(10000, typeof(ATISMessage))]
    [ProtoInclude(80000, typeof(MiscMessageRequest))]
    [ProtoInclude(2700, typeof(GroundTaxiResponse))]
    [ProtoInclude(2800, typeof(GroundHoldPositionRequest))]
    [ProtoInclude(2805, typeof(GroundContinueTaxiRequest))]
    [ProtoInclude(2815, typeof(GroundHoldShortRequest))]
    [ProtoInclude(2820, typeof(GroundCrossRunwayRequest))]
    [ProtoInclude(2825, typeof(GroundGiveWayRequest))]
    [ProtoInclude(2830, typeof(GroundPushbackResponse))]
    [ProtoInclude(2835, typeof(GroundProgressiveTaxiRequest))]
    [ProtoInclude(2900, typeof(TowerTakeOffResponse))]
    [ProtoInclude(2000, typeof(TowerHoldShortRequest))]
    [ProtoInclude(2100, typeof(TowerInboundResponse))]
    [ProtoInclude(2200, typeof(TowerClearToLandRequest))]
    [ProtoInclude(2300, typeof(TowerGoAroundRequest))]
    [ProtoInclude(2301, typeof(TowerGoAroundResponse))]
    [ProtoInclude(2560, typeof(TowerRequestCircleForSpacingRequest))]
    [ProtoInclude(2570, typeof(TowerLineUpAndWaitRequest))]
    [ProtoInclude(2580, typeof(TowerAirborneDepartureResponse))]
    [ProtoInclude(2590, typeof(PatternInstructionRequest))]
    [ProtoInclude(2591, typeof(TowerExitRunwayRequest))]
    [ProtoInclude(2592, typeof(TowerTransitionResponse))]
    [ProtoInclude(2593, typeof(TowerBackTaxiRequest))]
    [ProtoInclude(2594, typeof(TowerCancelTakeoffClearanceRequest))]
    [ProtoInclude(2595, typeof(TowerSequencingRequest))]
    [ProtoInclude(5001, typeof(ApproachVectoringRequest))]
    [ProtoInclude(5003, typeof(ContactOtherFrequencyRequest))]
    [ProtoInclude(5004, typeof(ApproachFlightFollowingResponse))]
    [ProtoInclude(5005, typeof(ApproachClearedILSRequest))]
    [ProtoInclude(5006, typeof(SayIntentionsRequest))]
    [ProtoInclude(5007, typeof(ApproachSpeedRequest))]
    [ProtoInclude(5008, typeof(ApproachRadarVectorsResponse))]
    [ProtoInclude(5009, typeof(ApproachMissedApproachRequest))]
    [ProtoInclude(5011, typeof(ApproachHoldRequest))]
    [ProtoInclude(5012, typeof(AircraftHoldResponse))]
    [ProtoInclude(5013, typeof(ApproachApproachResponseEx2))]
    [ProtoInclude(5014, typeof(ApproachRadarContactResponse))]
    [ProtoInclude(5015, typeof(ApproachReportFieldInSightRequest))]
    [ProtoInclude(5016, typeof(ApproachStarDescentRequest))]
    [ProtoInclude(5017, typeof(ApproachStarDescentResponse))]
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
    [ProtoContract]
    [DataContract]
    public class ATCMessage : MessageBase
    {
        public ATCMessage()
        {

        }
       
    }
    /// <summary>
    /// Holds free text outside the ATCMessage hierarchy, so it has no protobuf tag. Both ToString
    /// overloads return Text as is, ignoring the synthesizable flag.
    /// </summary>
    public class DummyMessage : MessageBase
    {
        public string Text { get; set; }
        public override string ToString()
        {
            return this.Text;
        }
        public override string ToString(bool synthesizable)
        {
            return this.Text;
        }
    }

    /// <summary>
    ///     Station identifier: Provides the name of the location of where weather information is observed by the Controller.
    /// </summary>
    /// <remarks>"Tower, Aerodrome, Entry East, Zulu 2, Information Bravo, ..."</remarks>
    [ProtoContract]
    public class ATISMessage : ATCMessage
    {
        /// <summary>
        /// Spoken form, returned by ToString(true). Member numbers are 1, 3, 2, 4; only these
        /// numbers, not the order of declaration, fix the wire layout.
        /// </summary>
        [ProtoMember(1)]
        public string Message { get; set; }

        /// <summary>
        /// Display form, returned by ToString(false).
        /// </summary>
        [ProtoMember(3)]
        public string TextMessage { get; set; }

        /// <summary>
        ///     Information Identification. Provides the information code of the weather and other information currently in effect.
        /// </summary>
        /// <remarks>"..., Information Bravo, ..."</remarks>
        [ProtoMember(2)]
        public string Information { get; set; }

        /// <summary>
        /// Procedures attached to the broadcast, serialized as protobuf member 4.
        /// </summary>
        [ProtoMember(4)]
        public ATCProcedureDefinition[] Procedures { get; set; }


        public ATISMessage()
            : base()
        {
            Label = "ATIS";
        }

        public override string ToString(bool synthesizable)
        {
            // string.Format writes a null argument as an empty string, so a missing Message or
            // TextMessage yields "" rather than null.
            return string.Format("{0}", synthesizable ? this.Message : this.TextMessage);
        }
    }
    #region Radio

    [MessageMetadata(ATCEntityType.Ground,
               ATCEntityType.Tower,
               ATCEntityType.Approach,
               ATCEntityType.Center,
               ATCEntityType.Departure,
               ATCEntityType.Clearance)]
    [ProtoContract]
    public partial class AircraftContactOtherFrequencyResponse : ATCMessage
    {
        /// <summary>
        /// Registering ContactOtherFrequencyRequest as a parent type ties this reply to that
        /// handoff request, whose chosen option is later read through ParentMessageOptions.
        /// </summary>
        public AircraftContactOtherFrequencyResponse()
        {
            this.Label = "Reply to Handoff";
            this.ParentMessages.Add(typeof(ContactOtherFrequencyRequest));
        }

        public override void UpdateMessageOptions()
        {
            // Options are built only when answering a handoff request that has a selection.
            // ParentMessageOptions[0] is the controller's choice; AddFrequency gives real
            // frequencies a Code (the frequency ID), while "Frequency Change Approved" has none. A
            // handoff to a frequency therefore offers "Send & Switch" and "Send", and an approval
            // offers only "Send".
            if (this.ParentMessage is ContactOtherFrequencyRequest && ParentMessageOptions != null)
            {
                if (!string.IsNullOrEmpty(ParentMessageOptions[0].Code))
                {
                    this.MessageOptions.Add(new MessageOption() { Label = "Send & Switch" });
                }

                this.MessageOptions.Add(new MessageOption() { Label = "Send" });
            }
            
            base.UpdateMessageOptions();
        }

        public override void Sending()
        {
            // Any first choice other than "Send", in practice "Send & Switch", copies the target
            // frequency from the parent request. "Send & Switch" is only offered when the parent
            // is a ContactOtherFrequencyRequest, which makes the cast at the next step apply.
            if (this.SelectedOptions != null && this.SelectedOptions.Any() && this.SelectedOptions[0].Label != "Send")
            {//not "send"
                var request = this.ParentMessage as ContactOtherFrequencyRequest;
                this.FrequencyDefinition = request.FrequencyDefinition;
            }

            base.Sending();
        }

        /// <summary>
        /// Example: the controller picked "Tower on 118.30", so the reply reads "Contacting Tower
        /// on 118.30, " followed by the aircraft's callsign from Emitter. An approval reply instead
        /// reads "Frequency change approved &lt;callsign&gt;, good day!".
        /// </summary>
        public override string ToString(bool synth)
        {
            if (ParentMessageOptions[0].Label == "Frequency Change Approved")
            {
                return string.Format("Frequency change approved {0}, good day!", Emitter.ToString(synth));
            }

            return string.Format("Contacting {0}, {1}", ParentMessageOptions[0].ToString(synth), Emitter.ToString(synth));
        }

        public override bool IsAcknowledge
        {
            get { return true; }
        }

        /// <summary>
        /// Marked ProtoIgnore, so it is not serialized and exists only on the sending side, where
        /// Sending fills it for a switch.
        /// </summary>
        [ProtoIgnore]
        public ATCFrequencyDefinition FrequencyDefinition { get; set; }
    }
    #endregion
    
    [MessageMetadata(
        ATCEntityType.Unicom,
        ATCEntityType.Ground,
        ATCEntityType.Tower,
        ATCEntityType.Center,
        ATCEntityType.Approach,
        ATCEntityType.Departure)]
    [ProtoContract]
    public class AircraftEmercencyRequest : ATCMessage
    {
        /// <summary>
        /// Codes stored on the "Minimum Fuel" and "Emergency Fuel" options; ToString compares the
        /// selected child's Code against them.
        /// </summary>
        public const string MinimumFuel = "1";
        public const string EmergencyFuel = "2";
        /// <summary>
        /// Remaining endurance in whole minutes, serialized as member 1 so the receiver sees the
        /// figure the sender computed.
        /// </summary>
        [ProtoMember(1)]
        public int EstimatedRangeTime { get; set; }

        /// <summary>
        /// Shown in the airborne menu only when the user's fuel state is Minimum or Emergency and
        /// TotalFlightTime is at least 60; every other case hides it.
        /// </summary>
        public override MessageVisibilitySelection Visibility
        {
            get
            {
                if (ATCUtilities.UserAircraftState.FuelState == FuelState.Emergency || ATCUtilities.UserAircraftState.FuelState == FuelState.Minimum)
                {
                    if (ATCUtilities.UserAircraftState.TotalFlightTime >= 60)
                    {
                        return MessageVisibilitySelection.Airborne;
                    }
                }

                return MessageVisibilitySelection.Hidden;
            }
        }

        public AircraftEmercencyRequest()
            : base()
        {
            Label = "Emergency Requests";
        }

        public override void UpdateMessageOptions()
        {
            // TotalMinutes is rounded to the nearest whole minute, 42.6 giving 43; Math.Round's
            // default rounds halves to even, so 42.5 gives 42.
            var time = ATCUtilities.UserAircraftState.EstimatedRangeTime;
            this.EstimatedRangeTime = (int)(Math.Round(time.TotalMinutes));

            // Builds a three-level tree, Fuel, then Minimum or Emergency Fuel, then a confirmation
            // prompt. The prompt text embeds the minute figure computed just above, so the user
            // sees the number ATC will receive.
            this.MessageOptions.Add(new MessageOption() { Label = "Fuel", Children = new List<MessageOption>()
            { 
                new MessageOption() { Label = "Minimum Fuel", Code = AircraftEmercencyRequest.MinimumFuel, Children = new List<MessageOption>() { new MessageOption() { Label = string.Format("Confirm? (Warning: Remaining Fuel Quantity of {0} mn is known by ATC)", this.EstimatedRangeTime) } } },
                new MessageOption() { Label = "Emergency Fuel", Code = AircraftEmercencyRequest.EmergencyFuel, Children = new List<MessageOption>() { new MessageOption() { Label = string.Format("Confirm? (Warning: Remaining Fuel Quantity of {0} mn is known by ATC)", this.EstimatedRangeTime) } } }
            } } );

            base.UpdateMessageOptions();
        }

        public override void Sending()
        {
            // Recomputes the range just before sending, so the transmitted minutes reflect fuel at
            // send time rather than when the menu was built.
            var time = ATCUtilities.UserAircraftState.EstimatedRangeTime;
            this.EstimatedRangeTime = (int)(Math.Round(time.TotalMinutes));
            base.Sending();
        }

        /// <summary>
        /// Besides building text, this records the declared fuel state in State as a side effect
        /// each time it runs. A child Code matching neither constant returns an empty string and
        /// leaves State unchanged.
        /// </summary>
        public override string ToString(bool synthesizable)
        {
            // SelectedOptions[1] is the child chosen under "Fuel", since index 0 is the "Fuel"
            // entry itself.
            if (SelectedOptions[1].Code == AircraftEmercencyRequest.MinimumFuel)
            {
                State[EntityState.FuelState] = FuelState.Minimum.ToString();
                return (string.Format("{0}, Minimum Fuel, {1} minutes remaining.",Emitter.ToString(synthesizable), this.EstimatedRangeTime));
            }
            else if (SelectedOptions[1].Code == AircraftEmercencyRequest.EmergencyFuel)
            {
                State[EntityState.FuelState] = FuelState.Emergency.ToString();
                return (string.Format("{0}, Emergency Fuel, {1} minutes remaining.", Emitter.ToString(synthesizable),this.EstimatedRangeTime));
            }

            return string.Empty;
        }
    }
    
    /// <summary>
    /// Enter a misc message
    /// </summary>
    [MessageMetadata(
         ATCEntityType.Ground,
         ATCEntityType.Tower,
         ATCEntityType.Center,
         ATCEntityType.Approach,
         ATCEntityType.Departure)]
    public class AircraftMiscMessageRequest : MiscMessageRequest
    {
        public AircraftMiscMessageRequest() : base()
        {
            this.Label = "Misc. Messages";
        }

        /// <summary>
        /// Both options are leaves; the second supplies FullString and SynthetizableString, so its
        /// rendered text differs from its menu label.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            var misc = new List<MessageOption>();
            misc.Add(new MessageOption() { Label = "Excellent Service, Thanks!" });
            misc.Add(new MessageOption() { Label = "Back with you", FullString = "is back with you", SynthetizableString = "is back with you" });
            this.MessageOptions.AddRange(misc);

            base.UpdateMessageOptions();
        }

        public override string ToString(bool synth)
        {
            // The arguments are placed in swapped order, so the selected option's text comes first
            // and the emitter's callsign last, for example "is back with you, " followed by the
            // callsign.
            return string.Format("{1}, {0}", Emitter.ToString(synth), SelectedOptions[0].ToString(synth));
        }

    }
    [MessageMetadata(
        ATCEntityType.Ground,
        ATCEntityType.Tower,
        ATCEntityType.Approach,
        ATCEntityType.Center,
        ATCEntityType.Departure)]
    public class BroadcastMessage : ATCMessage
    {
        public BroadcastMessage()
            : base()
        {
            this.Label = "Broadcast Message";
        }

        /// <summary>
        /// Options depend on the facility type of the controller's own frequency. When no
        /// definition is found for FrequencyEntity.ID, nothing is added and the menu stays empty.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            var frequencyDefinition = ATCAviationDataManager.AviationDataManger.GetFrequencyDefinition(FrequencyEntity.ID);

            if (frequencyDefinition != null)
            {
                var messageOptions = new List<MessageOption>();

                // The three countdown entries become children of "Closing in...", so choosing one
                // produces a two-level selection.
                messageOptions.Add(new MessageOption() { Label = "5 minutes", FullString = string.Format("{0} is closing in 5 minutes", frequencyDefinition.Name) });
                messageOptions.Add(new MessageOption() { Label = "2 minutes", FullString = string.Format("{0} is closing in 2 minutes", frequencyDefinition.Name) });
                messageOptions.Add(new MessageOption() { Label = "1 minute", FullString = string.Format("{0} is closing in 1 minute", frequencyDefinition.Name) });

                var misc = new List<MessageOption>();
                misc.Add(new MessageOption() { Label = "Facility is Closed", FullString = string.Format("{0} is now closed, Good Day!", frequencyDefinition.Name) });
                misc.Add(new MessageOption() { Label = "Closing in...", Children = messageOptions });

                // Approach, Departure and Center frequencies get these radar-facility notices on
                // top of the common ones.
                if (frequencyDefinition.Type == ATCEntityType.Approach || frequencyDefinition.Type == ATCEntityType.Departure || frequencyDefinition.Type == ATCEntityType.Center)
                {
                    misc.Add(new MessageOption() { Label = "Only ILS Approaches", FullString = string.Format("{0} is only accepting ILS Approaches at this time", frequencyDefinition.Name) });
                    misc.Add(new MessageOption() { Label = "Expect delays", FullString = string.Format("airspace is crowded, expect delays", frequencyDefinition.Name)  });
                    misc.Add(new MessageOption() { Label = "Altitude request not needed", FullString = string.Format("altitude requests not needed in Flight Following of VFR Flight", frequencyDefinition.Name) });
                    misc.Add(new MessageOption() { Label = "Check D-ATIS", FullString = "check digital ATIS for airport information"});
                }

                if (frequencyDefinition.Type == ATCEntityType.Tower)
                {
                    misc.Add(new MessageOption() { Label = "Request Takeoff when 1st", FullString = "please only request for take off when 1st in line" });
                }

                // Tower and Unknown facilities get airport notices, including one "ATIS
                // information X is now current" child for each entry in ATCUtilities.Letters,
                // using that entry's Value.
                if (frequencyDefinition.Type == ATCEntityType.Unknown || frequencyDefinition.Type == ATCEntityType.Tower)
                {
                    var current = new List<MessageOption>();

                    foreach (var alph in ATCUtilities.Letters)
                    {
                        current.Add(new MessageOption() { Label = alph.Value, FullString = string.Format("ATIS information {0} is now current", alph.Value) });
                    }

                    misc.Add(new MessageOption() { Label = "Notify ATIS Update", Children = current });
                    misc.Add(new MessageOption() { Label = "No Pattern Work", FullString = string.Format("no Pattern work accepted at this time", frequencyDefinition.Name) });
                    misc.Add(new MessageOption() { Label = "Expect delays", FullString = string.Format("airport is busy, expect delays",  frequencyDefinition.Name) });
                }

                misc.Add(new MessageOption() { Label = "Check ATIS", FullString = "check ATIS frequency for airport information", ShortcutText = "Check ATIS" });

                if (frequencyDefinition.Type == ATCEntityType.Unknown)
                {
                    misc.Add(new MessageOption() { Label = "Req. Flight Plan bfr taxi", FullString = string.Format("please file a flight plan before requesting taxi", frequencyDefinition.Name) });
                }

                misc.Add(new MessageOption() { Label = "Frequency busy", FullString = "frequency is busy, transmit important messages"});
                misc.Add(new MessageOption() { Label = "Controller Change", FullString = "please stand by, controller change is in progress" });
                misc.Add(new MessageOption() { Label = "Runway Change", FullString = "runway change is in progress" });
                misc.Add(new MessageOption() { Label = "Notify Airport Restrictions", FullString = "please check current airport restrictions. NOTAM will be enforced by reports" });
                
                // All branches add to one list in order, so common entries appear after the
                // type-specific ones, except the four added last.
                this.MessageOptions.AddRange(misc);
            }
        }

        public override string ToString(bool synth)
        {           
            // A two-level pick uses the child. For example, "Closing in..." then "2 minutes" gives
            // "Attention all aircraft, <name> is closing in 2 minutes"; a single pick such as
            // "Runway Change" uses index 0.
            if (SelectedOptions.Count == 2)
            {
                return string.Format("Attention all aircraft, {0}", SelectedOptions[1].ToString(synth));
            }
            else
            {
                return string.Format("Attention all aircraft, {0}", SelectedOptions[0].ToString(synth));
            }
        }
    }

    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center, ATCEntityType.Ground, ATCEntityType.Tower)]
    [ProtoContract]
    public class ContactOtherFrequencyRequest : ATCMessage
    {
        /// <summary>
        /// Set in Sending from the chosen option's Tag and serialized as member 1, so the
        /// aircraft's AircraftContactOtherFrequencyResponse can copy it for a "Send &amp; Switch"
        /// reply.
        /// </summary>
        [ProtoMember(1)]
        public ATCFrequencyDefinition FrequencyDefinition { get; set; }

        public ContactOtherFrequencyRequest()
            : base()
        {
            Label = "Contact Other Frequency";
        }

        /// <summary>
        /// Candidate frequencies come from the frequencies active at the receiver's location, then
        /// the receiver's current airport Unicom, then a final "Frequency Change Approved" entry.
        /// The Unicom is added only when the receiver's flight strip records a current airport that
        /// the aviation data manager knows.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            var frequencies = new List<MessageOption>();

            ATCFrequencyDefinition unicomFreqDef = null;
            var airportStrip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);

            if (airportStrip != null && airportStrip.State.ContainsKey(EntityState.CurrentAirport))
            {
                var airportCode = airportStrip.State[EntityState.CurrentAirport];

                if (ATCAviationDataManager.AviationDataManger.GetAirport(airportCode) != null)
                {
                    // The Unicom frequency ID is derived by appending "Unicom" to the airport
                    // code.
                    var unicomID = FrequencyID.GetFrequencyID(airportCode + "Unicom");
                    unicomFreqDef = ATCAviationDataManager.AviationDataManger.GetFrequencyDefinition(unicomID);
                }
            }

            foreach (var frequency in ATCAviationDataManager.AviationDataManger.GetActiveFrequencies(Receiver.Location))
            {
                AddFrequency(frequencies, frequency);
            }

            if (unicomFreqDef != null)
            {
                AddFrequency(frequencies, unicomFreqDef);
            }           

            frequencies.Add(new MessageOption() { Label = "Frequency Change Approved", ShortcutText = "Freq. Chng." });
            this.MessageOptions.AddRange(frequencies);
        }

        /// <summary>
        /// Filters candidates by the sending facility's type. An emitter of any type not tested
        /// here, such as Ground or Center, leaves allow true, so every candidate passes. Whatever
        /// the type, the emitter's own frequency is always excluded.
        /// </summary>
        private void AddFrequency(List<MessageOption> frequencies, ATCFrequencyDefinition frequency)
        {
            var allow = true;

            if (Emitter.Type == ATCEntityType.Tower)
            {
                allow = frequency.Type == ATCEntityType.Tower || frequency.Type == ATCEntityType.Departure || frequency.Type == ATCEntityType.Approach || frequency.Type == ATCEntityType.Unknown || frequency.Type == ATCEntityType.Center || frequency.Type == ATCEntityType.Unicom;
            }
            else if (Emitter.Type == ATCEntityType.Unknown)
            {
                allow = frequency.Type == ATCEntityType.Tower || frequency.Type == ATCEntityType.Ground;
            }
            else if (Emitter.Type == ATCEntityType.Approach)
            {
                allow = frequency.Type == ATCEntityType.Tower || frequency.Type == ATCEntityType.Departure || frequency.Type == ATCEntityType.Approach || frequency.Type == ATCEntityType.Center || frequency.Type == ATCEntityType.Unicom;
            }
            else if (Emitter.Type == ATCEntityType.Departure)
            {
                allow = frequency.Type == ATCEntityType.Tower || frequency.Type == ATCEntityType.Departure || frequency.Type == ATCEntityType.Approach || frequency.Type == ATCEntityType.Center || frequency.Type == ATCEntityType.Unicom;
            }

            if (Emitter.ID == frequency.FrequencyID)
            {
                allow = false;
            }

            if (allow)
            {
                // IntegerFrequency holds hundredths, so 11830 becomes 118.30 under "#0.00". The
                // spoken variant passes that same formatted text through SynthesizeFrequency. Code
                // carries the frequency ID and Tag keeps the definition for Sending and
                // GetShortcutName.
                var fullString = string.Format("{0} on {1:#0.00}", ATCUtilities.CleanupFrequencyName(frequency), (frequency.IntegerFrequency / 100f));
                frequencies.Add(new MessageOption() { Label = fullString, FullString = fullString, SynthetizableString = string.Format("{0} on {1}", ATCUtilities.CleanupFrequencyName(frequency), ATCUtilities.SynthesizeFrequency(string.Format("{0:#0.00}", frequency.IntegerFrequency / 100f))), Code = frequency.FrequencyID.ToString(), Tag = frequency });
            }
        }

        public override void Sending()
        {
            // For "Frequency Change Approved" the option has no Tag, so the as-cast leaves
            // FrequencyDefinition null.
            FrequencyDefinition = SelectedOptions[0].Tag as ATCFrequencyDefinition;

            base.Sending();
        }

        /// <summary>
        /// An approval from Approach or Departure adds "radar services terminated"; other emitters
        /// give a plain "good day!". A frequency choice reads "&lt;receiver&gt;, contact Tower on
        /// 118.30".
        /// </summary>
        public override string ToString(bool synth)
        {
            if (this.SelectedOptions[0].Label == "Frequency Change Approved")
            {
                if (Emitter.Type == ATCEntityType.Approach || Emitter.Type == ATCEntityType.Departure)
                {
                    return string.Format("{0}, radar services terminated, {1}, good day!", Receiver.ToString(synth), SelectedOptions[0].ToString(synth));
                }

                return string.Format("{0}, {1}, good day!", Receiver.ToString(synth), SelectedOptions[0].ToString(synth));
            }

            return string.Format("{0}, contact {1}", Receiver.ToString(synth), SelectedOptions[0].ToString(synth));
        }

        /// <summary>
        /// The shortcut uses the frequency's Name and number when it has no AirportName. Otherwise
        /// it uses the airport name and the Type enum's name, as in "Contact &lt;airport&gt;
        /// Tower".
        /// </summary>
        public override string GetShortcutName()
        {
            if (SelectedOptions[0].Label == "Frequency Change Approved")
            {
                return string.Format("Freq. Chng Approved");
            }

            var fDef = SelectedOptions[0].Tag as ATCFrequencyDefinition;

            if (string.IsNullOrEmpty(fDef.AirportName))
            {
                return string.Format("Contact {0} {1:#0.00}", fDef.Name, fDef.IntegerFrequency / 100f);
            }
            else
            {
                return string.Format("Contact {0} {1}", fDef.AirportName, fDef.Type);
            }
        }
    }

    public class ControllerRatingRequest : ATCMessage
    {
        public ControllerRatingRequest()
            : base()
        {
            Label = "Rate Controller";
        }

        /// <summary>
        /// Five ratings, each coded "1" to "5", all share one confirmation child list instance, so
        /// picking a rating always leads to the same "Confirm?" step.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            var confirmChild = new List<MessageOption>();
            confirmChild.Add(new MessageOption() { Label = "Confirm?" });

            var fiveStars = new MessageOption() { Label = "5 Stars (Outstanding)", Code = "5", Children = confirmChild };
            var fourStars = new MessageOption() { Label = "4 Stars (Excellent)", Code = "4", Children = confirmChild };
            var threeStars = new MessageOption() { Label = "3 Stars (Good)", Code = "3", Children = confirmChild };
            var twoStars = new MessageOption() { Label = "2 Stars (Needs work)", Code = "2", Children = confirmChild };
            var oneStars = new MessageOption() { Label = "1 Stars (Poor)", Code = "1", Children = confirmChild };
           
            this.MessageOptions.AddRange(new List<MessageOption>() {  fiveStars, fourStars, threeStars, twoStars, oneStars });
        }

        /// <summary>
        /// Returns empty text, so a rating produces no radio wording.
        /// </summary>
        public override string ToString(bool synth)
        {
            return string.Empty;
        }
    }
    [ProtoContract]
    [MessageMetadata(
        ATCEntityType.Tower,
        ATCEntityType.Ground,
        ATCEntityType.Clearance,
        ATCEntityType.Center,
        ATCEntityType.Aircraft,
        ATCEntityType.Approach,
        ATCEntityType.Departure)]
    public class CorrectionRequest : ATCMessage
    {
        public CorrectionRequest()
            : base()
        {
            Label = "Correction";
        }

        public override void UpdateMessageOptions()
        {
            var messages = new List<MessageOption>();
            messages.Add(new MessageOption() { Label = "Correction, Stand by" });
            messages.Add(new MessageOption() { Label = "Disregard last message", ShortcutText = "Disregard" });
            this.MessageOptions.AddRange(messages);
        }

        /// <summary>
        /// When an aircraft sends the correction, its own callsign leads the text; when a
        /// controller sends it, the receiving aircraft's callsign does.
        /// </summary>
        public override string ToString(bool synth)
        {
            if (Emitter.Type == ATCEntityType.Aircraft)
            {
                return string.Format("{0}, {1}", Emitter.ToString(synth), SelectedOptions[0].ToString(synth));
            }
            else
            {
                return string.Format("{0}, {1}", Receiver.ToString(synth), SelectedOptions[0].ToString(synth));
            }
        }
    }
}
