/*
 * Builds speed instructions for tower, approach, departure and center. The static constructor
 * loads the localized phrase constants once. The AirspeedDifference setter swaps slot 2 between
 * the reduce and increase options. UpdateMessageOptions appends the extra speed options and seeds
 * the text and preselection of slot 3. Sending turns the selections in slots 2 to 4 into a spoken
 * instruction for Pilots, then applies the speed change to the aircraft, and UpdateFlightStrip
 * writes a short increase or reduce summary.
 */
using System;
using System.Collections.Generic;
using Alvatec.Common;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Approach Message Request for Speed
    /// </summary>
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Tower, ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachSpeedRequest: ATCMessage
    {
        /// <summary>
        /// These localized phrases are filled by the static constructor. UpdateMessageOptions
        /// compares the text of slot 3 against two of them, and Sending uses them as the adjust
        /// phrase.
        /// </summary>
        public static readonly string MaintainPresentSpeed;
        public static readonly string MaintainSlowestPracticalSpeed;
        public static readonly string MaintainBestForwardSpeed;
        public static readonly string MaintainSpeed;
        public static readonly string DoNotExceed;
        public static readonly string SpeedAtDiscretion;
        public static readonly string AdjustSpeedToFollow;
        AirspeedDifference airspeedDifference;

        [ProtoMember(1)]
        public AirspeedDifference AirspeedDifference
        {
            set
            {
                airspeedDifference = value;
                // Slot 2 is replaced only when at least three options exist. Slower picks the
                // reduce option, and any other value picks the increase option.
                if (Options.Count > 2)
                {
                    Options[2] = airspeedDifference == AirspeedDifference.Slower
                                     ? AtcOptionsLibrary.ReduceSpeed
                                     : AtcOptionsLibrary.IncreaseSpeed;
                }
            }
        }

        internal override void UpdateFlightStrip(ATCFlightStrip flightStrip)
        {
            if (flightStrip == null)
            {
                return;
            }

            // Faster gives "increase " and anything else "reduce ". With no slot 3 choice (-1),
            // "speed" follows, as in "reduce speed"; otherwise the slot 3 Model is appended when
            // it is a string, and nothing is appended when it is not.
            flightStrip.SpeedAdjustments
                = airspeedDifference.Equals(AirspeedDifference.Faster)
                      ? "increase "
                      : "reduce ";
            flightStrip.SpeedAdjustments += Options[3].Selected == -1
                                                ? "speed"
                                                : Options[3].Model as string ??
                                                  string.Empty;
        }

        public override void UpdateMessageOptions()
        {
            IEnumerable<MessageOption> moreOptions =
                AtcOptionsLibrary.GetAltSpeedMoreOptions();
            // The same extra options go into both the main list and the first additional phrase,
            // so AdditionalPhrases must hold at least one entry.
            AddAndTranslateOptions(Options, moreOptions);
            AddAndTranslateOptions(AdditionalPhrases[0].Options, moreOptions);

            // Slot 3 shows its Model's string list. It starts with entry 0 selected only when its
            // first text is the slowest-practical or best-forward phrase.
            Options[3].OptionText = Options[3].Model as List<string>;

            Options[3].SelectedOptions =
                Options[3].OptionText[0].Equals(MaintainSlowestPracticalSpeed) ||
                Options[3].OptionText[0].Equals(MaintainBestForwardSpeed)
                    ? new List<int> { 0 }
                    : new List<int>();
        }

        public override void Sending()
        {
            string adjustType = string.Empty;

            const int maintainPresentOption = 3;
            // The slot 3 selection chooses the phrase family. A value of -1 means nothing is
            // picked there, so slot 2 decides, and any value other than -1, 0 or 1 leaves
            // adjustType empty.
            switch (Options[3].Selected)
            {
                case -1:
                    const int maintainSpeedOption = 2;
                    if (Options[maintainSpeedOption].Special)
                    {
                        // Do not exceed.
                        adjustType = DoNotExceed;
                    }
                    else if (Options[maintainSpeedOption].
                                 SelectionIsAlreadyInOptionText)
                    {
                        // Speed at discretion.
                        adjustType = SpeedAtDiscretion;
                    }
                    else
                    {
                        // Specific speed.
                        adjustType = MaintainSpeed;
                    }

                    break;
                case 0:
                    // Choice 0 yields slowest-practical when the selected list of slot 3 contains
                    // the value 3, and maintain-present otherwise.
                    if (Options[maintainPresentOption].SelectedOptions.
                        Contains(maintainPresentOption))
                    {
                        adjustType = MaintainSlowestPracticalSpeed;
                    }
                    else
                    {
                        adjustType = MaintainPresentSpeed;
                    }

                    break;
                case 1:
                    if (Options[maintainPresentOption].SelectedOptions.
                        Contains(maintainPresentOption))
                    {
                        adjustType = MaintainBestForwardSpeed;
                    }
                    else
                    {
                        // StringParser splits the slot 3 Model string. With three parts, the
                        // resource key is the first part capitalized plus the third part, and the
                        // second part fills the pattern. For example, {"slow", "x", "Tail"} looks
                        // up "ML_Approach_AI_SlowTail" and formats it with "x". Two parts drop the
                        // suffix, and any other count uses a fixed phrase.
                        string[] speedParsed =
                            StringParser.Parse(Options[maintainPresentOption].
                                                   Model as string);
                        if (speedParsed.Length == 3)
                        {
                            adjustType = string.Format(
                                mlResourcesProxy.Instance.GetString(
                                    "ML_Approach_AI_" +
                                    speedParsed[0].Substring(0, 1).ToUpper() +
                                    speedParsed[0].Substring(1) +
                                    speedParsed[2]), speedParsed[1]);
                        }
                        else if (speedParsed.Length == 2)
                        {
                            adjustType = string.Format(
                                mlResourcesProxy.Instance.GetString(
                                    "ML_Approach_AI_" +
                                    speedParsed[0].Substring(0, 1).ToUpper() +
                                    speedParsed[0].Substring(1)), speedParsed[1]);
                        }
                        else
                        {
                            adjustType = " make your best forward adjustments";
                        }
                    }

                    break;
            }

            // Slot 4 at 0 means match speed, and any other selection appends the fifth text of the
            // library speed option.
            bool matchSpeed = Options[4].Selected == 0;

            MessageOption speedMessageOption = new MessageOption();

            // The message text runs in this order: the adjust-speed id, the localized direction
            // keyed by the enum name (such as ML_Approach_Speed_Slower), the adjust phrase, and
            // then the optional extra.
            speedMessageOption.OptionText.Add(MessageId.AdjustCurrentSpeed);
            speedMessageOption.OptionText.Add(
                mlResourcesProxy.Instance.GetString("ML_Approach_Speed_" +
                                                    airspeedDifference.ToString()));
            speedMessageOption.OptionText.Add(adjustType);

            if (!matchSpeed)
            {
                speedMessageOption.OptionText.
                    Add(AtcOptionsLibrary.ApproachSpeedOption.OptionText[4]);
            }

            speedMessageOption.AdditionalPhrases = AdditionalPhrases;

            Pilots.HandleMessage(ControllerMessageToPilot.SpeedAdjustment,
                                 speedMessageOption, Callsign, null);

            // The culture is reset from the localization settings after Pilots has the message and
            // before the aircraft applies the speed change.
            mlResourcesProxy.Culture = new Localization.LocalizationSettings().GetCurrentCultureInfo();
            
            ApplyAircraftResponse(
                pilots =>
                pilots.HandleApproachSpeedMessage(airspeedDifference));
        }


        /// <summary>
        /// Runs once before the type is first used, so the phrases keep the text resolved at that
        /// moment.
        /// </summary>
        static ApproachSpeedRequest()
        {
            MaintainPresentSpeed = mlResourcesProxy.Instance.GetString(
                "ML_Approach_AI_MaintainPresentSpeed");
            MaintainSlowestPracticalSpeed = mlResourcesProxy.Instance.GetString(
                "ML_Approach_AI_MaintainSlowestPracticalSpeed");
            MaintainBestForwardSpeed =
                mlResourcesProxy.Instance.GetString("ML_Approach_AI_" +
                                             "MaintainBestForwardSpeed");
            MaintainSpeed = mlResourcesProxy.Instance.GetString("MaintainSpeed");
            DoNotExceed = mlResourcesProxy.Instance.GetString("DoNotExceed");
            SpeedAtDiscretion =
                mlResourcesProxy.Instance.GetString("SpeedAtDiscretion");
            AdjustSpeedToFollow = mlResourcesProxy.Instance.GetString("AdjustSpeedToFollow");
        }
    }
}
