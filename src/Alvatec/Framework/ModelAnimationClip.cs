using System;
using System.Collections.Generic;

namespace Alvatec.Framework
{
    /// <summary>
    /// One animation of a model: its length and the keyframes of each animated bone.
    /// </summary>
    public class ModelAnimationClip
    {
        public TimeSpan Duration { get; private set; }
        public List<BoneAnimation> BoneAnimations { get; private set; }

        public ModelAnimationClip(TimeSpan duration, List<BoneAnimation> boneAnimations)
        {
            Duration = duration;
            BoneAnimations = boneAnimations;
        }
    }
}
