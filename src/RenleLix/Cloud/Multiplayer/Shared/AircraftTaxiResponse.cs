/*
 * Aircraft readback of a Ground taxi clearance. Sending copies the route path items from the
 * parent GroundTaxiResponse before the base send. ToString reads that route back through
 * GroundTaxiResponse.GetTaxiString, and falls back to the first parent option when there is no
 * path.
 */
using System.Runtime.Serialization;
using RenleLix.Cloud.Models.DataTransfer;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [DataContract]
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class AircraftTaxiResponse : ATCMessage
    {
        [ProtoMember(1)] public TaxiwayPathItem[] PathItems { get; set; }

        public AircraftTaxiResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(GroundTaxiResponse));
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }

        public override void Sending()
        {
            // Parent path items are copied only when present. Otherwise PathItems stays null and
            // the fallback text is used.
            var response = ParentMessage as GroundTaxiResponse;

            if (response.PathItems != null)
            {
                PathItems = response.PathItems;
            }

            base.Sending();
        }

        public override string ToString(bool synth)
        {
            if (PathItems != null)
            {
                return GroundTaxiResponse.GetTaxiString(Emitter, Receiver, PathItems, synth);
            }
            else
            {
                return $"Taxiing to {ParentMessageOptions[0].ToString(synth)}, {Emitter.ToString(synth)}";
            }
        }

        public override bool IsAcknowledge => true;
    }
}
