/*
 * Models the pilot's readback of a tower request to circle for spacing. The first parent option is
 * lowercased and followed by 360, and the synthesizable form writes that number as "3 60" instead
 * of "360".
 */
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    [ProtoContract]
    public class AircraftCircleForSpacingResponse : ATCMessage
    {
        public AircraftCircleForSpacingResponse()
        {
            Label = "Reply";
            ParentMessages.Add(typeof(TowerRequestCircleForSpacingRequest));
        }

        public override string ToString(bool synth)
        {
            return $"Making a {ParentMessageOptions[0].ToString(synth).ToLower()} {(synth ? "3 60" : "360")}, {Emitter.ToString(synth)}";
        }

        public override bool IsAcknowledge
        {
            get
            {
                return true;
            }
        }
    }
}
