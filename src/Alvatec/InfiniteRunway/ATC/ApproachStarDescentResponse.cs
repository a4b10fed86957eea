/*
 * Defines the controller's reply to a STAR descent request, carrying the procedure name and type.
 * UpdateMessageOptions builds an approve option and an unable option, with the approve label
 * depending on IsStar. Sending posts a center approval line to the group chat.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Departure, ATCEntityType.Center)]
    public class ApproachStarDescentResponse : ATCMessage
    {
        /// <summary>
        /// Unable is the payload of the negative option in both branches of UpdateMessageOptions.
        /// </summary>
        public static readonly string Unable;
        public static readonly string Approved;
        public static readonly string SayApproachRequest;

        [ProtoMember(1)]
        public string ProcedureName { private get; set; }
        [ProtoMember(2)]
        public ATCProcedureType ProcedureType { private get; set; }

        public override void UpdateMessageOptions()
        {
            // The two branches differ only in the positive option's label. The STAR branch shows a
            // literal "[alt]" placeholder, while the other branch inserts SpokenFilledRequest.
            // Both approve options share the payload "Approved" and the spoken text
            // ProceduresFullString + SpokenSayMaintainAlt.
            if (IsStar)
            {
                MessageOptions = new List<MessageOption>
                {
                    new PredefinedMessageOption($"Approved, maintain [alt]",
                        "Approved",
                        ProceduresFullString + SpokenSayMaintainAlt),
                    new MessageOption()
                    {
                        Payload = Unable,
                        Category = OptionCategory.Negative,
                        Label = "I'm afraid not.",
                        OutputMessage = $"{SpokenCallsign}, {AppState.Instance.LocalizationManager.GetString("OttoPublish")}",
                        ValidOutput = new[]
                        {
                            "Unable",
                            ProceduresFullString + "Unable",
                            ""
                        }
                    }
                };
            }
            else
            {
                // The same unable option is built again here, so any change to it has to be made
                // in both branches.
                MessageOptions = new List<MessageOption>
                {
                    new PredefinedMessageOption($"Approved, maintain {SpokenFilledRequest}",
                        "Approved",
                        ProceduresFullString + SpokenSayMaintainAlt),
                    new MessageOption()
                    {
                        Payload = Unable,
                        Category = OptionCategory.Negative,
                        Label = "I'm afraid not.",
                        OutputMessage = $"{SpokenCallsign}, {AppState.Instance.LocalizationManager.GetString("OttoPublish")}",
                        ValidOutput = new[]
                        {
                            "Unable",
                            ProceduresFullString + "Unable",
                            ""
                        }
                    }
                };
            }
        }

        public override void Sending()
        {
            // The profile's Name falls back to Username. The line always addresses "center", even
            // though the metadata also lists Approach and Departure.
            var profile = (PlayerProfile)AppState.Instance.LoggedInAccount.Profile;

            FrmGroupsChat.Current.SendOutputMessage($"{profile.Name ?? profile.Username}, center, request approved, {Callsign}.");
        }
    }
}
