using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    /// <summary>
    /// Plays one animation clip of a model: the clip's bone animations are kept by bone index, and
    /// a subclass poses the bones from their keyframes.
    /// </summary>
    public abstract class ModelAnimationPlayerBase
    {
        protected Model model;
        protected Dictionary<int, BoneAnimation> keyframesByBoneID = new Dictionary<int, BoneAnimation>();

        protected ModelAnimationPlayerBase()
        {
        }

        protected ModelAnimationPlayerBase(Model model)
        {
            this.model = model;
        }

        public ModelAnimationClip CurrentClip { get; private set; }

        /// <summary>
        /// Makes the clip current and poses each animated bone at its first keyframe.
        /// </summary>
        public void StartClip(ModelAnimationClip clip)
        {
            CurrentClip = clip;
            keyframesByBoneID.Clear();
            InitClip();
            foreach (BoneAnimation animation in clip.BoneAnimations)
            {
                keyframesByBoneID[animation.BoneID] = animation;
                if (animation.KeyFrames.Count > 0)
                {
                    SetKeyframe(animation.KeyFrames[0]);
                }
            }
        }

        /// <summary>
        /// The current clip's animation of that bone, or null when the bone is not animated.
        /// </summary>
        public BoneAnimation GetAnimationForBone(int bone)
        {
            BoneAnimation animation;
            return keyframesByBoneID.TryGetValue(bone, out animation) ? animation : null;
        }

        /// <summary>
        /// Poses the bone at the keyframe nearest to that fraction (0..1) of its animation.
        /// </summary>
        public virtual void SetAnimationPercent(int bone, float percent)
        {
            BoneAnimation animation = GetAnimationForBone(bone);
            if (animation == null || animation.KeyFrames.Count == 0)
            {
                return;
            }
            int frame = (int)Math.Round((animation.KeyFrames.Count - 1) * MathHelper.Clamp(percent, 0f, 1f));
            SetKeyframe(animation.KeyFrames[frame]);
        }

        public virtual void UpdateTransforms()
        {
        }

        protected abstract void InitClip();

        protected abstract void SetKeyframe(ModelKeyframe keyframe);
    }
}
