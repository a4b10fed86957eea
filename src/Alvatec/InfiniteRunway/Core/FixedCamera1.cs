/*
 * Keeps a camera standing at a fixed world point, first set down at an offset in the aircraft's
 * frame, and turns it each frame to look at the aircraft. Create sets how far the aircraft may get
 * before the camera is set down again. Activate and ForceImmediateCameraUpdate set it down at
 * once, and Update does so whenever the aircraft is beyond that distance. cameraPositionD is the
 * state these methods share. Until Create runs resetDistance is zero, so Update would set the
 * camera down on every frame the aircraft is not exactly at it.
 */
using System;
using System.Diagnostics;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

namespace Alvatec.InfiniteRunway.Core
{
    public class FixedCamera1 : AutoFovCamera
    {
        #region Fields

        private Stopwatch _watch;
        private PIDController controller;
        private TableInterpolator nearInterpolator;
        private string name;
        /// <summary>
        /// Twice the offset's length, in the offset's units: an offset of (3, 4, 0) gives 10.
        /// </summary>
        private double resetDistance;
        /// <summary>
        /// Where the camera is set down, in the aircraft's frame.
        /// </summary>
        private Vector3D offset;

        public string Name { set { } }

        #endregion

        #region Constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FixedCamera1(string name, Vector3D offset) : base(name) {
            this.offset = offset;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The camera stays where it was set down until the aircraft is twice the offset away.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Create() {
            base.Create();
            resetDistance = 2 * offset.Length();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Instance_OnTapped(object sender, EventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Destroy() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Deactivate() {}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Activate() {
            base.Activate();
            // UpdateCameraPosition reads the aircraft's transform, so without an aircraft it is
            // skipped and the camera stays where it was.
            if (targetAircraft != null)
                UpdateCameraPosition();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ForceImmediateCameraUpdate() {
            UpdateCameraPosition();
        }

        /// <summary>
        /// Looks at the aircraft from where the camera stands, upright on the ground below it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(double dt) {
            if (targetAircraft == null)
                return;
            Vector3D aircraftPosition = targetAircraft.TransformationD.Translation;
            if (Vector3D.Distance(cameraPositionD, aircraftPosition) > resetDistance)
                UpdateCameraPosition();
            // The up vector is the ellipsoid's normal at the camera, so the picture stays level
            // with the ground below it; the height is not used.
            Geodesy.WorldToNormal(Ellipsoid.Default, ref cameraPositionD, out Vector3D up, out double height);
            SetViewMatrix(cameraPositionD, aircraftPosition, up);
            base.Update(dt);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateCameraPosition() {
            // The offset is a point in the aircraft's frame; the aircraft's world transform
            // carries it into world coordinates.
            cameraPositionD = Vector3D.Transform(offset, targetAircraft.TransformationD);
            // Passed by ref, so the capped elevation is written straight back into
            // cameraPositionD.
            CapCameraElevation(ref cameraPositionD);
        }

        #endregion

    }
}
