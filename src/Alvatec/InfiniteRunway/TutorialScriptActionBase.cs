using System;
using Alvatec.Scripting;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// This class defines the base class for tutorial actions.
    /// Its purpose is to add a few features to built-in script actions :
    /// - Pre-validation and post-validation delegates, to check if it is relevant
    /// to activate an action. If not, it will be skipped.
    /// - Validation for value reached.
    /// </summary>
    public class TutorialScriptActionBase : ScriptAction
    {
        float valueReachedStartTime;
        float valueReachedTimeout;
        /// <summary>
        /// This is a public field, so any caller can replace it or set it to null. It receives the
        /// action itself, so the check can read that action's state.
        /// </summary>
        public Func<TutorialScriptActionBase, bool> ValidationFunction;

        public float ValueReachedStartTime
        {
            set { } 
        }

        public float ValueReachedTimeout
        {
            set { } 
        }

        public override void Update(float dt)
        {
        }

    }
}
