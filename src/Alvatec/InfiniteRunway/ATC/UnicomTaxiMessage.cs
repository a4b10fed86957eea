/*
 * Builds the Unicom taxi call: it offers each runway end as a single final choice with no
 * children. ToString then reads that one selection at index 0.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway.ATC
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Unicom)]
    public class UnicomTaxiMessage: ATCMessage
    {
        public UnicomTaxiMessage()
        {
            Label = "Taxi";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            var runwayOptions= ATCUtilities.GetRunwayOptions(Receiver as ATCEntity,null);
            MessageOptions.AddRange(runwayOptions);
        }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)}, taxiing to {SelectedOptions[0].ToString(synth)}";
        }
    }


}
