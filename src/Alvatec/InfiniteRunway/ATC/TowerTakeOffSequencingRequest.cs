/*
 * Tower-entity message with Public visibility and base option building; its Sequencing code is 4,
 * as in TowerSequencingRequest and PatternInstructionRequest.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerTakeOffSequencingRequest : ATCMessage
    {
        public const int Sequencing = 4;

        public TowerTakeOffSequencingRequest() : base()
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
