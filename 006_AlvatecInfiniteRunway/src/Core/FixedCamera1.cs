using System;
using System.Diagnostics;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// Camera at a fixed spot that uses automatic field of view. A PID controller and a table
    /// interpolator shape its motion.
    /// </summary>
    public class FixedCamera1 : AutoFovCamera
    {
        #region Fields

        private Stopwatch _watch;
        private PIDController controller;
        private TableInterpolator nearInterpolator;
        private string name;
        /// <summary>
        /// Distance that triggers a reset of the camera position.
        /// </summary>
        private double resetDistance;

        /// <summary>
        /// The setter is empty, so the name field does not change through it.
        /// </summary>
        public string Name { set { } }

        #endregion

        #region Constructors

        /// <summary>
        /// The offset argument is not used here; only the name goes to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FixedCamera1(string name, Vector3D offset) : base(name) {}

        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Create() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Instance_OnTapped(object sender, EventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Destroy() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Deactivate() {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Activate() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ForceImmediateCameraUpdate() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(double dt) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCameraPosition() { }

        #endregion

    }
}
