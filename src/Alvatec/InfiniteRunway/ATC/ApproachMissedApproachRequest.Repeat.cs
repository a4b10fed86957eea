/*
 * Builds a missed-approach instruction for approach, departure or center. The Direction and Climb
 * setters swap the heading slot (1) and the altitude slots (2 and 3) between library options. A
 * slot whose first text is "3" falls back to the own-navigation option. Sending masks direction
 * and climb by the choice in slot 0 and passes them to the aircraft. It then builds a spoken
 * instruction with alternative procedure phrasings and hands it to Pilots, while UpdateFlightStrip
 * records the choice, climb and heading text.
 */
using System;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Approach Message Request for Missed Approach
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachMissedApproachRequest: ATCMessage
    {
        /// <summary>
        /// Heading and Altitude name the two axes; HeadingAndAlt through ResumeOwnNav are the
        /// values that Options[0].Selected is compared against.
        /// </summary>
        public const int Heading = 0;
        public const int Altitude = 1;

        public const int HeadingAndAlt = 0;
        public const int HeadingOnly = 1;
        public const int AltitudeOnly = 2;
        public const int ResumeOwnNav = 3;

        TurnDirection direction;
        AltitudeChange climb;

        public ApproachMissedApproachRequest()
        {
        }

        [ProtoMember(1)]
        public TurnDirection Direction
        {
            set
            {
                direction = value;

                // ApproachVectoringRequest.ResumeOwnNav.ToString() is "3", so a heading slot whose
                // first text is "3" becomes the own-heading option and ignores the direction.
                if (Options[1].OptionText[0] !=
                    ApproachVectoringRequest.ResumeOwnNav.ToString())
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

                // Altitude slots 2 and 3 each get Maintain for MaintainSame and Climb for any
                // other change, unless the slot's first text is "3", which gives the own-altitude
                // option.
                for (int i = 2; i < 4; i++)
                {
                    if (Options[i].OptionText[0] !=
                        ApproachVectoringRequest.ResumeOwnNav.ToString())
                    {
                        Options[i] = climb == AltitudeChange.MaintainSame
                                         ? AtcOptionsLibrary.Maintain
                                         : AtcOptionsLibrary.Climb;
                    }
                    else
                    {
                        Options[i] = AtcOptionsLibrary.AltitudeOwnOption;
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the options exactly as built, with no airport-specific changes.
        /// </summary>
        public override void UpdateMessageOptions()
        {
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            if (flightStrip == null)
            {
                return;
            }

            // The raw slot 0 selection and the stored climb go onto the strip without the masking
            // that Sending applies.
            flightStrip.VectoringHeadingSelection = Options[0].Selected;
            flightStrip.VectoringAltitudeChange = climb;
            // The prefix comes from the stored direction: Left with heading text "270" gives "Left
            // Heading 270", and any other direction, NotSelected included, gives a "Right Heading
            // " prefix.
            flightStrip.VectoringHeading =
                direction.Equals(TurnDirection.Left)
                    ? "Left Heading "
                    : "Right Heading ";
            flightStrip.VectoringHeading += Options[1].OptionText[0];
        }

        public override void Sending()
        {
            // Direction is kept for heading-and-altitude and heading-only;
            // altitude-only and resume-own-nav send NotSelected.
            TurnDirection applyDirection =
                Options[0].Selected == HeadingAndAlt ||
                Options[0].Selected == HeadingOnly
                    ? direction
                    : TurnDirection.NotSelected;

            // Climb is kept for heading-and-altitude and altitude-only, and otherwise becomes
            // MaintainSame. For example, Selected 1 (heading only) sends the direction with
            // MaintainSame.
            AltitudeChange applyClimb =
                Options[0].Selected == HeadingAndAlt ||
                Options[0].Selected == AltitudeOnly
                    ? climb
                    : AltitudeChange.MaintainSame;

            ApplyAircraftResponse(
                pilots =>
                    pilots.HandleApproachMissedApproachMessage(applyDirection,
                                                               applyClimb));

            // The pilot message texts are the localized approach title, an empty string, and the
            // title followed by " missed approach procedure.".
            MessageOption missedApproachMsg = new MessageOption();

            missedApproachMsg.OptionText.Add(
                mlResourcesProxy.Instance.GetString("ML_Approach_WindowTitle"));
            missedApproachMsg.OptionText.Add(string.Empty);
            missedApproachMsg.OptionText.Add(missedApproachMsg.OptionText[0] +
                                             " missed approach procedure.");

            // These are alternative phrasings. The airport's own missed approach phrase, when set,
            // sits just before the generic last one.
            var missedApproachProcedurePhrase = new MessagePhrase();
            missedApproachProcedurePhrase.OptionText.Add("over Missed Approach");
            missedApproachProcedurePhrase.OptionText.Add("over Runway");

            if (Airport.MissedApproachPhrase != null)
            {
                missedApproachProcedurePhrase.OptionText.Add(
                    Airport.MissedApproachPhrase);
            }

            missedApproachProcedurePhrase.OptionText.Add(
                "over missed approach procedure");

            missedApproachMsg.AdditionalPhrases.Add(
                missedApproachProcedurePhrase);

            missedApproachMsg.ATCResponse =
                mlResourcesProxy.Instance.GetString("ML_Approach_ATC_MISSED2");

            Pilots.HandleMessage(ControllerMessageToPilot.Instruction,
                                 missedApproachMsg, Callsign, null);

            // Sets the resource culture from the current localization settings once the pilot
            // message has been handled.
            mlResourcesProxy.Culture =
                new Localization.LocalizationSettings().GetCurrentCultureInfo();
        }
    }
}
