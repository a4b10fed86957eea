/*
 * Vectoring instruction from Approach, Departure or Center to an aircraft. UpdateMessageOptions
 * builds a tree of altitude, heading, continue-as-filed and resume-navigation choices. It adds an
 * approach clearance when the receiver's flight strip names an airport, a runway and ILS, GPS or
 * Visual guidance. Sending turns the selection path into serialized fields: climb sense, turn
 * direction from the aircraft's current heading, the altitude to maintain and which clearance was
 * chosen. ToString reads those fields, so they reflect the selection only after Sending has run.
 */
using System.Collections.Generic;
using System.Linq;
using Alvatec.Framework;
using RenleLix.Cloud.Models.DataTransfer;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachVectoringRequest : ATCMessage
    {
        public const int Heading = 0;
        public const int Altitude = 1;

        /// <summary>
        /// Codes of the top-level and clearance options, stored as their decimal strings "0" to "7"
        /// in MessageOption.Code and compared the same way in Sending and GetVectoringString.
        /// </summary>
        public const int HeadingAndAlt = 0;
        public const int HeadingOnly = 1;
        public const int AltitudeOnly = 2;
        public const int ResumeOwnNav = 3;
        public const int ClearedILS = 4;
        public const int ClearedGPS = 5;
        public const int ClearedVisual = 6;
        public const int ContinueAsFiled = 7;

        public ApproachVectoringRequest()
        {
            Label = "Vectoring Instructions";
        }

        /// <summary>
        /// Turn sense computed by GetHdgDiff in Sending and spoken as "turn left" or "turn right".
        /// </summary>
        [ProtoMember(1)] public TurnDirection Direction { get; set; }

        /// <summary>
        /// Climb, descend or maintain, from ATCUtilities.GetAltDiff for the chosen altitude. It
        /// picks the verb phrase in GetVectoringString.
        /// </summary>
        [ProtoMember(2)] public AltitudeChange Climb { get; set; }

        /// <summary>
        /// Altitude named in the ILS phrase "maintain ... until established on the localizer", or
        /// "current altitude" when no altitude was selected.
        /// </summary>
        [ProtoMember(3)] public string MaintainAltString { get; set; }

        /// <summary>
        /// Set in Sending by scanning every selected option for the ClearedILS, ClearedGPS or
        /// ClearedVisual code.
        /// </summary>
        [ProtoMember(4)] public bool IncludesILSClearance { get; set; }
        [ProtoMember(5)] public bool IncludesGPSClearance { get; set; }

        [ProtoMember(6)] public bool IncludesVisualClearance { get; set; }

        public override void UpdateMessageOptions()
        {
            var options = GetVectoringOptions();

            MessageOptions.AddRange(options);
        }

        /// <summary>
        /// Removes any procedure name and type from the strip before the base update, so the strip
        /// no longer carries them after a vectoring instruction.
        /// </summary>
        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            flightStrip.RemoveState(EntityState.ProcedureName);
            flightStrip.RemoveState(EntityState.ProcedureType);

            base.UpdateFlightStrip(flightStrip);
        }

        /// <summary>
        /// Returns true only when the receiver's strip has CurrentRunway, CurrentAirport and
        /// ATCGuidance entries and the guidance is GPS, ILS or Visual. A missing strip, a null
        /// state or a missing key gives false.
        /// </summary>
        private bool HasILS()
        {
            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);

            var hasIls = false;

            if (flightStrip != null && flightStrip.State != null)
            {
                if (flightStrip.State.ContainsKey(EntityState.CurrentRunway) &&
                    flightStrip.State.ContainsKey(EntityState.CurrentAirport) &&
                    flightStrip.State.ContainsKey(EntityState.ATCGuidance))
                {
                    if (flightStrip.State[EntityState.ATCGuidance] == ATCGuidanceType.GPS.ToString() ||
                        flightStrip.State[EntityState.ATCGuidance] == ATCGuidanceType.ILS.ToString() ||
                        flightStrip.State[EntityState.ATCGuidance] == ATCGuidanceType.Visual.ToString())
                    {
                        hasIls = true;
                    }
                }
                else
                {
                    hasIls = false;
                }
            }

            return hasIls;
        }

        protected List<MessageOption> GetVectoringOptions()
        {
            var options = new List<MessageOption>();

            List<MessageOption> confirmOptionsList = null;
            // Without such guidance, confirmOptionsList stays null and is passed on that way to
            // the altitude and heading builders.
            if (HasILS())
            {
                // Send is the first trailing choice. A clearance option follows it only if both
                // the strip's airport and its runway can be resolved.
                confirmOptionsList = new List<MessageOption>();
                confirmOptionsList.Add(new MessageOption {Label = "Send"});
                var flightStrip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);
                if (flightStrip != null && flightStrip.State.ContainsKey(EntityState.CurrentAirport) &&
                    flightStrip.State.ContainsKey(EntityState.CurrentRunway) &&
                    flightStrip.State.ContainsKey(EntityState.ATCGuidance))
                {
                    var icao = flightStrip.State[EntityState.CurrentAirport];
                    var runwayIdentifier = flightStrip.State[EntityState.CurrentRunway];
                    var guidance = flightStrip.State[EntityState.ATCGuidance];


                    // The airport is looked up by the ICAO stored on the strip, not by the
                    // receiving controller's airport.
                    var airport = ATCAviationDataManager.AviationDataManger.GetAirport(icao);

                    if (airport != null)
                    {
                        // The airport's runway options are filtered by the strip's runway
                        // identifier. With no match, only Send remains.
                        var option = ATCUtilities.GetRunwayOptions(airport, null, false)
                            .Where(x => x.Code == runwayIdentifier).FirstOrDefault();
                        if (option != null)
                        {
                            // One clearance is offered, matching the guidance type, with the
                            // runway option as its only child.
                            if (guidance == ATCGuidanceType.ILS.ToString())
                            {
                                confirmOptionsList.Add(new MessageOption
                                {
                                    Label = "Cleared ILS",
                                    Code = ((int) ClearedILS).ToString(),
                                    Children = new List<MessageOption> {option}
                                });
                            }
                            else if (guidance == ATCGuidanceType.GPS.ToString())
                            {
                                confirmOptionsList.Add(new MessageOption
                                {
                                    Label = "Cleared GPS",
                                    Code = ((int) ClearedGPS).ToString(),
                                    Children = new List<MessageOption> {option}
                                });
                            }
                            else if (guidance == ATCGuidanceType.Visual.ToString())
                            {
                                confirmOptionsList.Add(new MessageOption
                                {
                                    Label = "Cleared Visual",
                                    Code = ((int) ClearedVisual).ToString(),
                                    Children = new List<MessageOption> {option}
                                });
                            }
                        }
                    }
                }
            }

            // The heading list built over the trailing choices is passed into the altitude
            // builder. Sending reads altitude at index 2 and heading at index 3 for this branch,
            // so altitude comes before heading in the selection path.
            var altOptionsList = ATCUtilities.GetAltitudeOptions(ATCUtilities.GetHeadingOptions(confirmOptionsList));
            options.Add(new MessageOption
            {
                Label = "Altitude and Heading",
                Code = ((int) HeadingAndAlt).ToString(),
                Children = altOptionsList
            });
            var altOnlyList = ATCUtilities.GetAltitudeOptions(confirmOptionsList);
            options.Add(new MessageOption
            {
                Label = "Altitude", Code = ((int) AltitudeOnly).ToString(),
                Children = altOnlyList
            });
            var headingOnlyList = ATCUtilities.GetHeadingOptions(confirmOptionsList);
            options.Add(new MessageOption
            {
                Label = "Heading", Code = ((int) HeadingOnly).ToString(),
                Children = headingOnlyList
            });
            // These two options carry no Children here, so the path for them holds only the
            // top-level choice.
            options.Add(new MessageOption {Label = "Continue as filed", Code = ContinueAsFiled.ToString()});
            options.Add(new MessageOption {Label = "Resume own Navigation", Code = ResumeOwnNav.ToString()});


            return options;
        }

        public override void Sending()
        {
            // SelectedOptions is the path picked through the tree, and positions differ per
            // branch. Altitude-only reads altitude at 2, heading-only reads heading at 1, and the
            // combined branch reads altitude at 2 and heading at 3.
            var optionType = SelectedOptions[0];

            MessageOption altOption = null;

            if (optionType.Code == AltitudeOnly.ToString())
            {
                altOption = SelectedOptions[2];
                // The altitude option's Tag is cast to int, so it must hold an integer altitude.
                // The result sets the verb used later.
                Climb = ATCUtilities.GetAltDiff(Receiver, (int) altOption.Tag);
            }
            else if (optionType.Code == HeadingOnly.ToString())
            {
                var headingOption = SelectedOptions[1];
                Direction = GetHdgDiff(Receiver, headingOption);
            }
            else if (optionType.Code == HeadingAndAlt.ToString())
            {
                altOption = SelectedOptions[2];
                Climb = ATCUtilities.GetAltDiff(Receiver, (int) altOption.Tag);
                var headingOption = SelectedOptions[3];
                Direction = GetHdgDiff(Receiver, headingOption);
            }

            var flightStrip = ATCFlightStripsManager.GetFlightStrip(Receiver.ID);

            // This default covers branches without an altitude choice, such as heading-only, so
            // the ILS phrase still names an altitude.
            MaintainAltString = "current altitude";
            if (altOption != null)
            {
                // ToString(true) takes the synthesized text of the altitude, and that text is used
                // for both display and speech.
                MaintainAltString = $"{altOption.ToString(true)}";
            }


            // Scanning the whole path finds the clearance option wherever it falls in the branch.
            IncludesILSClearance = SelectedOptions.Where(x => x.Code == ClearedILS.ToString()).Any();
            IncludesGPSClearance = SelectedOptions.Where(x => x.Code == ClearedGPS.ToString()).Any();
            IncludesVisualClearance = SelectedOptions.Where(x => x.Code == ClearedVisual.ToString()).Any();

            base.Sending();
        }

        public override string ToString(bool synth)
        {
            var type = SelectedOptions[0];
            return GetVectoringString(synth, type.Code);
        }

        protected string GetVectoringString(bool synth, string vectoringType)
        {
            // Altitude and heading are found by MessageGroup rather than by index, so the lookup
            // works in every branch. Either is null when the branch has none, and only the
            // branches that use it dereference it.
            var altOption = SelectedOptions.Where(x => x.MessageGroup == EntityState.AssignedAltitude).FirstOrDefault();
            var headingOption = SelectedOptions.Where(x => x.MessageGroup == EntityState.AssignedHeading)
                .FirstOrDefault();

            var turnString = string.Empty;
            var climbText = string.Empty;

            // Climb keeps the value Sending assigned. If it matches none of the three cases, the
            // verb phrase is empty.
            if (Climb == AltitudeChange.Climb)
            {
                climbText = "climb and maintain";
            }
            else if (Climb == AltitudeChange.Descend)
            {
                climbText = "descend and maintain";
            }
            else if (Climb == AltitudeChange.Maintain)
            {
                climbText = "maintain";
            }

            // Example: heading-only with Direction Left gives "<receiver>, turn left heading
            // <heading>". The enum name is lower-cased for the text.
            if (vectoringType == AltitudeOnly.ToString())
            {
                turnString = $"{Receiver.ToString(synth)}, {climbText} {altOption.ToString(synth)}";
            }
            else if (vectoringType == HeadingOnly.ToString())
            {
                turnString = $"{Receiver.ToString(synth)}, turn {Direction.ToString().ToLower()} heading {headingOption.ToString(synth)}";
            }
            else if (vectoringType == HeadingAndAlt.ToString())
            {
                turnString = $"{Receiver.ToString(synth)}, turn {Direction.ToString().ToLower()} heading {headingOption.ToString(synth)}, {climbText} {altOption.ToString(synth)}";
            }
            else if (vectoringType == ResumeOwnNav.ToString())
            {
                turnString = $"{Receiver.ToString(synth)}, resume own navigation";
            }
            else if (vectoringType == ContinueAsFiled.ToString())
            {
                turnString = $"{Receiver.ToString(synth)}, continue as filed";
            }


            // The clearance's runway is taken by fixed position: 3 for heading-only and for any
            // other branch, 5 for the combined branch and 4 for altitude-only. Each index reaches
            // the runway child that ends the path after the clearance option.
            if (IncludesILSClearance || IncludesGPSClearance || IncludesVisualClearance)
            {
                MessageOption approachOption = null;

                if (vectoringType == HeadingOnly.ToString())
                {
                    approachOption = SelectedOptions[3];
                }
                else if (vectoringType == HeadingAndAlt.ToString())
                {
                    approachOption = SelectedOptions[5];
                }
                else if (vectoringType == AltitudeOnly.ToString())
                {
                    approachOption = SelectedOptions[4];
                }
                else
                {
                    approachOption = SelectedOptions[3];
                }

                // Visual is checked before GPS, and ILS is the remaining case. Only the ILS phrase
                // adds the maintain condition, as in ", maintain <altitude> until established on
                // the localizer, cleared ILS <runway> approach."
                if (IncludesVisualClearance)
                {
                    turnString += $", cleared visual approach {approachOption.ToString(synth)}.";
                }
                else if (IncludesGPSClearance)
                {
                    turnString += $", cleared GPS {approachOption.ToString(synth)} approach.";
                }
                else
                {
                    turnString +=
                        $", maintain {MaintainAltString} until established on the localizer, cleared {(IncludesILSClearance ? "ILS" : "GPS")} {approachOption.ToString(synth)} approach.";
                }

                return turnString;
            }
            else
            {
                return turnString;
            }
        }

        /// <summary>
        /// Chooses the turn sense toward the target heading from the receiver's current heading,
        /// taken as yaw in degrees minus magnetic variation. With no last position it returns Left.
        /// </summary>
        private static TurnDirection GetHdgDiff(WorldEntity receiver, MessageOption heading)
        {
            if (receiver.LastPosition != null)
            {
                var newHdg = (int) heading.Tag;
                var variation =
                    ATCAviationDataManager.AviationDataManger.GetMagneticVariation(receiver.LastPosition.Location);
                var hdg = MathHelperD.ToDegrees(receiver.LastPosition.Yaw) - variation;
                var diff = hdg - newHdg;

                // When the headings are less than 180 degrees apart, a smaller target lies to the
                // left: current 90 and target 45 give Left.
                if (System.Math.Abs(hdg - newHdg) < 180)
                {
                    if (newHdg < hdg)
                    {
                        return TurnDirection.Left;
                    }
                    else
                    {
                        return TurnDirection.Right;
                    }
                }
                else
                {
                    // Otherwise the turn wraps through north. Current 350 and target 10 give diff
                    // 340, and 370 is not below 350, so Right. Current 10 and target 350 give diff
                    // -340, and 710 is not below 10, so Left.
                    if (diff > 0)
                    {
                        if (newHdg + 360 < hdg)
                        {
                            return TurnDirection.Left;
                        }
                        else
                        {
                            return TurnDirection.Right;
                        }
                    }
                    else
                    {
                        if (newHdg + 360 < hdg)
                        {
                            return TurnDirection.Right;
                        }
                        else
                        {
                            return TurnDirection.Left;
                        }
                    }
                }
            }

            return TurnDirection.Left;
        }
    }
}
