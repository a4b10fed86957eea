/*
 * Aircraft request to Ground or Tower for permission to cross a runway, offered in the ground
 * message set. The runway list comes from the facility being called, and the first selection names
 * the runway in the text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground, ATCEntityType.Tower)]
    public class AircraftCrossingRequest : ATCMessage
    {
        public AircraftCrossingRequest()
        {
            Label = "Request Runway Crossing";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            // Receiver is cast to ATCEntity, so the runways offered are those of the controller
            // being called, not the aircraft's.
            var crossableRunways = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);

            foreach (var opt in crossableRunways)
            {
                opt.MessageGroup = EntityState.RunwayCrossingRequest;
            }

            MessageOptions.AddRange(crossableRunways);

            base.UpdateMessageOptions();
        }

        public override string ToString(bool synth)
        {
            return $"{Emitter.ToString(synth)}, request permission to cross {SelectedOptions[0].ToString(synth)}";
        }
    }
}
