using System;
using System.Collections.Generic;

namespace Alvatec.Framework
{
    /// <summary>
    /// One animation of a model: its length and its keyframes in time order.
    /// </summary>
    public class ModelAnimationClip
    {
        public TimeSpan Duration { get; private set; }
        public List<ModelKeyframe> Keyframes { get; private set; }

        public ModelAnimationClip(TimeSpan duration, List<ModelKeyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }
    }
}
