/*
 * Tells Unicom that the emitting aircraft has left all runways; it carries no options, and
 * ToString names only the receiver and the emitter.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Unicom)]
    [DataContract]
    [ProtoContract]
    public class UnicomClearOfRunwayMessage : ATCMessage
    {
        public UnicomClearOfRunwayMessage()
        {
            Label = "Clear of All Runways";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        /// <summary>
        /// Adds nothing, so ToString reads no selections.
        /// </summary>
        public override void UpdateMessageOptions()
        {
        }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, {Emitter.ToString(synth)} is clear of all runways";
        }
    }
}
