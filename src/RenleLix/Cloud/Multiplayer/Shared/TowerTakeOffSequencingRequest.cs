/*
 * Offers the tower's departure-sequencing call: either a hold-short choice that opens the runway
 * list, or a fixed queue position from Number 2 to Number 8. ToString speaks whichever one was
 * picked.
 */
using System.Collections.Generic;
using System.Linq;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerTakeOffSequencingRequest : ATCMessage
    {
        public const int Sequencing = 4;

        public TowerTakeOffSequencingRequest()
        {
            Label = "Departure Sequencing...";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            var runwayOptions = ATCUtilities.GetRunwayOptions(Emitter as ATCEntity);
            var options = new List<MessageOption>
            {
                new MessageOption { Label="Hold short", Children=runwayOptions },
                new MessageOption { Label="Number 2" },
                new MessageOption { Label="Number 3" },
                new MessageOption { Label="Number 4" },
                new MessageOption { Label="Number 5" },
                new MessageOption { Label="Number 6" },
                new MessageOption { Label="Number 7" },
                new MessageOption { Label="Number 8" }
            };
            MessageOptions.AddRange(options);
        }

        public override string ToString(bool synth)
        {
            var departureString = SelectedOptions.First();
            // The branch depends on the exact label text "Hold short"; renaming that label in
            // UpdateMessageOptions sends hold-short picks down the position branch.
            if (departureString.Label == "Hold short")
            {
                // Only the hold-short option has runway children, so only this branch reads a
                // second selection.
                var runwayOption = SelectedOptions[1];
                var heldishore = string.Format("{0}, hold short of {1}", Receiver.ToString(synth), runwayOption.ToString(synth));
                return heldishore;
            }
            else
            {
                // The position option is formatted with its plain ToString, whatever synth is.
                var pegaship = string.Format("{0}, you're {1} for departure", Receiver.ToString(synth), departureString);
                return pegaship;
            }

        }
    }
}
