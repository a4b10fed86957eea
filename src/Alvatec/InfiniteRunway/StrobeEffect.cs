/*
 * Strobe-light script that keeps the target mesh and a private clone of the given BasicEffect. The
 * constructor does not put the clone on the mesh parts; BeaconEffect's constructor shows how that
 * is done.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public class StrobeEffect : ObjectScript
    {
        protected ModelMesh mesh;
        protected BasicEffect effect;
        protected TableInterpolator interpolator;
        protected TableInterpolator distanceInterpolator;
        protected TableInterpolator atmosphereColorInterpolator;
        protected TableInterpolator fovInterpolator;
        protected RenderingParameters parameters;
        protected float time;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public StrobeEffect(BasicEffect effect, ModelMesh mesh)
        {
            this.mesh = mesh;
            // Clone makes a separate effect instance, so edits to this.effect leave the effect
            // passed in unchanged.
            this.effect = (BasicEffect)effect.Clone();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Update(float dt)
        {
        }
    }
}
