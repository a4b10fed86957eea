/*
 * Builds a camera from a name, and optionally a forced animation index, then runs Create from the
 * constructor. Each named constructor stores its arguments before calling Create, so Create can
 * read them. The parameterless constructor skips Create and leaves the fields at their defaults.
 */
using System;
using LibNoise;
using LibNoise.Xna.Generator;
using LibNoise.Xna.Operator;
using Microsoft.Xna.Framework;

using Alvatec.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Camera that plays animated scenic shots. It uses Perlin noise for turbulence and switches
    /// views by altitude and heading.
    /// </summary>
    public class ScenicCamera : CameraBase
    {
        #region Fields

        private class AnimationParams
        {
            /// <summary>
            /// The setter is empty, so a value assigned to AnimationDuration is not kept.
            /// </summary>
            public double AnimationDuration { set { } }
            public double startFovOffset;
            public double endFovOffset;

            private double maxAnimationFrames;
        }

        private string name;
        private double animationTime;
        /// <summary>
        /// Separate from animationTime; it counts time for this camera alone.
        /// </summary>
        private double time; // camera local time
        private int currentAnimationIndex;
        private AnimationParams currentAnimation;
        private AnimationParams[] animations;
        /// <summary>
        /// Stays 0 unless the two-argument constructor sets it.
        /// </summary>
        private int forcedAnimationIndex;

        private double switchAltitude;
        private double switchHeading;

        private double targetAltitude;
        private double currentaltitude;

        private Perlin turbulencePerlin;

        private bool goingUp;

        private bool EaseInOut = false;
        Random r;

        #endregion

        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScenicCamera(string name)
        {
            this.name = name;
            // Create runs after the name is stored, so Create already sees the name.
            Create();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScenicCamera(string name, int forcedAnimationIndex)
        {
            this.name = name;
            this.forcedAnimationIndex = forcedAnimationIndex;
            // Both fields are set before Create, so Create sees the forced index as well as the
            // name.
            Create();
        }

        /// <summary>
        /// Leaves name null and forcedAnimationIndex 0, and does not call Create, unlike the other
        /// two constructors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ScenicCamera() { }

        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Activate() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Deactivate() {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateAnimations() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Create() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(double dt) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SwitchCamera() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCurrentAnimation() { }

        #endregion

    }
}
