/*
 * Builds the tower's instruction cancelling a grounded aircraft's takeoff clearance, offering a
 * single Confirm? option.
 */
using ProtoBuf;

namespace RenleLix.Cloud.Multiplayer.Shared
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerCancelTakeoffClearanceRequest : ATCMessage
    {
        public TowerCancelTakeoffClearanceRequest()
        {
            Label = "Cancel Takeoff Clearance";
        }

        public override MessageVisibilitySelection Visibility => MessageVisibilitySelection.Ground;

        public override void UpdateMessageOptions()
        {
            MessageOptions.Add(new MessageOption
            {
                Label = "Confirm?"
            });
        }

        /// <summary>
        /// The sentence is fixed apart from the receiver; the selected option does not change it.
        /// </summary>
        public override string ToString(bool synth)
        {
            var hold = string.Empty;
            var action = SelectedOptions[0];
            return $"{Receiver.ToString(synth)}, cancel takeoff clearance, hold position";
        }
    }
}
