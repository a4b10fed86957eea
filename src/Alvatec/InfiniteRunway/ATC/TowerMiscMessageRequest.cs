/*
 * Tower-tagged MiscMessageRequest that adds nothing beyond the base option building.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerMiscMessageRequest : MiscMessageRequest
    {
        public TowerMiscMessageRequest() : base()
        {

        }

        public override void UpdateMessageOptions()
        {
            base.UpdateMessageOptions();
        }
    }
}
