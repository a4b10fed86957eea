using Alvatec.Common;

namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Ground Message Request for miscelleanous message.
    /// </summary>
    [MessageMetadata(ATCEntityType.Ground)]
    public class GroundMiscMessageRequest: MiscMessageRequest
    {
        /// <summary>
        /// Adds nothing to the base options.
        /// </summary>
        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
