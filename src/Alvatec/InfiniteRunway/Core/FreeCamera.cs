/*
 * A camera the base names "Free", holding the state for touch-driven motion: tracked fingers,
 * rotation angles with their targets, a field of view kept between MinFov and MaxFov with its
 * target, and motion multipliers with theirs. Its overrides, touch handlers and helpers shown here
 * return without changing any of that state. Values reach it through field initialisers, the
 * LocalPosition setter and classes built on this one.
 */
using System;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

using System.Runtime.CompilerServices;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace Alvatec.InfiniteRunway.Core
{
    public class FreeCamera: AutoFovCamera
    {
        #region Fields

        /// <summary>
        /// One touch point: the ID it is matched by and whether it is down.
        /// </summary>
        private class FingerInfo
        {
            public int ID;
            public int LastUpdate { get => lastUpdate; internal set { } }
            public bool IsDown;

            private int lastUpdate;
        }

        private double cameraMotionSpeed;
        private double cameraRotationSpeed;
        private bool airplaneRelative;
        private bool fingersInitialized;
        private bool buttonPressed;
        private int previousScrollWheelOffset;

        private float xDelta;
        private float yDelta;
        private float yAngle;
        private float xAngle;
        private float targetXAngle;
        private float targetYAngle;
        private double targetFov;
        private Vector3D targetLocalPosition;
        /// <summary>
        /// Write-only; the value is stored in targetLocalPosition.
        /// </summary>
        public Vector3D LocalPosition {
            set => targetLocalPosition = value; 
        }
        private double motionMultX;
        private double motionMultY;
        private double targetMotionMultX;
        private double targetMotionMultY;
        /// <summary>
        /// Bounds for the field of view, written as float literals and widened to double: 1 and
        /// 120.
        /// </summary>
        private double MinFov = 1.0f;
        private double MaxFov = 120.0f;
        private float initialPitchValue;
        private bool rotationInProgress;
        private double targetPitch;
        private double targetYaw;
        private double speed;
        private string cameraName;

        public string CameraName { set { } }
        /// <summary>
        /// Protected, so classes built on this one can set whether motion is direct and whether the
        /// position is locked.
        /// </summary>
        protected bool directMotion;
        protected bool lockPosition;

        #endregion

        #region Constructors

        /// <summary>
        /// The base camera gets the name "Free".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FreeCamera(bool airplaneRelative = false) : base("Free") { }

        #endregion

        #region Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Create() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetDiscreetCameraPosition() { }

        /// <summary>
        /// Both parameters have defaults, so a call with none passes an altitude offset of zero and
        /// airportCamera false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void UpdateTransform(float altitudeOffset = 0f, bool airportCamera = false) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Activate() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Deactivate() { }

        private double initialAltitude;
        private bool eventsInitialized;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Instance_FingerDoubleTap(object sender, EventArgs e) { }

        private FingerInfo[] fingers;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleFingerReleased(object sender, TouchActionEventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleFingerPressed(object sender, TouchActionEventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleFingerMoved(object sender, TouchActionEventArgs e) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetFinger(int index) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseAllFingers() { }

        double bkpFov;

        /// <summary>
        /// Only the setter is overridden; reading TargetAircraft uses the inherited getter.
        /// </summary>
        public override AircraftBase TargetAircraft {
            set { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update(double dt) { }

        /// <summary>
        /// Anyone can read it; only code in the same assembly can set it.
        /// </summary>
        public bool OverridePosition { get; internal set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetTouchState() { }

        #endregion
    }
}
