
/*
 * Wait action that forwards its timeout to WaitScriptAction's constructor; its Start override
 * performs no work.
 */
namespace Alvatec.InfiniteRunway
{
    public class InformationBubbleEmptyAction : WaitScriptAction
    {
        private InformationBubble bubble;

        public InformationBubbleEmptyAction(float timeout)
            : base(timeout)
        {
        }

        public override void Start()
        {
        }
    }
} 
