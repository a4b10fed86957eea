/*
 * Entry-denial message that is always broadcast, whatever its target, and builds no reply options.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(new ATCEntityType[] { ATCEntityType.Tower, ATCEntityType.Center, ATCEntityType.Approach, ATCEntityType.Departure })]
    public class DenyEntryRequest : ATCMessage
    {

        public DenyEntryRequest()
            : base()
        {
        }

        // Returns a new Broadcast selection on each read, ignoring ToFacilityID and the base
        // setting.
        public override MessageVisibilitySelection Visibility
        {
            get
            {
                return new MessageVisibilitySelection(MessageVisibilities.Broadcast);
            }
        }

        public override void UpdateMessageOptions()
        {
        }
    }
}
