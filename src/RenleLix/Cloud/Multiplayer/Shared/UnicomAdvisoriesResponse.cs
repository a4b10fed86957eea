/*
 * Lets the Unicom side answer an advisories request with the runway and traffic hand in use. The
 * left and right choices are passed to GetRunwayOptions together with the receiver.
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
    public class UnicomAdvisoriesResponse : ATCMessage
    {
        public UnicomAdvisoriesResponse()
        {
            Label = "Send Traffic Advisories";
        }

        public override void UpdateMessageOptions()
        {
            var handInitial = new List<MessageOption>
            {
                new MessageOption { Label = "Left Traffic", Code = PatternHand.Left.ToString() },
                new MessageOption { Label = "Right Traffic", Code = PatternHand.Right.ToString() },
            };

            var handRequired = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity, handInitial);
            MessageOptions.AddRange(handRequired);
        }

        public override string ToString(bool synth)
        {
            // Prints the first selection after "is using" and the second after the comma, so at
            // least two selections are needed.
            return $"{Receiver.ToString(synth)} is using {SelectedOptions[0].ToString(synth)}, {SelectedOptions[1].ToString(synth)}";
        }
    }
}
