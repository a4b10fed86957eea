using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    /// <summary>
    /// What a model's content carries in Model.Tag: its animation clips by name and the bind pose
    /// of its bones.
    /// </summary>
    public class ModelData
    {
        public Dictionary<string, ModelAnimationClip> ModelAnimationClips { get; set; }
        public List<Matrix> BindPose { get; set; }
    }
}
