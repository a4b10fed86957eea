/*
 * Builds an airborne aircraft's transition request to the tower, carrying a position description
 * in AirplanePosition, which is serialized as protobuf member 1. The position is computed from the
 * receiver by ATCUtilities, once when the options are built and again just before sending. The
 * sent text therefore reflects the position at the moment of sending.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftTransitionRequest : ATCMessage
    {
        [ProtoMember(1)]
        public string AirplanePosition { get; set; }

        public AircraftTransitionRequest()
        {
            Label = "Request Transition";
        }

        public override void UpdateMessageOptions()
        {
            // A single Send option, whose code is LandingType.Option's integer value as text.
            MessageOptions.Add(new MessageOption
            {
                Label = "Send",
                Code = ((int)LandingType.Option).ToString()
            });

            UpdatePosition();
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

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)} is {AirplanePosition}, requesting transition";
        }
    }
}
