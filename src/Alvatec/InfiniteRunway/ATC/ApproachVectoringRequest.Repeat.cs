/*
 * Builds vectoring instructions for approach, departure and center, combining a heading, an
 * altitude and optional ILS, GPS or visual approach clearances. Slot 0 holds the vectoring choice,
 * and the setters rewrite the other fixed slots: 1 for heading, 2 and 3 for altitude, and 4 to 6
 * for the clearances. UpdateMessageOptions puts the first runway at the front of slot 3, and
 * UpdateFlightStrip records the commands and the clearance runway. Sending masks direction and
 * climb by the choice and applies them to the aircraft. It then assembles both the spoken response
 * sentence and the pilot message text from one phrase list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Approach Message Request for Vectoring
    /// </summary>
    [ProtoContract]
	[MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
	public class ApproachVectoringRequest: ATCMessage
    {
        /// <summary>
        /// Heading and Altitude name the two axes. HeadingAndAlt through ContinueAsFiled are the
        /// values compared with Options[0].Selected, and ResumeOwnNav written as the text "3" also
        /// marks slots that belong to own navigation.
        /// </summary>
        public const int Heading = 0;
        public const int Altitude = 1;
        
        public const int HeadingAndAlt = 0;
        public const int HeadingOnly = 1;
        public const int AltitudeOnly = 2;
        public const int ResumeOwnNav = 3;
        public const int ClearedILS = 4;
        public const int ClearedGPS = 5;
        public const int ClearedVisual = 6;
        public const int ContinueAsFiled = 7;

        /// <summary>
        /// The setters store these fields, and Sending and UpdateFlightStrip read them later;
        /// maintainAlt also steers the Climb setter.
        /// </summary>
        TurnDirection direction;
        AltitudeChange climb;
        string maintainAlt;
        bool ilsClearance;
        bool gpsClearance;
        bool visClearance;

        [ProtoMember(1)]
        public TurnDirection Direction
        {
            set
            {
                direction = value;
                // A heading slot whose first text is "3" becomes the own-heading option.
                // Otherwise, Left picks the left heading option and any other direction picks the
                // right one.
                if (Options[1].OptionText[0] !=
                    ResumeOwnNav.ToString())
                {
                    Options[1] = direction == TurnDirection.Left
                                     ? AtcOptionsLibrary.HeadingLeft
                                     : AtcOptionsLibrary.HeadingRight;
                }
                else
                {
                    Options[1] = AtcOptionsLibrary.HeadingOwnOption;
                }
            }
        }

        [ProtoMember(2)]
        public AltitudeChange Climb
        {
            set
            {
                climb = value;

                // Slots 2 and 3 follow the climb choice; only slot 3 also adds or removes the fixed
                // maintain-altitude entry.
                for (int i = 2; i < 4; i++)
                {
                    if (Options[i].OptionText[0] !=
                        ResumeOwnNav.ToString())
                    {
                        Options[i] = climb == AltitudeChange.MaintainSame
                                         ? AtcOptionsLibrary.Maintain
                                         : AtcOptionsLibrary.Climb;
                        if (i == 3)
                        {
                            // Under MaintainSame, the fixed entry is added at position 0. Unless
                            // the altitude is the until-published text, slot 3 then selects text
                            // 0. Because this reads maintainAlt, the outcome depends on whether
                            // MaintainAltString was set before Climb.
                            if (climb == AltitudeChange.MaintainSame)
                            {
                                Options[i].BuilderMet.Add(0,
                                                          AtcOptionsLibrary.
                                                              MaintainAltitudeOptions
                                                              [0]);
                                if (maintainAlt !=
                                    mlResourcesProxy.Instance.GetString(
                                        "ML_UntilPublished"))
                                {
                                    Options[3].SelectInOptionText(0);
                                }
                            }
                            else
                            {
                                // For any climb, the fixed entry is removed from slot 3, and a
                                // selection of 0 is then reapplied through UpdateSelection(0).
                                Options[i].Remove(
                                    AtcOptionsLibrary.
                                        MaintainAltitudeOptions[
                                            0]);
                                if (Options[i].Selected == 0)
                                {
                                    Options[i].UpdateSelection(0);
                                }
                            }
                        }

                    }
                    else
                    {
                        Options[i] = AtcOptionsLibrary.AltitudeOwnOption;
                    }
                }
            }
        }

        [ProtoMember(3)]
        public string MaintainAltString
        {
            set
            {
                maintainAlt = value;
                // The until-published text is never inserted. Any other altitude text goes to the
                // front of slot 3, where Sending reads it as the slot's first text.
                if (maintainAlt !=
                    mlResourcesProxy.Instance.GetString("ML_UntilPublished"))
                {
                    Options[3].Insert(0, maintainAlt);
                }
            }
        }

        [ProtoMember(4)]
        public bool IncludesILSClearance
        {
            set
            {
                ilsClearance = value;
                // Each clearance flag swaps its slot between the yes and no options: 4 for ILS, 5
                // for GPS and 6 for visual.
                Options[4] = ilsClearance
                                 ? AtcOptionsLibrary.IncludesILSYesOption
                                 : AtcOptionsLibrary.IncludesILSNoOption;
            }
        }

        [ProtoMember(5)]
        public bool IncludesGPSClearance
        {
            set
            {
                gpsClearance = value;
                Options[5] = gpsClearance
                                 ? AtcOptionsLibrary.IncludesGPSYesOption
                                 : AtcOptionsLibrary.IncludesGPSNoOption;
            }
        }

        [ProtoMember(6)]
        public bool IncludesVisualClearance
        {
            set
            {
                visClearance = value;
                Options[6] = visClearance
                                 ? AtcOptionsLibrary.IncludesVisualYesOption
                                 : AtcOptionsLibrary.IncludesVisualNoOption;
            }
        }

        public override void UpdateMessageOptions()
        {
            // With at least one runway, the first runway, formatted through the RunwayMLResId
            // resource, is inserted at index 0 of both slot 3 lists, so identifiers and texts stay
            // aligned. UpdateFlightStrip later reads Identifiers[0] as the clearance runway.
            if (Airport != null && Airport.Runways.Length > 0)
            {
                var runwayIdentifier =
                    ResourceProxy.GetString("RunwayMLResId");
                Options[3].Identifiers.Insert(0,
                                                 string.Format(
                                                     runwayIdentifier,
                                                     Airport.Runways[0]));
                Options[3].OptionText.Insert(0,
                                                 string.Format(
                                                     runwayIdentifier,
                                                     Airport.Runways[0]));
            }
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            if (flightStrip == null)
            {
                return;
            }

            flightStrip.ClearedILS = ilsClearance;
            flightStrip.ClearedGPS = gpsClearance;
            flightStrip.ClearedVisual = visClearance;
            flightStrip.VectoringHeadingSelection = Options[0].Selected;
            flightStrip.VectoringAltitudeChange = climb;
            
            string heading = Options[1].OptionText.Count > 1 ? Options[1].OptionText[1] : Options[1].OptionText[0];
            
            flightStrip.VectoringHeading = heading;
            
            // The commands follow the choice: 0 sets both heading and altitude, 1 heading only,
            // and 2 altitude only. Any other choice leaves the strip's earlier commands untouched,
            // and altitude commands use the first text of slot 3.
            if (flightStrip.VectoringHeadingSelection == HeadingAndAlt)
            {
                flightStrip.VectoringOnHeadingCommand = new Command(CommandType.Heading, Options[1].Model.ToString(), heading);
                flightStrip.VectoringOnAltitudeCommand = new Command(CommandType.Altitude, Options[3].Model.ToString(), Options[3].OptionText.First());
            }
            else if (flightStrip.VectoringHeadingSelection == HeadingOnly)
            { 
                flightStrip.VectoringOnHeadingCommand = new Command(CommandType.Heading, Options[1].Model.ToString(), heading);
            }
            else if (flightStrip.VectoringHeadingSelection == AltitudeOnly)
            {
                flightStrip.VectoringOnAltitudeCommand = new Command(CommandType.Altitude, Options[3].Model.ToString(), Options[3].OptionText.First());
            }
            
            // The clearance runway pairs the first identifier of slot 3 with whether slot 3 has
            // more than one text, so a single text gives false.
            var runway = new KeyValuePair<string, bool>(
                Options[3].Identifiers[0],
                Options[3].OptionText.Count > 1);
            flightStrip.ApproachClearanceRunway = runway;
        }

        public override void Sending()
        {
            base.Sending();

            // Same rules as the missed approach: direction only with a heading choice,
            // climb only with an altitude choice.
            TurnDirection applyDirection =
                Options[0].Selected == HeadingAndAlt ||
                Options[0].Selected == HeadingOnly
                    ? direction
                    : TurnDirection.NotSelected;

            AltitudeChange applyClimb = Options[0].Selected == HeadingAndAlt ||
                                        Options[0].Selected == AltitudeOnly
                                            ? climb
                                            : AltitudeChange.MaintainSame;

            ApplyAircraftResponse(
                pilots =>
                pilots.HandleApproachVectoringMessage(applyDirection, applyClimb,
                                                     ilsClearance, gpsClearance,
                                                     visClearance));

            // ResumeOwnNav (3) changes three things below: the opening phrase, the altitude
            // phrase, and whether the message reaches Pilots at all.
            bool resumeOwnNav = Options[0].Selected == ResumeOwnNav;
            // responsePhrase starts with one entry. It is the resume phrase, the left-turn phrase
            // for Left, or the right-turn phrase for every other direction, including NotSelected
            // after masking.
            List<string> responsePhrase = new List<string>
            {
                resumeOwnNav
                    ? mlResourcesProxy.Instance.GetString("ML_ResumeOwnNav")
                    : applyDirection.Equals(TurnDirection.Left)
                          ? mlResourcesProxy.Instance.GetString("ML_Turn_Left")
                          : mlResourcesProxy.Instance.GetString(
                              "ML_Turn_Right")
            };

            // Built from the stored altitude text: a maintainAlt of "5000" fills the feet-plural
            // pattern, which follows the at text.
            string altResponse = mlResourcesProxy.Instance.GetString("ML_At") +
                                 string.Format(
                                     mlResourcesProxy.Instance.GetString(
                                         "ML_FeetPlural"), 
                                     maintainAlt);


            if (resumeOwnNav)
            {
                altResponse = mlResourcesProxy.Instance.GetString("ML_ResumeOwnNav");
            }

            // Starts with a comma supplement as a separator, and entries equal to it are filtered
            // out when merged into the response.
            List<string> visIlsGpsVpgs = new List<string>
            {
                Option.CommaSupplement
            };

            // Because of the else-if, ILS takes priority over GPS, so at most one of them is
            // spoken; visual is checked on its own and can join either.
            if (ilsClearance)
            {
                visIlsGpsVpgs.Add(mlResourcesProxy.Instance.GetString("ML_I_L_S") + Option.CommaSupplement +
                                  Option.CommaSupplement);
                responsePhrase.Add(mlResourcesProxy.Instance.GetString("ML_Approved")
                                 + mlResourcesProxy.Instance.GetString("ML_I_L_S"));
            }
            else if (gpsClearance)
            {
                visIlsGpsVpgs.Add(mlResourcesProxy.Instance.GetString("ML_G_P_S") + Option.CommaSupplement +
                                  Option.CommaSupplement);
                responsePhrase.Add(mlResourcesProxy.Instance.GetString("ML_Approved")
                                 + mlResourcesProxy.Instance.GetString("ML_G_P_S"));
            }

            if (visClearance)
            {
                visIlsGpsVpgs.Add(mlResourcesProxy.Instance.GetString("ML_Visual") + Option.CommaSupplement +
                                  Option.CommaSupplement);
                responsePhrase.Add(mlResourcesProxy.Instance.GetString("ML_Approved") +
                                   mlResourcesProxy.Instance.GetString("ML_Visual"));
            }

            MessageOption visualsIlsGpsVpgs = Options[3];

            if (Options[3].OptionText[0] != mlResourcesProxy.Instance.GetString("ML_ResumeOwnNav"))
            {
                responsePhrase.Add(visualsIlsGpsVpgs.OptionText[0]);
            }

            // The selected indexes of slot 2 pick the altitude wording. Index 0 adds the
            // at-altitude phrase, which resuming always adds. Index 1, with a choice other than 0
            // in slot 0, adds the maintain flight level phrase.
            if (resumeOwnNav || Options[2].SelectedOptions.Contains(0))
            {
                responsePhrase.Add(altResponse);
            }

            if (Options[2].SelectedOptions.Contains(1) && Options[0].Selected != 0)
            {
                responsePhrase.Add(mlResourcesProxy.Instance.GetString("ML_Maintain") +
                                mlResourcesProxy.Instance.GetString("ML_FlightLevel") +
                                string.Format(
                                     mlResourcesProxy.Instance.GetString(
                                         "ML_FeetPlural"), maintainAlt));
            }

            // When slot 2 has climb wording and a first selection other than 0, slot 2's text is
            // added followed by the first text of slot 0. SelectedOptions must not be empty when
            // the climb wording is present.
            if (Options[2].OptionText[0].Contains(mlResourcesProxy.Instance.GetString("ML_Climb"))
                                && Options[2].SelectedOptions[0] != 0)
            {
                responsePhrase.Add(Options[2].OptionText[0] + " " +
                                   Options[0].OptionText[0]);
            }

            MessageOption vectorMessageOption;

            vectorMessageOption = new MessageOption();
            vectorMessageOption.OptionText.Add(MessageId.VectorsRequest);

            // The format pattern gets three arguments. The first is the heading text for choices 0
            // and 1, followed by the altitude text for choices 0 and 2. The second is the and text
            // only for choice 0, and the third is the confirmation text when any clearance is set.
            string submittedToVectorControl = string.Format(
                mlResourcesProxy.Instance.GetString(
                    "ML_SubmittedToVectorControl"), mlResourcesProxy.Instance.GetString(
                        Options[0].Selected == HeadingAndAlt || Options[0].Selected == HeadingOnly ? "ML_Heading" : "") +
                                                    (Options[0].Selected == HeadingAndAlt
                                                     || Options[0].Selected == AltitudeOnly
                                                         ? mlResourcesProxy.Instance.GetString("ML_Altitude")
                                                         : ""), 
                    Options[0].Selected == HeadingAndAlt
                        ? mlResourcesProxy.Instance.GetString("ML_And")
                        : "", (ilsClearance || gpsClearance || visClearance)
                                  ? mlResourcesProxy.Instance.GetString("LangConfirmationSayQs")
                                  : "");

            if (!resumeOwnNav)
            {
                vectorMessageOption.OptionText.Add(submittedToVectorControl);
            }

            // The pilot text runs in this order: request id, the submitted text unless resuming,
            // the last phrase collected so far, then the opening phrase. For example, heading only
            // with Left, ILS, slot 2 selecting 0 and no climb wording ends with altResponse. The
            // text is then id, submitted, altResponse, turn-left.
            vectorMessageOption.OptionText.Add(
                responsePhrase[responsePhrase.Count - 1]);
            vectorMessageOption.OptionText.Add(responsePhrase[0]);
            // The comma and the ILS, GPS and visual labels are added only after the pilot text is
            // taken, so they appear in the spoken response alone.
            responsePhrase.Add(Option.CommaSupplement);

            responsePhrase.
                AddRange(visIlsGpsVpgs.Where(
                    vig => !vig.Equals(Option.CommaSupplement)));

            // The Contains check keeps the climb phrase from appearing twice when the same
            // condition above has already added it.
            if (Options[2].OptionText[0].Contains(mlResourcesProxy.Instance.GetString("ML_Climb"))
                                && Options[2].SelectedOptions[0] != 0
                                && !responsePhrase.Contains(Options[2].OptionText[0] + " " + Options[0].OptionText[0]))
            {
                responsePhrase.Add(Options[2].OptionText[0] + " " +
                                   Options[0].OptionText[0]);
            }

            // This uses the same test as the maintain flight level phrase and adds the own-VFR
            // request text to the pilot message.
            if (Options[2].SelectedOptions.Contains(1) && Options[0].Selected != 0)
            {
                vectorMessageOption.OptionText.Add(
                    mlResourcesProxy.Instance.GetString("ML_ReqMaintainOwnVFR"));
            }

            vectorMessageOption.ATCResponse = responsePhrase.ToPhrase(isSentence: true);

            // Choice 3, resume own navigation, sends nothing to Pilots, although the aircraft
            // response above has already been applied.
            if (Options[0].Selected != 3)
            {
                Pilots.HandleMessage(ControllerMessageToPilot.VectorResponse,
                                     vectorMessageOption, Callsign, null);
            }

            // Resets the resource culture from the current localization settings.
            mlResourcesProxy.Culture = new Localization.LocalizationSettings().GetCurrentCultureInfo();
        }
    }
}
