/*
 * A camera mounted on an aircraft at the position and angles given by an aircraft camera
 * definition. Assigning a definition copies its position into target offsets and zeroes the
 * current offsets. Activate subscribes touch handlers and resets field of view, angles, shake
 * noise and the shake tables. Each Update eases the offsets, and the angles when the override is
 * on, toward their targets. It then builds a local rotation and translation and takes the
 * aircraft's transform before the base update. Losing the target aircraft clears the definition,
 * which makes Reset and Update return early.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Core.Utils;

using LibNoise.Xna;
using LibNoise.Xna.Generator;

namespace Alvatec.InfiniteRunway.Core
{
    public partial class OnboardSubCamera : CameraBase
    {
        double xDelta;
        double yDelta;

        /// <summary>
        /// Angles are passed to CreateFromYawPitchRoll as yaw = yAngle, pitch = xAngle, roll =
        /// zAngle.
        /// </summary>
        double xAngle;
        double yAngle;
        double zAngle;

        double previousXAngle;
        double previousYAngle;
        double previousZAngle;
        double shakeX;
        double shakeY;
        double shakeZ;
        /// <summary>
        /// When set, pinches are ignored, Reset takes the target angles, and Update eases the
        /// angles toward them.
        /// </summary>
        bool enableAngleOverride;
        double offsetVelocityX;
        double offsetVelocityY;
        double offsetVelocityZ;
        double angleVelocityX;
        double angleVelocityY;
        double angleVelocityZ;

        double defaultFov;

        /// <summary>
        /// Pinch distances: lastDiff is the previous event's distance, used to get the change per
        /// event.
        /// </summary>
        double currentDiff;
        double lastDiff;

        /// <summary>
        /// False until the first pinch event of a gesture records its baseline; PinchedCompleted
        /// clears it.
        /// </summary>
        bool firstPinch;

        /// <summary>
        /// Both are set in Reset and are negative whenever the default field of view is positive.
        /// </summary>
        double MinFov;
        double MaxFov;

        double targetFov;
        double targetXAngle;
        double targetYAngle;
        double targetZAngle;
        AircraftCameraDefinition cameraDefinition;

		/// <summary>
		/// Reset puts this at zero; the shake tables start from its value.
		/// </summary>
		double time;

        Perlin airShakeNoise;
        Perlin groundShakeNoise;
        double timeSinceLastNoiseUpdate;

        TableInterpolator airShakeInterpolator;
        TableInterpolator groundShakeInterpolator;

        /// <summary>
        /// Makes the next Update snap the offsets and angles instead of easing them.
        /// </summary>
        bool IsDirty;

        /// <summary>
        /// Activate calls SubscribeTouch and Destroy calls UnsubscribeTouch.
        /// </summary>
        partial void SubscribeTouch();

        partial void UnsubscribeTouch();

        public double gOffset;
        public double sideGOffset;

        public AircraftCameraDefinition CameraDefinition
        {
            get { return cameraDefinition; }
            set
            {
                // Events are raised only when a different reference is assigned. A null definition
                // keeps the previous targets but still zeroes the offsets.
                if (cameraDefinition != value)
                {
                    PropertyChanging("CameraDefinition");
                    cameraDefinition = value;
                    if (value != null)
                    {
                        defaultFov = value.DefaultFov;
                        TargetYOffset = value.Position.Y;
                        TargetXOffset = value.Position.X;
                        TargetZOffset = value.Position.Z;
                    }
                    // Current offsets restart at zero, so Update moves them toward the new
                    // targets.
                    XOffset = YOffset = ZOffset = 0;

                    OnPropertyChanged("CameraDefinition");
                }
            }
        }

        /// <summary>
        /// These write the fields directly, without change notifications.
        /// </summary>
        public double TargetXAngleOverride { set { targetXAngle = value; } }
        public double TargetYAngleOverride { set { targetYAngle = value; } }
        public double TargetZAngleOverride { set { targetZAngle = value; } }
        public double XAngleOverride { set { xAngle = value; } }
        public double YAngleOverride { set { yAngle = value; } }
        public double ZAngleOverride { set { zAngle = value; } }
        public bool EnableAngleOverride { set { enableAngleOverride = value; } }

        /// <summary>
        /// Notifications are raised only when the value actually changes.
        /// </summary>
        public double XAngle { set { if (xAngle != value) { PropertyChanging("XAngle"); xAngle = value; OnPropertyChanged("XAngle"); } } }
        public double YAngle { set { if (yAngle != value) { PropertyChanging("YAngle"); yAngle = value; OnPropertyChanged("YAngle"); } } }
        public double ZAngle { set { if (zAngle != value) { PropertyChanging("ZAngle"); zAngle = value; OnPropertyChanged("ZAngle"); } } }
        public double TargetYOffset { get; internal set; }
        public double TargetXOffset { get; internal set; }
        public double TargetZOffset { get; internal set; }
        public double YOffset { get; internal set; }
        public double XOffset { get; internal set; }
        public double ZOffset { get; internal set; }

        #region Constructors

        public OnboardSubCamera(AircraftCameraDefinition definition)
        {
            // Assigned before the handler is attached, so the handler does not see the
            // constructor's own change.
            CameraDefinition = definition;
            PropertyChanged += camera_PropertyChanged;
        }

        #endregion

        void camera_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TargetAircraft")
            {
                // Clearing the definition makes Update and Reset return without work until a new
                // one is assigned.
                if (TargetAircraft == null)
                {
                    CameraDefinition = null;
                }
            }
        }

        public override void Create()
        {
            base.Create();
            AttachedToPlane = true;
        }

        public override void Destroy()
        {
            UnsubscribeTouch();
        }

        /// <summary>
        /// Ends the gesture, so the next pinch records a fresh baseline instead of jumping by the
        /// gap between gestures.
        /// </summary>
        void PinchedCompleted(object sender, EventArgs e)
        {
            firstPinch = false;
        }

        void Pinched(object sender, PinchActionEventArgs e)
        {
            if (enableAngleOverride)
                return;

            if (!firstPinch)
            {                
                // The first event only records the distance, so no zoom is applied.
                currentDiff = e.Distance;
                lastDiff = e.Distance;

                firstPinch = true;
            }
            else
            {
                currentDiff = e.Distance;

                var diff = currentDiff - lastDiff;
                
                // Abs is used because MaxFov is negative. Example: distance 100 then 110,
                // ZoomSpeed 1, MaxFov -0.5 gives targetFov += 10 × 1 × 0.5 × 0.10 = 0.5.
                targetFov += diff * (Settings.ActiveProfile.Camera.ZoomSpeed) * Math.Abs(MaxFov) * 0.10f;                

                lastDiff = e.Distance;
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
        }

        internal override void Activate()
        {
            base.Activate();
            // Touch handlers are attached before Reset restores the view.
            SubscribeTouch();

            Reset();
        }

        void Tapped(object sender, EventArgs e)
        {
			// Restarts both shake tables at the current time. They fall from 0.5 to 0.2 over 30π
			// time units.
			airShakeInterpolator = new TableInterpolator(new[] { time, time + Math.PI * 30 }, new[] { 0.5, 0.2 });
			groundShakeInterpolator = new TableInterpolator(new[] { time, time + Math.PI * 30 }, new[] { 0.5, 0.2 });
        }

        /// <summary>
        /// With animate false, snaps the angles to their targets and marks the camera dirty. With
        /// animate true, nothing changes.
        /// </summary>
        public void Reset(bool animate)
        {
            if (!animate)
            {
                xAngle = targetXAngle;
                yAngle = targetYAngle;
                zAngle = targetZAngle;

                IsDirty = true;
                return;
            }
        }

        public override void Reset()
        {
            if (cameraDefinition == null) return;

            IsDirty = true;
            // The field of view is the definition's, when it gives one.
            defaultFov = cameraDefinition.DefaultFov;
            // A zero or negative default leaves Fov as it was.
            if (defaultFov > 0)
                Fov = defaultFov;
            // The range widens as the yaw target grows. Example: defaultFov 1 and targetYAngle 0
            // give MinFov -1 and MaxFov -0.5. With targetYAngle = 0.2222π the ratio is 1, so
            // MinFov is -1.2 and MaxFov is -0.6.
            MinFov = -defaultFov - ((Math.Abs(targetYAngle) / (Math.PI * 0.2222)) * (defaultFov * 0.2));
            MaxFov = MinFov * 0.5;

            time = 0;

            Yaw = Pitch = Roll = 0;
            xAngle = cameraDefinition.AngleX;
            yAngle = cameraDefinition.AngleY;
            zAngle = 0;

            // The override angles replace the definition's.
            if (enableAngleOverride)
            {
                xAngle = targetXAngle;
                yAngle = targetYAngle;
                zAngle = targetZAngle;
            }

            // Both noise sources use a single octave.
            airShakeNoise = new Perlin();
            airShakeNoise.OctaveCount = 1;
            airShakeNoise.Quality = QualityMode.Medium;

            groundShakeNoise = new Perlin();
            groundShakeNoise.OctaveCount = 1;
            groundShakeNoise.Quality = QualityMode.Medium;

			airShakeInterpolator = new TableInterpolator(new[] { time, time + Math.PI * 30 }, new[] { 0.5, 0.2 });
			groundShakeInterpolator = new TableInterpolator(new[] { time, time + Math.PI * 30 }, new[] { 0.5, 0.2 });
        }

        /// <summary>
        /// Rides with the aircraft at its offsets in the aircraft's frame, which ease toward their
        /// targets (at once after a reset), turned by its angles; with the override on, the angles
        /// ease toward the override's.
        /// </summary>
        public override void Update(double dt)
        {
            // Without an aircraft or definition, the transform is left untouched.
            if (targetAircraft == null || cameraDefinition == null)
                return;
            // Each frame closes a fraction of the gap, dt × 5 capped at 1. At dt = 0.016 that is
            // 8% per frame; dt of 0.2 or more snaps.
            double ease = IsDirty ? 1 : Math.Min(dt * 5, 1);
            IsDirty = false;
            XOffset += (TargetXOffset - XOffset) * ease;
            YOffset += (TargetYOffset - YOffset) * ease;
            ZOffset += (TargetZOffset - ZOffset) * ease;
            if (enableAngleOverride)
            {
                xAngle += (targetXAngle - xAngle) * ease;
                yAngle += (targetYAngle - yAngle) * ease;
                zAngle += (targetZAngle - zAngle) * ease;
            }
            // The local transform is the camera's rotation multiplied by its offset translation.
            // Transform is then taken from the aircraft before base.Update runs.
            localTransform = MatrixD.CreateFromYawPitchRoll(yAngle, xAngle, zAngle) * MatrixD.CreateTranslation(XOffset, YOffset, ZOffset);
            Transform = targetAircraft.TransformationD;
            base.Update(dt);
        }

        public override string ToString()
        {
            // Returns null when no definition is assigned.
            return cameraDefinition?.CameraName;
        }
    }
}
