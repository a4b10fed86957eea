using System;
using System.Collections.Generic;

namespace Alvatec.Framework
{
    /// <summary>
    /// The keyframes of one bone in an animation clip, in time order.
    /// </summary>
    public class BoneAnimation
    {
        public int BoneID { get; private set; }
        public TimeSpan Duration { get; private set; }
        public List<ModelKeyframe> KeyFrames { get; private set; }

        public BoneAnimation(int boneID, TimeSpan duration, List<ModelKeyframe> keyFrames)
        {
            BoneID = boneID;
            Duration = duration;
            KeyFrames = keyFrames;
        }
    }
}
