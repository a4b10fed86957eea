/*
 * Lets an airborne pilot ask the tower for a different runway. The options are the receiver's
 * runways, each tagged CurrentRunway, and the readback names the first selected option.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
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
            var options = ATCUtilities.GetRunwayOptions(Receiver as ATCEntity);
            foreach (var option in options)
            {
                option.MessageGroup = EntityState.CurrentRunway;
            }

            // Clearing first keeps the list to just the runways, even if this method runs more
            // than once on the same message.
            MessageOptions.Clear();
            MessageOptions.AddRange(options);
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Airborne; }
        }

        public override string ToString(bool synth)
        {
            return $"{Emitter.ToString(synth)}, requesting change to {SelectedOptions[0].ToString(synth)}";
        }
    }
}
