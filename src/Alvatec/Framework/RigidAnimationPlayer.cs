/*
 * Poses a model's bones from animation clip keyframes picked by a fraction of the clip, either
 * writing them into its own bone matrix array or handing them to an attached skeleton.
 * SetAnimationPercent, or SetAnimationTime which turns seconds into a fraction, chooses the
 * keyframe and SetKeyframe stores its local transform. UpdateTransforms then walks the bones in
 * index order, turning local transforms into absolute ones by multiplying each by its parent's
 * result.
 */
namespace Alvatec.Framework
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
    
    public class RigidAnimationPlayer : ModelAnimationPlayerBase
    {
        public float AnimationPercent { get; set; }

        /// <summary>
        /// When set, the player poses this skeleton's bones instead of its own transforms.
        /// </summary>
        public Skeleton skeleton;

        /// <summary>
        /// Interpolated clips carry packed keyframes that the skeleton blends by time.
        /// </summary>
        private bool interpolated;

        public Model Model
        {
            get { return this.model; }
        }

        public RigidAnimationPlayer(Model model, Skeleton skeleton, bool interpolated)
            : this(model.Bones.Count, model)
        {
            this.skeleton = skeleton;
            this.interpolated = interpolated;
        }

        /// <summary>
        /// The player is driven by percentages, so the rate and start time leave the clip as StartClip sets it.
        /// </summary>
        public void StartClip(ModelAnimationClip clip, float playbackRate, TimeSpan startTime)
        {
            StartClip(clip);
        }

        /// <summary>
        /// Both arrays hold one matrix per bone; the absolute rest pose is captured once here and
        /// reused by InitClip and for bones marked at zero.
        /// </summary>
        public RigidAnimationPlayer(int count, Model model)
            : base(model)
        {
            if (count <= 0)
            {
                throw new Exception("Bad arguments to model animation player");
            }

            boneTransforms = new Matrix[count];
            modelAbsoluteBoneTransforms = new Matrix[count];
            model.CopyAbsoluteBoneTransformsTo(modelAbsoluteBoneTransforms);
        }

        /// <summary>
        /// Linear search by name; the first matching bone wins and -1 means no bone has that name.
        /// </summary>
        public int GetBoneIndex(string boneName)
        {
            var bone = this.model.Bones.Where(x => x.Name == boneName).FirstOrDefault();
            if (bone != null)
            {
                return bone.Index;
            }

            return -1;
        }

        protected override void InitClip()
        {
            for (int bone = 0; bone < boneTransforms.Length; bone++)
            {
                boneTransforms[bone] = modelAbsoluteBoneTransforms[bone];
            }
        }

        protected override void SetKeyframe(ModelKeyframe keyframe)
        {
            boneTransforms[keyframe.Bone] = keyframe.Transform;
            // Interpolated skeletons are posed by time in SetAnimationPercent instead, so only
            // discrete keyframes are forwarded here.
            if (skeleton != null && !interpolated)
            {
                skeleton.SetTransform(keyframe);
            }
        }

        public override void SetAnimationPercent(int bone, float percent)
        {
            if (CurrentClip == null) { return; }

            var animation = GetAnimationForBone(bone);
            if (animation == null) { return; }
            
            if (percent > 1f)
            {
                percent = 1f;
            }

            if (percent < 0f)
            {
                percent = 0f;
            }
            
            this.AnimationPercent = percent;
            // Maps the fraction to the nearest keyframe index: with 11 keyframes, 0.34 gives
            // Round(3.4) = 3. Math.Round rounds halves to even, so with 5 keyframes 0.625 gives
            // 2.5 and picks frame 2.
            int newframe =
  			    (int)Math.Round((double)(animation.KeyFrames.Count - 1) * percent);  


            var keyFrame = animation.KeyFrames[newframe];
            // A skeleton takes over posing and the bone array is left untouched; interpolated
            // clips get a time instead, so 0.5 of a 2 second clip gives 1 second.
            if (skeleton != null)
            {
                if (interpolated)
                {
                    skeleton.SetAnimationTime(animation, percent * (float)animation.Duration.TotalSeconds);
                }
                else
                {
                    skeleton.SetTransform(keyFrame);
                }
                return;
            }
            // At exactly zero the keyframe is not applied; the bone is marked so the next
            // UpdateTransforms uses its absolute rest transform.
            if (percent == 0f )
            {
                if (!this.BonesAtZeroAnim.ContainsKey(keyFrame.Bone))
                {
                    this.BonesAtZeroAnim.Add(keyFrame.Bone, keyFrame.Bone);
                }

                return;
            }

            this.SetKeyframe(keyFrame);
        }  

		public void SetAnimationTime(int bone, double timeInSeconds)
		{
            var animation = GetAnimationForBone(bone);
            if (animation == null) { return; }

            // For a 3 second clip, 1.5 seconds gives 0.5; times past the clip end are clamped to 1
            // by SetAnimationPercent.
            double percentage = timeInSeconds / animation.Duration.TotalSeconds;
			this.SetAnimationPercent(bone, (float)percentage);
		}             

        /// <summary>
        /// Used as a set of bone indices, with key and value the same, that lasts only until
        /// UpdateTransforms clears it.
        /// </summary>
        private Dictionary<int, int> BonesAtZeroAnim = new Dictionary<int, int>();
        public override void UpdateTransforms()
        {
            var modelBones = this.model.Bones;
            int boneCount = modelBones.Count;
            // Parents are read from boneTransforms as already updated in this pass, so each parent
            // needs a lower index than its children.
            for (int i = 0; i < boneCount; i++)
            {
                var bone = modelBones[i];

                if (bone.Parent == null)
                {
                    this.boneTransforms[i] = bone.Transform;
                    continue;
                }

                if (this.BonesAtZeroAnim.ContainsKey(bone.Index))
                {
                    this.boneTransforms[bone.Index] = this.modelAbsoluteBoneTransforms[bone.Index];
                    continue;
                }

                // Bones the clip does not animate combine the model's own local transform with the
                // parent's absolute one.
                if (!this.keyframesByBoneID.ContainsKey(bone.Index))
                {
                    var parentIndex = bone.Parent.Index;
                    var transform = bone.Transform;
                    Matrix.Multiply(ref transform, ref this.boneTransforms[parentIndex], out this.boneTransforms[i]);
                    continue;
                }

                var localParentIndex = bone.Parent.Index;
                // The entry still holds the local keyframe transform from SetKeyframe and is
                // overwritten with the absolute result, so a keyframe must be set again before the
                // next call.
                var localBoneTransform = this.boneTransforms[i];
                Matrix.Multiply(ref localBoneTransform, ref this.boneTransforms[localParentIndex], out this.boneTransforms[i]);
            }

            this.BonesAtZeroAnim.Clear();
        }

        private Matrix[] boneTransforms;
        private Matrix[] modelAbsoluteBoneTransforms;

        public Matrix[] GetBoneTransforms()
        {
            return this.boneTransforms;
        }
    }
}
