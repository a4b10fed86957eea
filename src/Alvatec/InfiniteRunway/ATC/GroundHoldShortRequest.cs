/*
 * Lets a ground controller tell an aircraft to hold short of a runway. The runway choices are
 * built for the emitter entity, tagged CurrentRunway, and the selected runway also supplies the
 * shortcut name.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.ATC
{
    [ProtoContract]
    [MessageMetadata(ATCEntityType.Ground)]
    public class GroundHoldShortRequest : ATCMessage
    {
        public GroundHoldShortRequest()
        {
            Label = "Hold short...";
        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Ground; }
        }

        public override void UpdateMessageOptions()
        {
            var options = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity);
            
            foreach (var option in options)
            {
                option.MessageGroup = EntityState.CurrentRunway;
            }

            MessageOptions.AddRange(options);
        }

        public override string ToString(bool synth)
        {
            return $"{Receiver.ToString(synth)}, hold short of {SelectedOptions[0].ToString(synth)}";
        }

        public override string GetShortcutName()
        {
            var option = SelectedOptions[0];
            // Uses the chosen runway's ShortcutText, giving "Hold Short" plus that text. With no
            // selection, the indexer throws.
            return $"Hold Short {option.ShortcutText}";
        }
    }
}
