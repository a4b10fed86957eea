using System;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// The transform of one bone at one time of an animation clip.
    /// </summary>
    public class ModelKeyframe
    {
        public int Bone { get; private set; }
        public TimeSpan Time { get; private set; }
        public Matrix Transform { get; private set; }

        public ModelKeyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }
    }
}
