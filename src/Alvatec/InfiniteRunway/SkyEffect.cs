/*
 * Drives the shared sky shader, choosing its technique from the bit key in Features each time it
 * is applied.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public class SkyEffect : CommonEffect
    {
        public SkyEffectFeatureCollection Features;

        public SkyEffect(string name, Effect source) : base(name, source)
        { }

        public override void Apply(GraphicsDevice device)
        {
            Apply(device, Features.Key);
        }

        protected override bool OnApply()
        {
            // The technique is chosen before calling the base, so both always run and either one
            // can report a change.
            var techDirty = SetTechnique(Features.Key);

            return base.OnApply() || techDirty;
        }
    }
}
