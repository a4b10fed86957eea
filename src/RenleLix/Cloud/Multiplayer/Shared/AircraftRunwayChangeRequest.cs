/*
 * Lets an airborne aircraft ask the tower for a different runway. The options are the receiver's
 * runways, retagged Unknown, and the sent text names the first selected option.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    [DataContract]
    [ProtoContract]
    public class AircraftRunwayChangeRequest : ATCMessage
    {
        public AircraftRunwayChangeRequest()
        {
            Label = "Request Runway Change";
        }

        public override void UpdateMessageOptions()
        {
            // Null is passed here, where other requests pass follow-on choices; ToString reads
            // only index 0.
            var staticOptions = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity, null);

            staticOptions.ForEach(x => x.MessageGroup = EntityState.Unknown);

            MessageOptions.AddRange(staticOptions);
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        public override string ToString(bool synth)
        {
            return $"{Emitter.ToString(synth)}, requesting change to {SelectedOptions[0].ToString(synth)}";
        }
    }
}
