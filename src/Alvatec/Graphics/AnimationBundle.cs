using System;
using Alvatec.Framework;

namespace Alvatec.Graphics
{
    /// <summary>
    /// The animation of a group of a model's nodes, posed by the model's animation player; it runs
    /// TimeMultiplier times as fast as the clip.
    /// </summary>
    public class AnimationBundle
    {
        private readonly RigidAnimationPlayer player;
        private readonly int[] bones;

        public float TimeMultiplier { get; set; } = 1;

        public AnimationBundle(RigidAnimationPlayer player, string[] nodes)
        {
            this.player = player;
            bones = Array.ConvertAll(nodes ?? Array.Empty<string>(), player.GetBoneIndex);
        }
    }
}
