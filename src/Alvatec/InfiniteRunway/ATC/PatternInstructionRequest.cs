/*
 * Defines the tower and unicom radio calls that can be composed as ATCMessage subclasses. Each
 * class builds a tree of MessageOption choices in UpdateMessageOptions. ToString(bool) reads the
 * chosen path back from SelectedOptions by position, with index 0 as the top-level pick, and
 * formats the spoken phrase; the flag selects the synthesizable form. Option lists are often
 * assigned as Children of several parents, so one list instance is shared across branches. The
 * tower takeoff calls read the receiver's flight strip through ATCFlightStripsManager to shape
 * options and wording, and the unicom position report writes the next pattern leg back to the
 * emitter's strip after sending.
 */
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Airborne tower menu for pattern entry, turns, extensions and sequencing; ToString tells the
    /// selected path apart by its depth and by the code of the first pick.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class PatternInstructionRequest :
    ATCMessage
    {
        /// <summary>
        /// Instruction codes are compared as strings: Code holds e.g. TurnBase.ToString(), which is
        /// "1", and ToString tests SelectedOptions[0].Code against Sequencing.ToString(), which is
        /// "4".
        /// </summary>
        public const int ExtendDownwind = 0;
        public const int TurnBase = 1;
        public const int CallYourBase = 2;
        public const int ContinueInboud = 3;
        public const int Sequencing = 4;
        public const int DescentToPatternAltitude = 5;
        public const int ExtendUpwind = 6;
        public const int CancelLandingClearance = 7;
        public const int TurnCrosswind = 8;

        public PatternInstructionRequest()
        {
            Label = "Pattern Instructions";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override void UpdateMessageOptions()
        {
            // Last level of a sequencing path, naming the leg the traffic to follow is on; its
            // codes come from PatternStage.
            var leftOptions =
            new List<MessageOption>
            {
                new MessageOption {Label = "Traffic to Follow is on Right Downwind", Code = PatternStage.RightDownwind.ToString()},
                new MessageOption {Label = "Traffic to Follow is on Left Downwind", Code = PatternStage.LeftDownwind.ToString()},
                new MessageOption {Label = "Traffic to Follow is on Right Base", Code = PatternStage.RightBase.ToString()},
                new MessageOption {Label = "Traffic to Follow is on Left Base", Code = PatternStage.LeftBase.ToString()},
                new MessageOption {Label = "Traffic to Follow is on Final", Code = PatternStage.Final.ToString()},
            };
            // Sequence positions 2 through 8 all point at the same leftOptions list, so a
            // sequencing choice is always a number followed by a traffic leg.
            var sequencingNumberOptions =
            new List<MessageOption>
            {
                new MessageOption {Label = "Number 2", Children = leftOptions},
                new MessageOption {Label = "Number 3", Children = leftOptions},
                new MessageOption {Label = "Number 4", Children = leftOptions},
                new MessageOption {Label = "Number 5", Children = leftOptions},
                new MessageOption {Label = "Number 6", Children = leftOptions},
                new MessageOption {Label = "Number 7", Children = leftOptions},
                new MessageOption {Label = "Number 8", Children = leftOptions},
            };
            // Follow-up offered after a runway is picked for a pattern entry: "Send" ends the path
            // at depth 3, while "Sequencing..." adds a number and a traffic leg to reach depth 5.
            var leftMoreInstructionsOptions = new List<MessageOption>
            {
                new MessageOption {Label = "Send"},
                new MessageOption {Label = "Sequencing...", Code = Sequencing.ToString(), Children = sequencingNumberOptions},
            };
            // The runway list is built from the emitting entity with the follow-ups passed in, and
            // this single result becomes the Children of all five entry options below.
            var asdf = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity, leftMoreInstructionsOptions);
            // Entry options are tagged with the PatternEntry group and coded from
            // PatternEntryStage, giving the path entry, runway, then Send or Sequencing, number
            // and traffic leg.
            MessageOptions.AddRange(new[]
            {
                new MessageOption {MessageGroup = EntityState.PatternEntry, Label = "Enter Right Downwind", Children = asdf, Code = PatternEntryStage.RightDownwind.ToString()},
                new MessageOption {MessageGroup = EntityState.PatternEntry, Label = "Enter Left Downwind", Children = asdf, Code = PatternEntryStage.LeftDownwind.ToString()},
                new MessageOption {MessageGroup = EntityState.PatternEntry, Label = "Enter Right Base", Children = asdf, Code = PatternEntryStage.RightBase.ToString()},
                new MessageOption {MessageGroup = EntityState.PatternEntry, Label = "Enter Left Base", Children = asdf, Code = PatternEntryStage.LeftBase.ToString()},
                new MessageOption {MessageGroup = EntityState.PatternEntry, Label = "Enter Straight In", Children = asdf, Code = PatternEntryStage.Final.ToString()},
            });
            // Simple instructions are leaves, giving a one-element selection. The exceptions are
            // Cancel Landing Clearance and Sequencing, which reuse sequencingNumberOptions and so
            // produce three selections.
            MessageOptions.AddRange(new[]
            {
                new MessageOption {Label = "Turn base", Code = TurnBase.ToString(), ShortcutText = "Turn Base"},
                new MessageOption {Label = "Extend downwind", FullString = "Extend Downwind, I'll call your base", Code = CallYourBase.ToString(), ShortcutText = "Call Base"},
                new MessageOption {Label = "Cancel Landing Clearance", Code = CancelLandingClearance.ToString(), Children = sequencingNumberOptions},
                new MessageOption {Label = "Sequencing...", Code = Sequencing.ToString(), Children = sequencingNumberOptions},
                new MessageOption {Label = "Turn Crosswind", Code = TurnCrosswind.ToString(), ShortcutText = "Turn XWind"},
                new MessageOption {Label = "Extend upwind", FullString = "Extend upwind, I'll call your crosswind", Code = ExtendUpwind.ToString(), ShortcutText = "Ext. Upwnd"},
                new MessageOption {Label = "Continue inbound", Code = ContinueInboud.ToString(), ShortcutText = "Cont. Inb"},
                new MessageOption {Label = "Descend to pattern altitude", Code = DescentToPatternAltitude.ToString()},
            });
        }

        /// <summary>
        /// Dispatches on SelectedOptions.Count, which is the depth of the chosen path in the tree
        /// built by UpdateMessageOptions.
        /// </summary>
        public override string ToString(bool synth)
        {
            // A leaf instruction such as Turn base is appended in lower case after the receiver.
            if(SelectedOptions.Count == 1)
            {
                return $"{Receiver.ToString(synth)}, {SelectedOptions[0].ToString(synth).ToLower()}";
            }
            else if(SelectedOptions.Count == 3)
            {
                if(SelectedOptions[0].Code == Sequencing.ToString())
                {
                    // Here index 1 holds the Number option and index 2 holds the traffic leg,
                    // whatever the local names suggest. Both are interpolated with the
                    // parameterless ToString, so the synth flag does not apply to them.
                    var stage = SelectedOptions[1];
                    var rwy = SelectedOptions[2];
                    return $"{Receiver.ToString(synth)}, {stage}, {rwy}";
                }
                else if(SelectedOptions[0].Code == CancelLandingClearance.ToString())
                {
                    var stage = SelectedOptions[1];
                    var rwy = SelectedOptions[2];
                    return $"{Receiver.ToString(synth)}, cancel landing clearance, {stage}, {rwy}";
                }
                else
                {
                    // Entry path: index 0 is the entry option and index 1 is the runway. The
                    // trailing Send at index 2 is not printed.
                    var rwy = SelectedOptions[1];
                    var clear = SelectedOptions[0];
                    return $"{Receiver.ToString(synth)}, {clear.ToString(synth)} {rwy.ToString(synth)}";
                }
            }
            else if(SelectedOptions.Count == 5)
            {
                var rwy = SelectedOptions[1];
                var clear = SelectedOptions[0];
                var stage = SelectedOptions[3];
                // The traffic leg at index 4 is appended only when the position label is something
                // other than "Number 1".
                if(stage.Label == "Number 1")
                {
                    return $"{Receiver.ToString(synth)}, {clear.ToString(synth)} {rwy.ToString(synth)}, {stage}";
                }
                else
                {
                    var otheraircraft = SelectedOptions[4];
                    return $"{Receiver.ToString(synth)}, {clear.ToString(synth)} {rwy.ToString(synth)}, {stage}, {otheraircraft}";
                }
            }
            else
            {
                // Any other depth falls back to the second and third selections, with the third in
                // lower case.
                return $"{Receiver.ToString(synth)}, {SelectedOptions[1].ToString(synth)}, {SelectedOptions[2].ToString(synth).ToLower()}";
            }
        }

        /// <summary>
        /// The shortcut comes from the top-level pick. Of the options built here, only the leaf
        /// instructions set ShortcutText.
        /// </summary>
        public override string GetShortcutName()
        {
            return SelectedOptions[0].ShortcutText;
        }
    }

    /// <summary>
    /// Airborne tower request to fly a left or right 360 for spacing.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoBuf.ProtoContract]
    public class TowerRequestCircleForSpacingRequest :
    ATCMessage
    {
        public TowerRequestCircleForSpacingRequest()
        {
            Label = "Request 360";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override void UpdateMessageOptions()
        {
            // The Left or Right choice is added before the base class gets to add its own options.
            MessageOptions.AddRange(new[]
            {
                new MessageOption {Label = "Left"},
                new MessageOption {Label = "Right"}
            });
            base.UpdateMessageOptions();
        }

        public override string ToString(bool synthesizable)
        {
            // The synthesizable form writes "3 60" in place of "360". The direction is lowered to
            // fit the middle of the sentence.
            return $"{Receiver.ToString(synthesizable)} make a {SelectedOptions[0].ToString(synthesizable).ToLower()} {(synthesizable ? "3 60" : "360")} for spacing";
        }
    }

    /// <summary>
    /// Standalone airborne sequencing call: a position from Number 2 to 8, then the leg the traffic
    /// to follow is on.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerSequencingRequest :
    ATCMessage
    {
        public const int Sequencing = 4;

        public TowerSequencingRequest()
        {
            Label = "Sequencing...";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override void UpdateMessageOptions()
        {
            var leftOptions =
            new List<MessageOption>
            {
                new MessageOption {Label = "Traffic to Follow is on Right Downwind", Code = PatternStage.RightDownwind.ToString()},
                new MessageOption {Label = "Traffic to Follow is on Left Downwind", Code = PatternStage.LeftDownwind.ToString()},
                new MessageOption {Label = "Traffic to Follow is on Right Base", Code = PatternStage.RightBase.ToString()},
                new MessageOption {Label = "Traffic to Follow is on Left Base", Code = PatternStage.LeftBase.ToString()},
                new MessageOption {Label = "Traffic to Follow is on Final", Code = PatternStage.Final.ToString()},
            };
            var sequencingNumberOptions =
            new List<MessageOption>
            {
                new MessageOption {Label = "Number 2", Children = leftOptions},
                new MessageOption {Label = "Number 3", Children = leftOptions},
                new MessageOption {Label = "Number 4", Children = leftOptions},
                new MessageOption {Label = "Number 5", Children = leftOptions},
                new MessageOption {Label = "Number 6", Children = leftOptions},
                new MessageOption {Label = "Number 7", Children = leftOptions},
                new MessageOption {Label = "Number 8", Children = leftOptions},
            };
            // Unlike in PatternInstructionRequest, the numbers here form the top level, so the
            // traffic leg is the second selection.
            MessageOptions.AddRange(sequencingNumberOptions);
        }

        public override string ToString(bool synth)
        {
            // Index 0 is the position number and index 1 the traffic leg, despite the names rwy
            // and clear. Both are printed without the synth flag.
            var rwy = SelectedOptions[0];
            var clear = SelectedOptions[1];
            return $"{Receiver.ToString(synth)}, {rwy}, {clear}";
        }
    }

    /// <summary>
    /// Ground takeoff clearance. Its departure instructions depend on the receiver's flight strip
    /// and the airport elevation.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoBuf.ProtoContract]
    public class TowerTakeOffResponse :
    ATCMessage
    {
        public TowerTakeOffResponse()
        {
            Label = "Cleared for Takeoff";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Ground; }
        }

        public override void UpdateMessageOptions()
        {
            var departureOptions = new List<MessageOption>();

            // Shared second step after a departure instruction: send as is, or add an
            // immediate-takeoff request that ToString detects by its "Immediate" code.
            var immediateTakeoffFollowupOptions = new List<MessageOption>
            {
                new MessageOption {Label = "Send"},
                new MessageOption{Label = "Request Immediate Takeoff", Code = "Immediate"}
            };

            // get flight strip for aircraft ID, check if the aircraft is doing pattern work
            var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
            // "Send" is always offered. If no flight strip exists it is the only departure choice,
            // and the altitude options are never computed.
            departureOptions.Add(new MessageOption { Label = "Send", ShortcutText = "No Dept Instr." });

            if(strip != null)
            {
                // The strip stores the takeoff type as an enum name string. Enum.Parse throws if
                // that stored string is not a TakeoffType name.
                if (strip.State.ContainsKey(EntityState.TakeoffType) && (TakeoffType)(System.Enum.Parse(typeof(TakeoffType), strip.State[EntityState.TakeoffType])) == TakeoffType.Pattern)
                {
                    // Only a strip marked for pattern work gets right or left traffic choices,
                    // tagged with the PatternHand group so that ToString can find them at any
                    // depth.
                    departureOptions.Add(new MessageOption {MessageGroup = EntityState.PatternHand, Label = "Make Right Traffic", Code = PatternHand.Right.ToString(), Children = immediateTakeoffFollowupOptions, ShortcutText = "Rgt Tfc"});
                    departureOptions.Add(new MessageOption {MessageGroup = EntityState.PatternHand, Label = "Make Left Traffic", Code = PatternHand.Left.ToString(), Children = immediateTakeoffFollowupOptions, ShortcutText = "Lft Tfc"});
                }

                // Straight-out altitudes are the elevation plus 4000, 2000 and 500 ft, rounded up.
                // For example, 1234 ft gives RoundUp(5234,1000)=6000, RoundUp(3234,1000)=4000 and
                // RoundUp(1734,500)=2000. The int cast drops any fraction first.
                var elevation = (Emitter as ATCEntity).AirportDefinition.ElevationInFeet;
                var highAltitude = RoundUp((int)elevation + 4000, 1000);
                var midAltitude = RoundUp((int)elevation + 2000, 1000);
                var lowAltitude = RoundUp((int)elevation + 500, 500);
                // All three straight-out options share the code "StraightOutDeparture", so
                // ToString finds them by code and takes the wording from the option itself.
                departureOptions.Add(new MessageOption {Label = $"Straight Out ({highAltitude}ft)", Code = "StraightOutDeparture", FullString = $"fly runway heading until at or above {highAltitude} feet", Children = immediateTakeoffFollowupOptions, ShortcutText = $"{highAltitude}ft"});
                departureOptions.Add(new MessageOption {Label = $"Straight Out ({midAltitude}ft)", Code = "StraightOutDeparture", FullString = $"fly runway heading until at or above {midAltitude} feet", Children = immediateTakeoffFollowupOptions, ShortcutText = $"{midAltitude}ft"});
                departureOptions.Add(new MessageOption {Label = $"Straight Out ({lowAltitude}ft)", Code = "StraightOutDeparture", FullString = $"fly runway heading until at or above {lowAltitude} feet", Children = immediateTakeoffFollowupOptions, ShortcutText = $"{lowAltitude}ft"});
                departureOptions.Add(new MessageOption {Label = "Request Immediate Takeoff", Code = "Immediate"});
            }

            // Runway choices wrap the departure list, so the top-level selection that ToString
            // prints before "cleared for" is the runway option.
            var options = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity, departureOptions);
            MessageOptions.AddRange(options);
        }

        /// <summary>
        /// Integer round-up to a multiple. Adding multiple-1 before the truncating division moves
        /// any remainder up one step: (5234+999)/1000*1000 = 6000, while 5000 stays 5000. This
        /// holds for non-negative input.
        /// </summary>
        private int RoundUp(int numToRound, int multiple)
        {
            return (numToRound + multiple - 1) / multiple * multiple;
        }

        /// <summary>
        /// The parameterless ToString produces the non-synthesizable text.
        /// </summary>
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Builds "receiver, runway, cleared for [immediate ]takeoff" plus an optional tail. The
        /// tail is either the chosen pattern hand or a straight-out instruction.
        /// </summary>
        public override string ToString(bool synthesizable)
        {
            var afterTakeoff = string.Empty;
            var immediate = string.Empty;
            var option = SelectedOptions[0];
            var patternHand = SelectedOptions.FirstOrDefault(x => x.MessageGroup == EntityState.PatternHand);
            if(patternHand != null)
            {
                afterTakeoff = $", {patternHand.ToString(synthesizable)}";
            }

            // A straight-out pick replaces any pattern-hand tail. The two are siblings in the
            // option tree, so a single path holds at most one of them.
            var straightOutDeparture = SelectedOptions.FirstOrDefault(x => x.Code == "StraightOutDeparture");
            if(straightOutDeparture != null)
            {
                var unablePattern = string.Empty;
                var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
                // When the strip asked for pattern work but a straight-out departure was given, ",
                // unable pattern work" is put before the departure text.
                if(strip != null && strip.State.ContainsKey(EntityState.TakeoffType) && (TakeoffType)(System.Enum.Parse(typeof(TakeoffType), strip.State[EntityState.TakeoffType])) == TakeoffType.Pattern)
                {
                    unablePattern = ", unable pattern work";
                }

                afterTakeoff = $"{unablePattern}, {straightOutDeparture.ToString(synthesizable)}";
            }

            // An "Immediate" pick at any depth, either the leaf or the follow-up, adds "immediate
            // " before "takeoff".
            if(SelectedOptions.Where(x => x.Code == "Immediate").Any())
            {
                immediate = "immediate ";
            }

            return $"{Receiver.ToString(synthesizable)}, {option.ToString(synthesizable)}, cleared for {immediate}takeoff{afterTakeoff}";
        }

        /// <summary>
        /// Mirrors ToString with abbreviations: "no patt." for unable pattern, the straight-out
        /// option's ShortcutText such as "6000ft", and "imm." for an immediate takeoff. The runway
        /// goes last.
        /// </summary>
        public override string GetShortcutName()
        {
            var afterTakeoff = string.Empty;
            var immediate = string.Empty;
            var option = SelectedOptions[0];
            var patternHand = SelectedOptions.FirstOrDefault(x => x.MessageGroup == EntityState.PatternHand);
            if(patternHand != null)
            {
                afterTakeoff = $", {patternHand.ToString(false)}";
            }

            var straightOutDeparture = SelectedOptions.FirstOrDefault(x => x.Code == "StraightOutDeparture");
            if(straightOutDeparture != null)
            {
                var unablePattern = string.Empty;
                var strip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
                if(strip != null && strip.State.ContainsKey(EntityState.TakeoffType) && (TakeoffType)(System.Enum.Parse(typeof(TakeoffType), strip.State[EntityState.TakeoffType])) == TakeoffType.Pattern)
                {
                    unablePattern = ", no patt.";
                }

                afterTakeoff = $"{unablePattern}, {straightOutDeparture.ShortcutText}";
            }

            if(SelectedOptions.Where(x => x.Code == "Immediate").Any())
            {
                immediate = "imm. ";
            }

            return $"Clr {immediate} T/O {afterTakeoff} {option.ToString(false)}";
        }
    }

    /// <summary>
    /// Ground departure-order call: hold short of a runway, or a position from Number 2 to 8 for
    /// departure.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerTakeOffSequencingRequest :
    ATCMessage
    {
        public const int Sequencing = 4;

        public TowerTakeOffSequencingRequest()
        {
            Label = "Departure Sequencing...";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Ground; }
        }

        public override void UpdateMessageOptions()
        {
            var rwyOptions = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity);
            // Only "Hold short" has children (the runway list); the numbered positions are leaves.
            var immediateTakeoffFollowupOptions =
            new List<MessageOption>
            {
                new MessageOption {Label = "Hold short", Children = rwyOptions},
                new MessageOption {Label = "Number 2"},
                new MessageOption {Label = "Number 3"},
                new MessageOption {Label = "Number 4"},
                new MessageOption {Label = "Number 5"},
                new MessageOption {Label = "Number 6"},
                new MessageOption {Label = "Number 7"},
                new MessageOption {Label = "Number 8"},
            };
            MessageOptions.AddRange(immediateTakeoffFollowupOptions);
        }

        public override string ToString(bool synth)
        {
            var first = SelectedOptions[0];
            // The check is by label, so renaming the "Hold short" option would send it down the
            // numbered branch.
            if(first.Label == "Hold short")
            {
                var rwyOptions = SelectedOptions[1];
                return $"{Receiver.ToString(synth)}, hold short of {rwyOptions.ToString(synth)}";
            }
            else
            {
                // The chosen position option is interpolated without the synth flag.
                return $"{Receiver.ToString(synth)}, you're {first} for departure";
            }
        }
    }

    /// <summary>
    /// Tower answer to an aircraft transition request, approving it at or above a chosen altitude.
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    [System.Runtime.Serialization.DataContract]
    [ProtoBuf.ProtoContract]
    public class TowerTransitionResponse :
    ATCMessage
    {
        public TowerTransitionResponse()
        {
            Label = "Respond to Transition";
            // Registers AircraftTransitionRequest as a parent message type of this response.
            ParentMessages.Add(typeof(AircraftTransitionRequest));
        }

        public override void UpdateMessageOptions()
        {
            var altOptions = ATCUtilities.GetAltitudeOptions();
            MessageOptions.AddRange(altOptions);
        }

        public override string ToString(bool synth)
        {
            // The altitude is taken from the second selection of the tree returned by
            // GetAltitudeOptions.
            return $"{Receiver.ToString(synth)}, transition approved at or above {SelectedOptions[1].ToString(synth)}";
        }
    }

    /// <summary>
    /// Airborne unicom call asking for traffic advisories. It has no options, and its text is built
    /// only from Receiver and Emitter.
    /// </summary>
    [MessageMetadata(ATCEntityType.Unicom)]
    [System.Runtime.Serialization.DataContract]
    [ProtoBuf.ProtoContract]
    public class UnicomAdvisoriesRequest :
    ATCMessage
    {
        public UnicomAdvisoriesRequest()
        {
            Label = "Request Traffic Advisories";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override void UpdateMessageOptions()
        { }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)} is inbound, request traffic advisories";
        }
    }

    [MessageMetadata(ATCEntityType.Unicom)]
    [System.Runtime.Serialization.DataContract]
    [ProtoBuf.ProtoContract]
    public class UnicomAdvisoriesResponse :
    ATCMessage
    {
        /// <summary>
        /// Unicom advisory reply stating the runway in use and the traffic direction.
        /// </summary>
        public UnicomAdvisoriesResponse()
        {
            Label = "Send Traffic Advisories";
        }

        public override void UpdateMessageOptions()
        {
            var trafficOptions = new List<MessageOption>
            {
                new MessageOption {Label = "Left Traffic", Code = PatternHand.Left.ToString()},
                new MessageOption {Label = "Right Traffic", Code = PatternHand.Right.ToString()},
            };
            // Runways come from the receiver entity rather than the emitter, with left or right
            // traffic as the follow-up level; ToString reads them as indexes 0 and 1.
            var uitest = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity, trafficOptions);
            MessageOptions.AddRange(uitest);
        }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)} is using {SelectedOptions[0].ToString(synth)}, {SelectedOptions[1].ToString(synth)}";
        }
    }

    /// <summary>
    /// Ground unicom report that the emitter has cleared all runways; it has no options to pick.
    /// </summary>
    [MessageMetadata(ATCEntityType.Unicom)]
    [System.Runtime.Serialization.DataContract]
    [ProtoBuf.ProtoContract]
    public class UnicomClearOfRunwayMessage :
    ATCMessage
    {
        public UnicomClearOfRunwayMessage()
        {
            Label = "Clear of All Runways";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Ground; }
        }

        public override void UpdateMessageOptions()
        {
        }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)} is clear of all runways";
        }
    }

    /// <summary>
    /// Ground unicom call announcing a runway crossing. The single selection is the runway from the
    /// receiver's runway list.
    /// </summary>
    [MessageMetadata(ATCEntityType.Unicom)]
    [System.Runtime.Serialization.DataContract]
    [ProtoBuf.ProtoContract]
    public class UnicomCrossRunwayMessage :
    ATCMessage
    {
        public UnicomCrossRunwayMessage()
        {
            Label = "Cross Runway";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Ground; }
        }

        public override void UpdateMessageOptions()
        {
            var test = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);
            MessageOptions.AddRange(test);
        }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, crossing {SelectedOptions[0].ToString(synth)}";
        }
    }

    /// <summary>
    /// Airborne unicom go-around call. It does not override UpdateMessageOptions and its text uses
    /// no selections.
    /// </summary>
    [MessageMetadata(ATCEntityType.Unicom)]
    [System.Runtime.Serialization.DataContract]
    [ProtoBuf.ProtoContract]
    public class UnicomGoAroundMessage :
    ATCMessage
    {
        public UnicomGoAroundMessage()
        {
            Label = "Go around";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, going around";
        }
    }

    /// <summary>
    /// Ground unicom hold-short report for a runway picked from the receiver's list.
    /// </summary>
    [MessageMetadata(ATCEntityType.Unicom)]
    [System.Runtime.Serialization.DataContract]
    [ProtoBuf.ProtoContract]
    public class UnicomHoldingShortMessage :
    ATCMessage
    {
        public UnicomHoldingShortMessage()
        {
            Label = "Hold Short";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Ground; }
        }

        public override void UpdateMessageOptions()
        {
            var test = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);
            MessageOptions.AddRange(test);
        }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, holding short {SelectedOptions[0].ToString(synth)}";
        }
    }

    /// <summary>
    /// Airborne unicom position report. After it is sent, the pattern leg stored on the emitter's
    /// flight strip moves forward.
    /// </summary>
    [MessageMetadata(ATCEntityType.Unicom)]
    [System.Runtime.Serialization.DataContract]
    [ProtoBuf.ProtoContract]
    public class UnicomPositionReportMessage :
    ATCMessage
    {
        public UnicomPositionReportMessage()
        {
            Label = "Report Position";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        /// <summary>
        /// Runs only when the emitter has a strip with a stored PatternPosition. It advances one
        /// leg: crosswind to downwind, downwind to base on the same side, base to final, and final
        /// to Unknown.
        /// </summary>
        public override void MessageSent()
        {
            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Emitter.ID);
            string str;
            if(flightStrip != null && flightStrip.State.TryGetValue(EntityState.PatternPosition, out str))
            {
                var patternstagestringConversion = (PatternStage)System.Enum.Parse(typeof(PatternStage), str);
                // Final is the default, so any stored stage not listed below, Unknown included,
                // becomes Final. Enum.Parse throws on a stored string that is not a PatternStage
                // name.
                var newPosition = PatternStage.Final;
                if(patternstagestringConversion == PatternStage.Final)
                {
                    newPosition = PatternStage.Unknown;
                }
                else if(patternstagestringConversion == PatternStage.LeftBase)
                {
                    newPosition = PatternStage.Final;
                }
                else if(patternstagestringConversion == PatternStage.RightBase)
                {
                    newPosition = PatternStage.Final;
                }
                else if(patternstagestringConversion == PatternStage.RightDownwind)
                {
                    newPosition = PatternStage.RightBase;
                }
                else if(patternstagestringConversion == PatternStage.LeftDownwind)
                {
                    newPosition = PatternStage.LeftBase;
                }
                else if(patternstagestringConversion == PatternStage.RightCrosswind)
                {
                    newPosition = PatternStage.RightDownwind;
                }
                else if(patternstagestringConversion == PatternStage.LeftCrosswind)
                {
                    newPosition = PatternStage.LeftDownwind;
                }

                // The new leg is stored back as its enum name, the form Enum.Parse reads on the
                // next report.
                flightStrip.State[EntityState.PatternPosition] = newPosition.ToString();
            }
        }

        public override void UpdateMessageOptions()
        {
            var rwyOptions = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);
            // Seven pattern legs tagged with the PatternPosition group, each followed by the same
            // runway list from the receiver.
            var patternOptions = new[]
            {
                new MessageOption {MessageGroup = EntityState.PatternPosition, Label = "Left Downwind", Code = PatternStage.LeftDownwind.ToString(), Children = rwyOptions},
                new MessageOption {MessageGroup = EntityState.PatternPosition, Label = "Left Base", Code = PatternStage.LeftBase.ToString(), Children = rwyOptions},
                new MessageOption {MessageGroup = EntityState.PatternPosition, Label = "Right Downwind", Code = PatternStage.RightDownwind.ToString(), Children = rwyOptions},
                new MessageOption {MessageGroup = EntityState.PatternPosition, Label = "Right Base", Code = PatternStage.RightBase.ToString(), Children = rwyOptions},
                new MessageOption {MessageGroup = EntityState.PatternPosition, Label = "Final", Code = PatternStage.Final.ToString(), Children = rwyOptions},
                new MessageOption {MessageGroup = EntityState.PatternPosition, Label = "Left Crosswind", Code = PatternStage.LeftCrosswind.ToString(), Children = rwyOptions},
                new MessageOption {MessageGroup = EntityState.PatternPosition, Label = "Right Crosswind", Code = PatternStage.RightCrosswind.ToString(), Children = rwyOptions},
            };
            MessageOptions.AddRange(patternOptions);
        }

        public override string ToString(bool synth)
        {
            // Index 0 is the pattern leg and index 1 the runway.
            return $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)} is on {SelectedOptions[0].ToString(synth)}, {SelectedOptions[1].ToString(synth)}";
        }

        /// <summary>
        /// The speech string uses each entity's FullSynthetizableName and each option's
        /// SynthetizableString rather than ToString(true).
        /// </summary>
        public override string SynthetizableString
        {
            get { return $"{Receiver.FullSynthetizableName}, {Emitter.FullSynthetizableName} is on {SelectedOptions[0].SynthetizableString}, {SelectedOptions[1].SynthetizableString}"; }
        }
    }
}
