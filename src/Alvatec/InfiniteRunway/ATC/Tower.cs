namespace Alvatec.InfiniteRunway.ATC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using ProtoBuf;

    /// <summary>
    /// Defines a Sequencing Response for Tower.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class AircraftSequencingResponse : ATCMessage
    {
        /// <summary>
        /// Default Constructor for a Sequencing Response for Tower.
        /// </summary>
        public AircraftSequencingResponse()
        {
            this.Label = "Reply";
            this.ParentMessages.Add(typeof(TowerSequencingRequest));
        }

        /// <summary>
        /// Gets a value indicating whether determines if the message is a reply.
        /// </summary>
        public override bool IsAcknowledge => true;

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass
        /// to a speech synthesizer.
        /// </summary>
        /// <param name="synth">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synth)
        {
            var location = string.Empty;
            // Reads the second option the tower chose in the sequencing request. The tower message
            // must therefore carry at least two ParentMessageOptions, or this throws.
            var code = this.ParentMessageOptions[1].Code;
            // Enum.Parse throws if the second parent option's Code is not a PatternStage name. A
            // stage with no case below, such as an upwind or crosswind stage if the enum has one,
            // leaves location empty and yields a dangling ", " in the text.
            var patternStage = (PatternStage)Enum.Parse(typeof(PatternStage), code);
            switch (patternStage)
            {
                case PatternStage.RightDownwind:    location = "behind the traffic on right downwind";  break;
                case PatternStage.LeftDownwind:     location = "behind the traffic on left downwind";   break;
                case PatternStage.RightBase:        location = "behind the traffic on right base";      break;
                case PatternStage.LeftBase:         location = "behind the traffic on left base";       break;
                case PatternStage.Final:            location = "behind the traffic on final";           break;
            }
            // Format fields are reordered: option 0 first, then the location, with the emitter
            // last. Example: "number 2, behind the traffic on final, <emitter>".
            var result = string.Format("{1}, {2}, {0}", this.Emitter.ToString(synth), this.ParentMessageOptions[0].ToString(synth), location);

            return result;
        }
    }

    /// <summary>
    /// Defines a Takeoff Request for the Tower.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftTakeOffRequest : ATCMessage
    {
        /// <summary>
        /// Default Constructor for an Takeoff Request for Tower.
        /// </summary>
        public AircraftTakeOffRequest()
        {
            this.Label = "Request Departure";
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            var flightStrip = ATCFlightStripsManager.GetFlightStrip(this.Emitter.ID);
            // Pattern work stays allowed when there is no flight strip or no ATIS for the
            // receiver's airport.
            var allowPatternWork = true;
            if (flightStrip != null)
            {
                var atisInfo = string.Empty;
                // The method's return value is treated as the availability flag: a null or empty
                // result skips the ATIS text check entirely. Only a non-empty return lets
                // "no_pattern_work" in atisInfo disable pattern work.
                var atisAvailable = flightStrip.GetATISInformation((this.Receiver as ATCEntity).AirportDefinition.ICAO, out atisInfo);
                if (!string.IsNullOrEmpty(atisAvailable))
                {
                    if (atisInfo.Contains("no_pattern_work"))
                    {
                        allowPatternWork = false;
                    }
                }
            }

            // One list instance is shared as Children by every direction option and by the pattern
            // option. Editing it changes every branch at once.
            var departureOptions = new List<MessageOption>
            {
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "Send", Code = SequenceInfo.First.ToString() },
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "In Sequence", Code = SequenceInfo.InSequence.ToString() }
            };

            var stateOptions = new List<MessageOption>
            {
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "Straight Out", Code = DepartureDirection.StraightOut.ToString(), Children = departureOptions },
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "North", Code = DepartureDirection.North.ToString(), Children = departureOptions },
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "East", Code = DepartureDirection.East.ToString(), Children = departureOptions },
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "South", Code = DepartureDirection.South.ToString(), Children = departureOptions },
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "West", Code = DepartureDirection.West.ToString(), Children = departureOptions }
            };

            var listOfGuidance = new List<MessageOption>
            {
                new MessageOption { MessageGroup = EntityState.TakeoffType, Label = "Departing", Children = stateOptions, Code = TakeoffType.Departing.ToString() },
                new MessageOption { MessageGroup = EntityState.TakeoffType, Label = "Remaining in the Pattern", Enabled = allowPatternWork, Children = departureOptions, Code = TakeoffType.Pattern.ToString() }
            };

            // GetRunwayOptions will return either a message that indicates that no ATIS has been selected or
            // the inner most children with a label that has a runway assigned to it. We need to remove the
            // MessageGroup so that we dont capture the runway as part of the options that were selected for
            // the currently issued takeoff request. This way we can have multiple takeoff options available.
            var runways = ATCUtilities.GetRunwayOptions(this.Receiver as ATCEntity, listOfGuidance);
            // Runway options come back as the root of the tree, so SelectedOptions[0] is the
            // runway. TakeoffType is at [1], and for departures the direction is at [2], which
            // ToString relies on.
            foreach (var option in runways)
            {
                option.MessageGroup = 0;
            }

            this.MessageOptions.AddRange(runways);

            base.UpdateMessageOptions();
        }

        /// <summary>
        /// Sets the state of the entity based on the called to the API.
        /// </summary>
        public override void SetState()
        {
            base.SetState();

            // This is stored as the string "1". AircraftTakeOffResponse resets it to "0" when the
            // clearance is read back.
            this.State[EntityState.PendingTakeoffClearance] = "1";

            // Update the guidance type to be remain in the pattern
            if (this.SelectedOptions.Where(x => x.MessageGroup == EntityState.TakeoffType && x.Code == TakeoffType.Pattern.ToString()).Any())
            {
                this.State[EntityState.ATCGuidance] = ATCGuidanceType.Local.ToString();
            }
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API.
        /// </summary>
        /// <returns>The string in english or API form.</returns>
        public override string ToString() => this.ToString(false);

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass to a speech synthesizer.
        /// </summary>
        /// <param name="synthesizable">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synthesizable)
        {
            var directionString = string.Empty;

            var requestType = this.SelectedOptions[1];
            // Sequence is found by Code rather than position, because its depth differs: [2] for
            // pattern and [3] for departing.
            var seq = this.SelectedOptions.Where(x => x.Code == SequenceInfo.InSequence.ToString()).FirstOrDefault();
            var runway = this.SelectedOptions[0];
            if (requestType.Code == TakeoffType.Pattern.ToString())
            {
                directionString = "Remaining in the Pattern";
            }
            else
            {
                // This formats the MessageOption object itself, through its parameterless ToString
                // rather than ToString(synthesizable). The direction text is therefore the same in
                // both modes.
                directionString = string.Format("Departing {0}", this.SelectedOptions[2]);
            }

            var strSeq = string.Empty;
            if (seq != null)
            {
                strSeq = " in sequence";
            }

            // Example: "<tower>, <aircraft>, ready for departure in sequence at <runway>,
            // Remaining in the Pattern". Placeholder {4} is the sequence suffix, which is empty
            // when "Send" was picked.
            var ret = string.Format("{0}, {1}, ready for departure{4} at {2}, {3}", this.Receiver.ToString(synthesizable), this.Emitter.ToString(synthesizable), runway.ToString(synthesizable), directionString, strSeq);

            return ret;
        }
    }

    /// <summary>
    /// Defines a Takeoff Response for the Tower.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftTakeOffResponse : ATCMessage
    {
        /// <summary>
        /// Default Constructor for an Takeoff Request for Tower.
        /// </summary>
        public AircraftTakeOffResponse()
        {
            this.Label = "Cleared for Takeoff";
            this.ParentMessages.Add(typeof(TowerTakeOffResponse));
        }

        /// <summary>
        /// Returns the string for this message in regular english
        /// or in API Format
        /// </summary>
        /// <returns>The synthesizable message in API format</returns>
        public override string ToString(bool synth)
        {
            // Reads the first option chosen in the tower's TowerTakeOffResponse. The order of
            // placeholders in the readback puts the option before the callsign.
            var responseType = this.ParentMessageOptions[0];
            string res = $"Cleared for takeoff, {responseType.ToString(synth)}, {this.Emitter.ToString(synth)}";
            return res;
        }

        /// <summary>
        /// Sets the state of the entity based on the called to the API.
        /// </summary>
        public override void SetState()
        {
            base.SetState();

            // Clears the pending flag set by AircraftTakeOffRequest.SetState.
            this.State[EntityState.PendingTakeoffClearance] = "0";
        }

        /// <summary>
        /// Determines if the message is a reply.
        /// </summary>
        public override bool IsAcknowledge => true;
    }

    /// <summary>
    /// Defines a Transition Request for the Tower.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftTransitionRequest : ATCMessage
    {
        /// <summary>
        /// Gets or sets where in the field is the airplane exiting
        /// </summary>
        [ProtoMember(1)]
        public string AirplanePosition { get; set; }

        /// <summary>
        /// Default Constructor for an Transition Request for Tower.
        /// </summary>
        public AircraftTransitionRequest()
        {
            this.Label = "Request Transition";
        }

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // There is a single option; its code "0" carries no meaning beyond letting the message
            // be sent.
            this.MessageOptions.Add(new MessageOption() { Label = "Send", Code = 0.ToString() });
            // The position is computed here for display, and computed again in Sending so the
            // transmitted value reflects the state at send time.
            this.UpdatePosition();
        }

        /// <summary>
        /// Happens before the message is transmitted. Used
        /// by some messages to perform variable substitutions
        /// in the message options for runtime variables.
        /// </summary>
        public override void Sending()
        {
            // Update the airplane position and transmit it to other clients
            this.UpdatePosition();
            base.Sending();
        }

        /// <summary>
        /// Updates the airplane position based on its state
        /// </summary>
        private void UpdatePosition()
        {
            this.AirplanePosition = ATCUtilities.GetAirplanePositioning(this.Receiver as ATCEntity);
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API.
        /// </summary>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synth)
        {
            var ret = $"{this.Receiver.ToString(synth)}, {this.Emitter.ToString(synth)} is {this.AirplanePosition}, requesting transition";
            return ret;
        }
    }

    /// <summary>
    /// Defines a Transition Response for the Tower.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftTransitionResponse : ATCMessage
    {
        /// <summary>
        /// Default Constructor for an Transition Response for Tower.
        /// </summary>
        public AircraftTransitionResponse()
        {
            this.Label = "Reply";
            this.ParentMessages.Add(typeof(TowerTransitionResponse));
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API.
        /// </summary>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synth)
        {
            // Uses the second option of the tower's transition response; the tower message needs
            // at least two.
            return $"Transition approved at {this.ParentMessageOptions[1].ToString(synth)}, {this.Emitter.ToString(synth)}";
        }
    }

    /// <summary>
    /// Defines an airborne departure response for tower
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class TowerAirborneDepartureResponse : ATCMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerAirborneDepartureResponse"/> class.
        /// </summary>
        public TowerAirborneDepartureResponse()
        {
            this.Label = "Approve Departure Request";
            this.ParentMessages.Add(typeof(AircraftAirborneDepartureRequest));
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            var departureOptions = new List<MessageOption>
            {
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "North", Code = DepartureDirection.North.ToString() },
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "East", Code = DepartureDirection.East.ToString() },
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "South", Code = DepartureDirection.South.ToString() },
                new MessageOption { MessageGroup = EntityState.DepartureDirection, Label = "West", Code = DepartureDirection.West.ToString() }
            };

            this.MessageOptions.AddRange(departureOptions);

            base.UpdateMessageOptions();
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass to a speech synthesizer.
        /// </summary>
        /// <param name="synthesizable">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synthesizable)
        {
            // Get the various items that we need from the RadioCallItems that were selected by the user.
            var direction = this.SelectedOptions[0];

            // EXAMPLE: "November 5 5 5 Charlie Charlie, Departure to the North is approved."
            string ret = $"{this.Receiver.ToString(synthesizable)}, departure to the {direction.ToString(synthesizable)} is approved.";
            return ret;
        }
    }

    /// <summary>
    /// Back Taxi Request Message to Tower
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class TowerBackTaxiRequest : ATCMessage
    {
        /// <summary>
        /// Taxiway option code
        /// </summary>
        public const string Taxiway = "1";

        /// <summary>
        /// LineUpAndWait option code
        /// </summary>
        public const string LineUpAndWait = "2";

        /// <summary>
        /// Expedite Option code
        /// </summary>
        public const string Expedite = "3";
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerBackTaxiRequest"/> class.
        /// </summary>
        public TowerBackTaxiRequest()
        {
            this.Label = "Back Taxi";
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // Shared by both back-taxi branches. The "Send" option has no Code, so it never
            // matches Expedite.
            var endingOptions = new List<MessageOption>
            {
                new MessageOption() { Label = "Send" },
                new MessageOption { Label = "Expedite", Code = Expedite }
            };

            var backTaxiOptions = new List<MessageOption>
            {
                new MessageOption() { Label = "Contact ground when off the runway", Code = Taxiway, Children = endingOptions },
                new MessageOption() { Label = "Line up and wait", Code = LineUpAndWait, Children = endingOptions }
            };

            // The runway options are the root of the tree: index 0 is the runway and index 1 is
            // the back-taxi code.
            var runways = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity, backTaxiOptions);
            this.MessageOptions.AddRange(runways);
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass
        /// to a speech synthesizer.
        /// </summary>
        /// <param name="synthesizable">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synthesizable)
        {
            var expedite = this.SelectedOptions.Where(x => x.Code == Expedite).Any();
            var backTaxiCode = this.SelectedOptions[1].Code;
            var runway = this.SelectedOptions[0];
            var string2 = string.Empty;

            // Any code other than LineUpAndWait, including a missing one, produces the "contact
            // ground" wording.
            if (backTaxiCode == LineUpAndWait)
            {
                string2 = string.Format("{0}, back taxi {1}, line up and wait", this.Receiver.ToString(synthesizable), runway.ToString(synthesizable));
            }
            else
            {
                string2 = string.Format("{0}, back taxi {1}, contact ground when off the runway", this.Receiver.ToString(synthesizable), runway.ToString(synthesizable));
            }

            if (expedite)
            {
                string2 += ", please expedite";
            }

            var ret = string2;
            return ret;
        }
    }

    /// <summary>
    /// Cancel take off Message to Tower
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerCancelTakeoffClearanceRequest : ATCMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerCancelTakeoffClearanceRequest"/> class.
        /// </summary>
        public TowerCancelTakeoffClearanceRequest()
        {
            this.Label = "Cancel Takeoff Clearance";
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            this.MessageOptions.Add(new MessageOption() { Label = "Confirm?" });
        }

        /// <summary>
        /// Returns the string for this message in regular english
        /// or in API Format
        /// </summary>
        /// <returns>The synthesizable message in API format</returns>
        public override string ToString(bool synth)
        {
            var response = this.SelectedOptions[0];
            // The format string uses only {0}. The "Confirm?" option is passed as an argument but
            // never appears in the text.
            var ret = string.Format("{0}, cancel takeoff clearance, hold position", this.Receiver.ToString(synth), response.ToString(synth));

            return ret;
        }
    }

    /// <summary>
    /// Cleared to land message for tower
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerClearToLandRequest : ATCMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerClearToLandRequest"/> class.
        /// </summary>
        public TowerClearToLandRequest()
        {
            this.Label = "Cleared to Land / for the Option";
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        /// <summary>
        /// Updates the information on the flight strip based on the message the pilot sent
        /// </summary>
        /// <param name="flightStrip">Strip to update</param>
        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            // Clear type once it's no longer required
            flightStrip.RemoveState(EntityState.ProcedureName);
            // Procedure name and type are dropped before base.UpdateFlightStrip, so that a landing
            // clearance ends any procedure recorded on the strip.
            flightStrip.RemoveState(EntityState.ProcedureType);

            // Update changes in the flightStrip
            base.UpdateFlightStrip(flightStrip);
        }

        /// <summary>
        /// Happens before the message is transmitted. Used
        /// by some messages to perform variable substitutions
        /// in the message options for runtime variables.
        /// </summary>
        public override void Sending()
        {
            base.Sending();
        }

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            var typeOptions = new List<MessageOption>
            {
                new MessageOption() { Label = "Send" },
                new MessageOption() { Label = "Make Right Traffic", FullString  = "after the option, make right traffic"},
                new MessageOption() { Label = "Make Left Traffic", FullString = "after the option, make left traffic" }
            };

            var flightStrip = ATCFlightStripsManager.GetFlightStrip(this.Receiver.ID);
            if (flightStrip != null)
            {
                var landingType = string.Empty;
                // The parsed landing type is not used, so the offered options are the same
                // whatever the strip holds. Enum.Parse still throws on a stored value that is not
                // a LandingType name.
                if (flightStrip.State.TryGetValue(EntityState.LandingType, out landingType))
                {
                    var landingTypeEnum = (LandingType)Enum.Parse(typeof(LandingType), landingType);
                }
            }

            // Only the "option" branch gets the traffic-side leaves. A "Cleared to Land" selection
            // stops at the runway, so it has exactly three selected options.
            var stopAndGoRunways = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity, typeOptions);
            var fullLandRunways = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity);

            var clearanceOptions = new List<MessageOption>
            {
                new MessageOption() { Label = "Cleared to Land", FullString = "cleared to land", Children = fullLandRunways },
                new MessageOption() { Label = "Cleared for the Option", FullString = "Cleared for the option", Children = stopAndGoRunways }
            };

            // Numbers 1 to 8 all share the same clearance subtree, so the position number never
            // changes the choices offered below it.
            var numberOptions = new List<MessageOption>
            {
                new MessageOption() { Label = "Number 1", FullString = "number 1", Children = clearanceOptions },
                new MessageOption() { Label = "Number 2", FullString = "number 2", Children = clearanceOptions },
                new MessageOption() { Label = "Number 3", FullString = "number 3", Children = clearanceOptions },
                new MessageOption() { Label = "Number 4", FullString = "number 4", Children = clearanceOptions },
                new MessageOption() { Label = "Number 5", FullString = "number 5", Children = clearanceOptions },
                new MessageOption() { Label = "Number 6", FullString = "number 6", Children = clearanceOptions },
                new MessageOption() { Label = "Number 7", FullString = "number 7", Children = clearanceOptions },
                new MessageOption() { Label = "Number 8", FullString = "number 8", Children = clearanceOptions }
            };

            this.MessageOptions.AddRange(numberOptions);
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass
        /// to a speech synthesizer.
        /// </summary>
        /// <param name="synth">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synth)
        {
            var numberOption = this.SelectedOptions[0].ToString(synth);
            var clearanceOption = this.SelectedOptions[1].ToString(synth);
            var clearedToLV = this.SelectedOptions[2].ToString(synth);
            var trafficPatternDetails = string.Empty;

            // A fourth option is added only when it exists and is not "Send". The Last() check
            // relies on the traffic choice being the final selection.
            if (this.SelectedOptions.Count > 3 && this.SelectedOptions.Last().Label != "Send")
            {
                trafficPatternDetails = string.Format(", {0}", this.SelectedOptions[3].ToString(synth));
            }

            // Placeholders {2} and {3} are swapped, so the runway is spoken before the clearance.
            // Example: "<aircraft>, number 2, <runway>, cleared to land".
            var ret = string.Format("{0}, {1}, {3}, {2}{4}", this.Receiver.ToString(synth), numberOption, clearanceOption, clearedToLV, trafficPatternDetails);
            return ret;
        }
    }

    /// <summary>
    /// Exit Runway Message to Tower
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerExitRunwayRequest : ATCMessage
    {
        /// <summary>
        /// Right turn option code
        /// </summary>
        public const string Right = "0";

        /// <summary>
        /// Left turn option code
        /// </summary>
        public const string Left = "1";

        /// <summary>
        /// Cross runway option code
        /// </summary>
        public const string CrossRunway = "2";

        /// <summary>
        /// Hold short option code
        /// </summary>
        public const string HoldShortRunway = "3";

        /// <summary>
        /// Expedite Option code
        /// </summary>
        public const string Expedite = "4";

        /// <summary>
        /// Any Option code
        /// </summary>
        public const string Any = "5";

        /// <summary>
        /// Initializes a new instance of the <see cref="TowerExitRunwayRequest"/> class.
        /// </summary>
        public TowerExitRunwayRequest()
        {
            this.Label = "Exit runway";
        }

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // Three options share Code Expedite and differ only in text, so code checks treat them
            // alike.
            var endingOptions = new List<MessageOption>
            {
                new MessageOption() { Label = "Send" },
                new MessageOption() { Label = "Expedite", Code = Expedite, FullString = "please expedite", ShortcutText = "exp." },
                new MessageOption() { Label = "Expedite, Traffic on Final", Code = Expedite, FullString = "please expedite, traffic on final", ShortcutText = "exp. tfc on final" },
                new MessageOption() { Label = "Expedite, Traffic on Base", Code = Expedite, FullString = "please expedite, traffic on base", ShortcutText = "exp. tfc on base" }
            };

            var actionOptions = new List<MessageOption>
            {
                new MessageOption() { Label = "Cross Runway", Code = CrossRunway },
                new MessageOption() { Label = "Hold Short", Code = HoldShortRunway }
            };

            var directionOptions = new List<MessageOption>
            {
                new MessageOption() { Label = "Left", FullString = "when able turn left", Code = Left, ShortcutText = "Exit Rwy Left" },
                new MessageOption() { Label = "Right", FullString = "when able turn right", Code = Right, ShortcutText = "Exit Rwy Right" },
                new MessageOption() { Label = "Any", FullString = "exit runway when able", Code = Any, ShortcutText = "Exit Rwy" }
            };

            // Runways have their MessageGroup cleared so the runway picked for cross or hold short
            // is not recorded as an entity-state option.
            var runways = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity, endingOptions);

            foreach (var runway in runways)
            {
                runway.MessageGroup = 0;
            }

            // The ToList() copy is only used to get ForEach. The Children assignments act on the
            // same option objects.
            actionOptions.ToList().ForEach(x => x.Children = runways);

            // After this insert, each direction's children are Send, the three Expedite options,
            // Cross and Hold Short, in that order. Code and Label checks at index 1 branch on
            // them.
            actionOptions.InsertRange(0, endingOptions);
            directionOptions.ToList().ForEach(x => x.Children = actionOptions);

            this.MessageOptions.AddRange(directionOptions);
        }

        /// <summary>
        /// Returns a shortcut's name
        /// </summary>
        /// <returns>The shortcut's name</returns>
        public override string GetShortcutName()
        {
            // For cross and hold short the selection path is direction, action, runway, ending, so
            // index [3] always exists in those branches.
            if (this.SelectedOptions[1].Label == "Send")
            {
                // Answer:Exit Rwy Right:Ground
                return this.SelectedOptions[0].ShortcutText;
            }
            else if (this.SelectedOptions[1].Code == CrossRunway)
            {
                // Pilot:Exit Rwy Right;Cross 12-30:Ground
                var expediteString = string.Empty;
                if (this.SelectedOptions[3].Code == Expedite)
                {
                    expediteString = this.SelectedOptions[3].ShortcutText;
                }

                // When [3] is "Send" the expedite text stays empty, leaving a trailing space in
                // the shortcut.
                return string.Format("{0}, crs {1} {2}", this.SelectedOptions[0].ShortcutText, this.SelectedOptions[2].ShortcutText, expediteString);
            }
            else if (this.SelectedOptions[1].Code == HoldShortRunway)
            {
                // Pilot:Exit Rwy Right; Hold Short of 12-30:Ground
                var expediteString = string.Empty;
                if (this.SelectedOptions[3].Code == Expedite)
                {
                    expediteString = this.SelectedOptions[3].ShortcutText;
                }

                return string.Format("{0}, hold {1} {2}", this.SelectedOptions[0].ShortcutText, this.SelectedOptions[2].ShortcutText, expediteString);
            }
            else
            {
                // Pilot:Exit Rwy Right;Expedite:Ground
                // Pilot:Exit Rwy Right; Expedite, Traffic on Final:Ground
                // Pilot:Exit Rwy Right; Expedite, Traffic on Base:Ground
                return string.Format("{0} {1}", this.SelectedOptions[0].ShortcutText, this.SelectedOptions[1].ShortcutText);
            }
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass
        /// to a speech synthesizer.
        /// </summary>
        /// <param name="synth">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synth)
        {
            if (this.SelectedOptions[1].Label == "Send")
            {
                // Answer: Cessna, when able exit runway right turn, contact ground on the taxiway
                return string.Format("{0}, {1}, contact ground on the taxiway", this.Receiver.ToString(synth), this.SelectedOptions[0].ToString(synth));
            }
            else if (this.SelectedOptions[1].Code == CrossRunway)
            {
                // Pilot: Navion, when able exit runway right turn, cross the 12-30 and contact ground, please expedite
                var expediteString = string.Empty;
                // Only the Expedite code adds a suffix. "Send" at [3] leaves the sentence ending
                // at "contact ground".
                if (this.SelectedOptions[3].Code == Expedite)
                {
                    expediteString = string.Format(", {0}", this.SelectedOptions[3].ToString(synth));
                }

                return string.Format("{0}, {1}, cross {2} and contact ground{3}", this.Receiver.ToString(synth), this.SelectedOptions[0].ToString(synth), this.SelectedOptions[2].ToString(synth), expediteString);
            }
            else if (this.SelectedOptions[1].Code == HoldShortRunway)
            {
                // Pilot: Navion, when able exit runway right turn, hold short of 12-30, please expedite
                var expediteString = string.Empty;
                if (this.SelectedOptions[3].Code == Expedite)
                {
                    expediteString = string.Format(", {0}", this.SelectedOptions[3].ToString(synth));
                }

                return string.Format("{0}, {1}, hold short {2}{3}", this.Receiver.ToString(synth), this.SelectedOptions[0].ToString(synth), this.SelectedOptions[2].ToString(synth), expediteString);
            }
            else
            {
                // Answer:cessna, when able exit runway right turn, and contact ground, expedite
                return string.Format("{0}, {1} and contact ground, {2}", this.Receiver.ToString(synth), this.SelectedOptions[0].ToString(synth), this.SelectedOptions[1].ToString(synth));
            }
        }
    }

    /// <summary>
    /// Defines a Go Around request for Tower.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerGoAroundRequest : ATCMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerGoAroundRequest"/> class.
        /// </summary>
        public TowerGoAroundRequest()
        {
            this.Label = "Go Around";
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // The same runway list is shared by both traffic sides; index 0 is the side and index
            // 1 is the runway.
            var runways = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity);

            var directionOptions = new List<MessageOption>
            {
                new MessageOption { Label = "Make Right Traffic", FullString = "make right traffic", Code = PatternHand.Right.ToString(), Children = runways },
                new MessageOption { Label = "Make Left Traffic", FullString = "make left traffic", Code = PatternHand.Left.ToString(), Children = runways }
            };

            this.MessageOptions.AddRange(directionOptions);
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass
        /// to a speech synthesizer.
        /// </summary>
        /// <param name="synth">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synth)
        {
            var direction = this.SelectedOptions[0];
            var runway = this.SelectedOptions[1];

            var directionString = string.Format(", {0} {1}", direction.ToString(synth), runway.ToString(synth));
            var s = string.Format("{0}, go around{1}", this.Receiver.ToString(synth), directionString);
            return s;
        }
    }

    /// <summary>
    /// Defines a Go Around Response for Tower.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerGoAroundResponse : ATCMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerGoAroundResponse"/> class.
        /// </summary>
        public TowerGoAroundResponse()
        {
            this.Label = "Respond to Go Around";
            this.ParentMessages.Add(typeof(AircraftGoAroundRequest));
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // Built the same way as TowerGoAroundRequest, so the selection indexes match: side at
            // [0], runway at [1].
            var runways = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity);

            var directionOptions = new List<MessageOption>
            {
                new MessageOption { Label = "Make Right Traffic", FullString = "make right traffic", Code = PatternHand.Right.ToString(), Children = runways },
                new MessageOption { Label = "Make Left Traffic", FullString = "make left traffic", Code = PatternHand.Left.ToString(), Children = runways }
            };

            this.MessageOptions.AddRange(directionOptions);
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass
        /// to a speech synthesizer.
        /// </summary>
        /// <param name="synth">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synth)
        {
            var direction = this.SelectedOptions[0];
            var runway = this.SelectedOptions[1];

            var directionString = string.Format(", {0} {1}", direction.ToString(synth), runway.ToString(synth));
            // Same layout as the go-around call, but the wording is "roger" instead of "go
            // around".
            var s = string.Format("{0}, roger{1}", this.Receiver.ToString(synth), directionString);
            return s;
        }
    }

    /// <summary>
    /// Tower Hold Short Requet
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerHoldShortRequest : ATCMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerHoldShortRequest"/> class.
        /// </summary>
        public TowerHoldShortRequest()
        {
            this.Label = "Hold Short";
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // Runways are the only level, so the selection has just index 0.
            var runways = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity);

            this.MessageOptions.AddRange(runways);
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass
        /// to a speech synthesizer.
        /// </summary>
        /// <param name="synth">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synth)
        {
            var option = this.SelectedOptions[0];
            var ret = string.Format("{0}, hold short of {1}", this.Receiver.ToString(synth), option.ToString(synth));
            return ret;
        }

        /// <summary>
        /// Returns a shortcut's name
        /// </summary>
        /// <returns>The shortcut's name</returns>
        public override string GetShortcutName()
        {
            return string.Format("Hold Short {0}", this.SelectedOptions[0].ShortcutText);
        }
    }

    /// <summary>
    /// Defines a Pattern Response for Tower.
    /// </summary>
    [Obsolete]
    public class TowerInboundResponse : ATCMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerInboundResponse"/> class.
        /// </summary>
        public TowerInboundResponse()
        {
            this.Label = "Pattern Instructions";
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // The pattern entry is at [0] and the runway at [1]; ToString and GetShortcutName both
            // depend on that order.
            var runways = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity);

            var patternOptions = new List<MessageOption>
            {
                new MessageOption { MessageGroup = EntityState.PatternEntry, Label = "Enter Left Downwind", Children = runways, Code = PatternEntryStage.LeftDownwind.ToString(), ShortcutText = "Left Dwnd" },
                new MessageOption { MessageGroup = EntityState.PatternEntry, Label = "Enter Left Base", Children = runways, Code = PatternEntryStage.LeftBase.ToString(), ShortcutText = "Left Base" },
                new MessageOption { MessageGroup = EntityState.PatternEntry, Label = "Enter Right Downwind", Children = runways, Code = PatternEntryStage.RightDownwind.ToString(), ShortcutText = "Right Dwnd" },
                new MessageOption { MessageGroup = EntityState.PatternEntry, Label = "Enter Right Base", Children = runways, Code = PatternEntryStage.RightBase.ToString(), ShortcutText = "Rght Base" },
                new MessageOption { MessageGroup = EntityState.PatternEntry, Label = "Enter Straight In", Children = runways, Code = PatternEntryStage.Final.ToString(), ShortcutText = "Str. In" }
            };

            this.MessageOptions.AddRange(patternOptions);
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass
        /// to a speech synthesizer.
        /// </summary>
        /// <param name="synth">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synth)
        {
            var option = this.SelectedOptions[1];
            var pattern = this.SelectedOptions[0];
            var ret = string.Format("{0}, {1} {2}", this.Receiver.ToString(synth), pattern.ToString(synth), option.ToString(synth));
            return ret;
        }

        /// <summary>
        /// Returns a shortcut's name
        /// </summary>
        /// <returns>The shortcut's name</returns>
        public override string GetShortcutName()
        {
            var option = this.SelectedOptions[1];
            var pattern = this.SelectedOptions[0];
            return string.Format("{0} {1}", pattern.ShortcutText, option.ShortcutText);
        }
    }

    /// <summary>
    /// Tower Line Up and Wait Request Message
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class TowerLineUpAndWaitRequest : ATCMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerLineUpAndWaitRequest"/> class.
        /// </summary>
        public TowerLineUpAndWaitRequest()
        {
            this.Label = "Line up and Wait";
        }

        /// <summary>
        /// Gets a value indicating the visibility of a particular message.
        /// </summary>
        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            var runways = ATCUtilities.GetRunwayOptions(this.Emitter as ATCEntity);

            this.MessageOptions.AddRange(runways);
        }

        /// <summary>
        /// Returns the string for this message in regular english or
        /// in a form that uses the Communications API that we can pass
        /// to a speech synthesizer.
        /// </summary>
        /// <param name="synthesizable">A value indicating whether we want a string that can be synthesized.</param>
        /// <returns>The string in english or API form.</returns>
        public override string ToString(bool synthesizable)
        {
            var runway = this.SelectedOptions[0];
            var ret = $"{this.Receiver.ToString(synthesizable)}, line up and wait {runway.ToString(synthesizable)}";
            return ret;
        }

        /// <summary>
        /// Returns a shortcut's name
        /// </summary>
        /// <returns>The shortcut's name</returns>
        public override string GetShortcutName()
        {
            var runway = this.SelectedOptions[0];
            return string.Format("Line up {0}", runway.ShortcutText);
        }
    }

    /// <summary>
    /// Defines a Misc Message for Tower.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerMiscMessageRequest : MiscMessageRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TowerMiscMessageRequest"/> class.
        /// </summary>
        public TowerMiscMessageRequest()
        {
            this.Label = "Misc. Messages";
        }

        /// <summary>
        /// Updates the message options used by the UI to allow
        /// the pilot to selection one of the several combination of
        /// options that are supported by a message (i.e. radio calls)
        /// </summary>
        public override void UpdateMessageOptions()
        {
            // ATC-shared messages are collected first, then tower-only ones, then all are added
            // after base.UpdateMessageOptions, so base options come ahead of this list.
            var listOfGuidance = new List<MessageOption>();

            // Coordination with ATC
            this.AddATCSideMiscMessages(listOfGuidance);

            // Tower messages not shared with other ATC
            listOfGuidance.Add(new MessageOption() { Label = "Wait clearance Bfr Tkf", FullString = "Please wait for clearance before taking off!", SynthetizableString = "Please wait for clearance before taking off!" });
            listOfGuidance.Add(new MessageOption() { Label = "Wait clearance Bfr Ldg", FullString = "Please wait for clearance before landing!", SynthetizableString = "Please wait for clearance before landing!" });
            listOfGuidance.Add(new MessageOption() { Label = "Already Clr to Lnd", FullString = "You're already cleared to land, avoid unnecessary reports", SynthetizableString = "You're already cleared to land, avoid unnecessary reports" });
            listOfGuidance.Add(new MessageOption() { Label = "Exit Runway", FullString = "You were not cleared to enter the runway, please exit the runway.", SynthetizableString = "You were not cleared to enter the runway, please exit the runway." });
            listOfGuidance.Add(new MessageOption() { Label = "No pattern work", FullString = "Tower is not accepting pattern work at this time", SynthetizableString = "Tower is not accepting pattern work at this time", ShortcutText = "No Patt. Work" });
            listOfGuidance.Add(new MessageOption() { Label = "Pattern full", FullString = "Pattern is full, no pattern work accepted at this time.", SynthetizableString = "Pattern is full, no pattern work accepted at this time." });
            listOfGuidance.Add(new MessageOption() { Label = "Check ATIS", FullString = "Check ATIS Frequency for Airfield Information", SynthetizableString = "Check ATIS Frequency for Airfield Information", ShortcutText = "Check ATIS" });
            listOfGuidance.Add(new MessageOption() { Label = "Check Runway", FullString = "Please check assigned runway", SynthetizableString = "Please check assigned runway" });
            listOfGuidance.Add(new MessageOption() { Label = "No int. dept", FullString = "No intersection departures allowed", SynthetizableString = "No intersection departures allowed" });
            // Unlike the other entries, this one sets no SynthetizableString.
            listOfGuidance.Add(new MessageOption() { Label = "No more pattern work. Land or divert.", FullString = "Tower is no longer accepting pattern work. Please land or divert." });
            // This shares the label "Check Runway" with an earlier entry but has different text.
            // Anything that matches options by Label cannot tell the two apart.
            listOfGuidance.Add(new MessageOption() { Label = "Check Runway", FullString = "Please double check runway assignment", SynthetizableString = "Please double check runway assignment", ShortcutText = "Check Runway" });

            base.UpdateMessageOptions();
            this.MessageOptions.AddRange(listOfGuidance);
        }
    }
}
