namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Tower request to an aircraft to Hold Short of a Specified Runway
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerHoldShortRequest : ATCMessage
    {
        /// <summary>
        /// Hold-short instruction for a named runway, visible to all.
        /// </summary>
        public TowerHoldShortRequest() : base()
        {

        }

        public override MessageVisibilitySelection Visibility
        {
            get { return MessageVisibilitySelection.Public; }
        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
