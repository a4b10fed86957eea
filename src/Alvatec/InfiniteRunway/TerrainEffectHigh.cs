#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using AlvatecFramework = Alvatec.Framework;
#endregion

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Adds no parameters of its own; it wraps a high-quality shader that uses the same parameter
	/// names as the medium one.
	/// </summary>
	public class TerrainEffectHigh : TerrainEffectMedium
	{
        /// <summary>
        /// Public constructor.
        /// </summary>
        ///
        /// <param name="source">The source effect.</param>
        public TerrainEffectHigh(Effect source)
            : base(source)
        {
        }
        /// <summary>
        /// Protected constructor for derived classes.
        /// </summary>
        ///
        /// <param name="cloneSource">The source of which to clone.</param>
        protected TerrainEffectHigh(TerrainEffectHigh cloneSource)
            : this((Effect)cloneSource)
        {
        }
        /// <summary>
        /// Creates a clone of the current TerrainEffectHigh instance.
        /// </summary>
        ///
        /// <returns>
        /// A TerrainEffectHigh instance that is a copy of the current instance.
        /// </returns>
        public override Effect Clone()
        {
            // Re-resolves the parameter handles against a copy of this effect.
            return new TerrainEffectHigh(this);
        }
        /// <summary>
        /// Updates the effect parameters before drawing.
        /// </summary>
        protected override bool OnApply()
        {        
            
            return base.OnApply();
            
        }
        
	}
}
