/*
 * Defines an approach request message that carries the aircraft's position as text.
 * UpdateMessageOptions offers one positive predefined reply. Sending posts an approach call-up to
 * the group chat, built from the logged-in player's name, the callsign and that position.
 */
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract()]
    [MessageMetadata(ATCEntityType.Approach, ATCEntityType.Center, ATCEntityType.Departure)]
    public class AircraftApproachRequestEx2 : ATCMessage
    {
        [ProtoMember(1)]
        public string AirplanePosition { private get; set; }

        public override void UpdateMessageOptions()
        {
            MessageOptions = new List<MessageOption>
            {
                new PredefinedMessageOption("Fine, Vectors", "Vectors",
                    "Nice! Looking for vectors to final please.", OptionCategory.Positive, true)
            };
        }

        public override void Sending()
        {
            // The cast throws InvalidCastException if the logged-in profile is not a
            // PlayerProfile. Name falls back to Username when it is null: with Username "pilot1",
            // Callsign "N123" and position "10 miles north", the chat line is "pilot1, approach,
            // N123, 10 miles north.".
            var profile = (PlayerProfile)AppState.Instance.LoggedInAccount.Profile;
            string profileName = profile.Name ?? profile.Username;

            FrmGroupsChat.Current.SendOutputMessage($"{profileName}, approach, {Callsign}, {AirplanePosition}.");
        }
    }
}
