/*
 * Drives a pulsing beacon by changing the Alpha of a private clone of the given BasicEffect. The
 * constructor puts that clone on every part of the given mesh, so Update's Alpha change shows on
 * that mesh. Update advances a time counter that wraps at 360 and derives Alpha from a sine of it.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Alvatec.InfiniteRunway
{
    public class BeaconEffect : ObjectScript
    {
        protected BasicEffect effect;
        protected TableInterpolator interpolator;
        protected RenderingParameters parameters;
        protected float time;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BeaconEffect(BasicEffect effect, ModelMesh mesh)
        {
            // The clone gives this script its own effect, so Alpha changes here do not reach the
            // effect passed in.
            this.effect = (BasicEffect)effect.Clone();
            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                part.Effect = this.effect;
            }

            this.interpolator = new TableInterpolator(TableType.Interpolate1, 0, 0.5f, 1f, 4f, 0, 0, 0, 0.8f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Update(float dt)
        {
            this.time += dt;
            // The counter resets to 0, not to time − 360, so any overshoot past 360 is dropped.
            if (this.time >= 360)
            {
                this.time = 0;
            }

            // The sine repeats every 180 time units. Example: time 0 gives 1 − (0 + 1) = 0, time
            // 45 gives −1, and time 135 gives 1.
            this.effect.Alpha = 1f - ((float)Math.Sin(MathHelper.ToRadians(this.time) * 2f) + 1f);
        }
    }
}
