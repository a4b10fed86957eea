/*
 * Holds one transform for a clip: InitClip resets it to identity and each SetKeyframe replaces it,
 * so GetCurrentTransform returns the latest keyframe's transform.
 */
namespace Alvatec.Framework
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
    
    public class RootAnimationPlayer : ModelAnimationPlayerBase
    {
        protected override void InitClip()
        {
            this.currentTransform = Matrix.Identity;
        }

        protected override void SetKeyframe(ModelKeyframe keyframe)
        {
            this.currentTransform = keyframe.Transform;
        }

        public Matrix GetCurrentTransform()
        {
            return this.currentTransform; 
        }

        private Matrix currentTransform;
    }
}
