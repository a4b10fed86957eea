/*
 * Script action created with a timeout; InformationBubbleEmptyAction derives from it.
 */
using Alvatec.Scripting;

namespace Alvatec.InfiniteRunway
{
    public class WaitScriptAction : ScriptAction
    {
        public WaitScriptAction(float timeout)
        {
        }
    }
}
