/*
 * Placed model item with orientation, scale, animation states and model names. Scale starts at 1
 * instead of the float default of 0, and only this assembly can assign Scale, Animations or
 * ModelRefName.
 */
using Alvatec.Framework;
using Alvatec.Framework.Utils;

namespace Alvatec.InfiniteRunway
{
    public class SceneryManagerModelItem : SceneryManagerItemBase
    {
        [PropertyName("Orientation", "", 3)]
        [PropertySettings(0, 360, 0.1f)]
        public float Orientation { get; set; }

        [PropertyName("Scale", "", 3)]
        [PropertySettings(0.1f, 10.0f, 0.1f)]
        public float Scale { get; internal set; } = 1;

        [PropertyName("Animations", "", 1)]
        public AnimationState[] Animations { get; internal set; }

        public string ModelName { get; set; }
        public string ModelRefName { get; internal set; }
    }
}
