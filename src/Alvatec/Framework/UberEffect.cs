/*
 * Ties CommonEffect to the UBER feature layout. The current Features key selects the technique
 * both in Apply and whenever a pass is applied through OnApply.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public class UberEffect : CommonEffect
    {
        /// <summary>
        /// It is a field, so callers can set its properties in place.
        /// </summary>
        public UberFeatureCollection Features = default(UberFeatureCollection);

        public UberEffect(Effect source)
            : base(source)
		{
        }

        public void Apply(GraphicsDevice device)
        {
            this.Apply(device, UberFeatureCollection.Declaration, this.Features.Key);
        }

		protected override bool OnApply()
		{
            bool changed = SetTechnique(UberFeatureCollection.Declaration, this.Features.Key);
            
            if (!base.OnApply())
                return changed;

            return true;
        }
        
    }

    
}
