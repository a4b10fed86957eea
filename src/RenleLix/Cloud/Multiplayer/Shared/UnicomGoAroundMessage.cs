/*
 * Reports a go-around to Unicom; it overrides no option building, and ToString names only the
 * receiver and the emitter.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    [ProtoContract]
    public class UnicomGoAroundMessage : ATCMessage
    {
        
        public UnicomGoAroundMessage()
        {
            Label = "Go around";

        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Airborne;

        public override string ToString(bool synth)
        {
            return string.Format("{0}, {1}, going around", Receiver.ToString(synth), Emitter.ToString(synth));
        }
    }
}
