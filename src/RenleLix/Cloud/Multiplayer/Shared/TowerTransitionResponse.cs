/*
 * Approves a transition that an aircraft requested. The constructor links this message to
 * AircraftTransitionRequest as its parent, the altitude list is offered as the options, and
 * ToString reads the second selection as the altitude.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class TowerTransitionResponse : ATCMessage
    {
        public TowerTransitionResponse()
        {
            Label = "Respond to Transition";
            ParentMessages.Add(typeof(AircraftTransitionRequest));
        }

        public override void UpdateMessageOptions()
        {
            var altitudeOptions = ATCUtilities.GetAltitudeOptions();
            MessageOptions.AddRange(altitudeOptions);
        }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, transition approved at or above {SelectedOptions[1].ToString(synth)}";
        }
    }
}
