/*
 * Tower-entity message with no serialisation attributes that reports Public visibility and leaves
 * option building to ATCMessage.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Tower Request to Cancel Takeoff Clearance
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerCancelTakeoffClearanceRequest : ATCMessage
    {
        public TowerCancelTakeoffClearanceRequest() : base()
        {

        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }

        /// <summary>
        /// Only forwards to the base.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
