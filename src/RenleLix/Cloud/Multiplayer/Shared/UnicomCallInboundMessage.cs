/*
 * Announces an inbound aircraft to Unicom with its position, intended landing type, runway and
 * pattern. UpdatePosition fills AirplanePosition from GetAirplanePositioning both when the options
 * are built and again in Sending. Because the property is a ProtoMember, the text that goes out is
 * the one taken at send time.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    [ProtoContract]
    public class UnicomCallInboundMessage : ATCMessage
    {
        [ProtoMember(1)] public string AirplanePosition { get; set; }

        public UnicomCallInboundMessage()
        {
            Label = "Announce Inbound";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        public override void UpdateMessageOptions()
        {
            
            var pattern = new List<MessageOption>
            {
                new MessageOption { Label = "Left Traffic", Code = PatternHand.Left.ToString() },
                new MessageOption { Label = "Right Traffic", Code = PatternHand.Right.ToString() },
                new MessageOption { Label = "Straight In" }
            };

            var runwayOptions = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity, pattern);

            // Both landing types share the same runwayOptions list as their Children, so they
            // offer identical runway and pattern choices.
            var options = new List<MessageOption>
            {
                new MessageOption { Label = "Touch and Goes", Children = runwayOptions, Code = LandingType.Option.ToString() },
                new MessageOption { Label = "Landing", Children = runwayOptions, Code = LandingType.Landing.ToString() }
                
            };

            UpdatePosition();

            MessageOptions.AddRange(options);
        }

        public override void Sending()
        {
            UpdatePosition();
            base.Sending();
        }

        private void UpdatePosition()
        {
            AirplanePosition = ATCUtilities.GetAirplanePositioning(Receiver as ATCEntity);
        }

        public override string ToString(bool synthesizable)
        {
            // Reads selection 0 as the landing type, selection 2 as the pattern and selection 1
            // after "for", following the order in which the nested choices are taken. Fewer than
            // three selections cannot be formatted.
            var result = $"{Receiver.ToString(synthesizable)}, {Emitter.ToString(synthesizable)} is {AirplanePosition}, inbound for {SelectedOptions[0].ToString(synthesizable)}, will make {SelectedOptions[2].ToString(synthesizable)} for {SelectedOptions[1].ToString(synthesizable)}";
            return result;
        }
    }
}
