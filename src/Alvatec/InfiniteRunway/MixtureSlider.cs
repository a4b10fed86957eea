/*
 * A Slider subclass that overrides the whole-control render and the separate track and thumb
 * render hooks, so each part can be drawn in its own way.
 */
using Alvatec.Framework;
using Alvatec.Framework.Input;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class MixtureSlider : Slider
    {
        public override void Render(RenderingContext context)
        {
        }

        protected override void RenderTrack(RenderingContext context)
        {
        }

        protected override void RenderThumb(RenderingContext context)
        {
        }
    }
}
