/*
 * Tower-entity message with Public visibility that keeps base option building and declares integer
 * codes for pattern instructions.
 */
namespace Alvatec.InfiniteRunway.ATC
{
    /// <summary>
    /// Pattern Instruction Request - Sent by Tower to Aircraft to Indicate further instructions in Downwind-Base-Final Sequence
    /// </summary>
    [MessageMetadata(ATCEntityType.Tower)]
    public class PatternInstructionRequest : ATCMessage
    {
        /// <summary>
        /// Codes run from 0 to 8 with no gaps or duplicates; Sequencing shares the value 4 with the
        /// Sequencing constants of TowerSequencingRequest and TowerTakeOffSequencingRequest.
        /// </summary>
        public const int ExtendDownwind = 0;
        public const int TurnBase = 1;
        public const int CallYourBase = 2;
        public const int ContinueInboud = 3;
        public const int Sequencing = 4;
        public const int DescentToPatternAltitude = 5;
        public const int ExtendUpwind = 6;
        public const int CancelLandingClearance = 7;
        public const int TurnCrosswind = 8;

        public PatternInstructionRequest() : base()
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
