/*
 * Tower-entity message with Public visibility and base option building; its Sequencing code equals
 * PatternInstructionRequest.Sequencing, which is 4.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    [MessageMetadata(ATCEntityType.Tower)]
    public class TowerSequencingRequest : ATCMessage
    {
        public const int Sequencing = 4;

        public TowerSequencingRequest() : base()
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
