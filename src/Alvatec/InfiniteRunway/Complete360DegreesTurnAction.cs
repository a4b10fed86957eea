using Alvatec.Scripting;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// This script action will request the player to complete a full turn
    /// against himself, in a clockwise or counter-clockwise direction.
    /// </summary>
    public class Complete360DegreesTurnAction : TutorialScriptActionBase
    {
        /// <summary>
        /// Whether the turn heading segment 1
        /// (between 0 and 90 degrees) has been completed.
        /// </summary>
        protected bool Heading1Completed;

        /// <summary>
        /// Whether the turn heading segment 2
        /// (between 89 and 359 degrees) has been completed.
        /// </summary>
        protected bool Heading2Completed;

        /// <summary>
        /// Initializes a new instance of the <see cref="Complete360DegreesTurnAction"/> class.
        /// </summary>
        public Complete360DegreesTurnAction()
        {
        }

        private void AddInformationBubble(ScriptAction action, float dt)
        {
        }
    }
}
