/*
 * Ground or Tower instruction telling an aircraft to continue taxiing, offered in the ground
 * message set. It is rendered as the receiver followed by "continue taxi", with the shortcut name
 * "Cont. Taxi".
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class GroundContinueTaxiRequest : ATCMessage
    {
        public GroundContinueTaxiRequest()
        {
            Label = "Continue Taxi";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, continue taxi";
        }

        public override string GetShortcutName()
        {
            return "Cont. Taxi";
        }
    }
}
