/*
 * Defines the approach reply offering either vectors to final or continuing as filed. Both options
 * are rebuilt from ICAO on each UpdateMessageOptions call. Sending announces that the position is
 * established, using the player's username.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachApproachResponseEx2 : ATCMessage
    {
        /// <summary>
        /// Payload identifiers for the two reply options: the vectors option uses ExpectVectorsID
        /// and the continue option uses ContinueAsFiledID.
        /// </summary>
        public const string ExpectVectorsID = "Vectors";
        public const string ContinueAsFiledID = "Filed";

        [ProtoMember(1)]
        public string ICAO { private get; set; }

        public override void UpdateMessageOptions()
        {
            // The vectors option speaks the localized global name for ICAO. Its single accepted
            // readback formats the CTOO resource with ICAO in both placeholders.
            MessageOptions = new List<MessageOption>
            {
                new PredefinedMessageOption("Nice! I'm in the position, Vectors to Final, please.",
                    ExpectVectorsID,
                    $"{AppState.Instance.LocalizationManager.GetGlobalString(this.ICAO)}, Expect vectors for Final Approach.")
                {
                    // Only the first option sets CanRecordOutput. The second is a plain
                    // MessageOption that sets its category, label and output text directly.
                    CanRecordOutput = true,
                    ValidOutput =
                        new[]
                        {
                            string.Format(AppState.Instance.LocalizationManager.GetString("CTOO"),
                                this.ICAO, this.ICAO)
                        }
                },
                new MessageOption()
                {
                    Payload = ContinueAsFiledID,
                    Category = OptionCategory.Positive,
                    Label = "Continue as Filed",
                    OutputMessage = $"{AppState.Instance.LocalizationManager.GetGlobalString(this.ICAO)}, Continue as filed."
                }
            };
        }

        public override void Sending()
        {
            // Unlike the approach request, this message uses only Username and ignores the
            // profile's Name.
            var profile = (PlayerProfile)AppState.Instance.LoggedInAccount.Profile;

            FrmGroupsChat.Current.SendOutputMessage($"{profile.Username}, approach, {Callsign}, position established.");
        }
    }
}
