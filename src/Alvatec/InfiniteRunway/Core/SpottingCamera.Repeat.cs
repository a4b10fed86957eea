using System;
using Alvatec.Framework;
using ObjCRuntime;
using UIKit;

namespace Alvatec.InfiniteRunway.Core
{
    public class SpottingCamera : CameraBase
    {
        bool finger2Down = false;
        bool buttonPressed;

        public override void Create()
        {
            base.Create();

            if (TargetAircraft == null)
                return;

            localPosition = TargetAircraft.LocalPosition;
            localPosition.Y += 2.0;
            minGroundDistance = 0.05f;
        }

        internal override void Activate()
        {
            base.Activate();

            localPosition = TargetAircraft.LocalPosition;
            localPosition.Y = 2.0;
#if iOS || __MAC__
            Platform.PanGestureBegin += HandleFingerPressed;
            Platform.PanGestureChange += HandleFingerMoved;
            Platform.PanGestureEnd += HandleFingerReleased;
#endif
        }

#if iOS || __MAC__

        void HandleFingerReleased(object sender, TouchActionEventArgs e)
        {
            FingerController.Instance.FingersReleased(e);
        }

        void HandleFingerPressed(object sender, TouchActionEventArgs e)
        {
            FingerController.Instance.FingersPressed(e);
        }

        void HandleFingerMoved(object sender, TouchActionEventArgs e)
        {
            if (e.FingerCount == 1)
            {
                if (UIAccelerometer.SharedAccelerometer.Acceleration.X < Settings.SpotterCam.RotationOffset)
                {
                    Yaw += (UIAccelerometer.SharedAccelerometer.Acceleration.X - Settings.SpotterCam.RotationOffset) * TimeKeeper.ElapsedTime.TotalSeconds;
                    if (Yaw < 0)
                    {
                        Yaw += MathHelper.TwoPi;
                    }
                    if (UIAccelerometer.SharedAccelerometer.Acceleration.Y < 0)
                    {
                        Pitch = (-0.5 - Math.Min(0, UIAccelerometer.SharedAccelerometer.Acceleration.Z)) * MathHelper.PiOver4;
                    }
                    else
                    {
                        Pitch = (1.3 - UIAccelerometer.SharedAccelerometer.Acceleration.Z) * MathHelper.PiOver4;
                    }
                }
                var factor = Settings.SpotterCam.ScreenToWorldFactor;
                var frustumScale = (float)Math.Tan(MathHelper.ToRadians((float)Fov) / 2.0f);
                localPosition -= CameraControlController.Instance.Forward * e.Translation.Y * factor * frustumScale;
                localPosition += CameraControlController.Instance.Right * e.Translation.X * factor * frustumScale;
                CapCameraElevation(ref localPosition);
            }
        }


#endif

		public override void Update(double dt)
		{
			realignRunway(TargetAircraft, Settings.RenderingDistance);
#if iOS || __MAC__
			CameraControlController.Instance.OnUserInput(dt);                        
			var center = CameraControlController.Instance.ViewCameraMatrix * MatrixD.ConvertToXnaDiscardTranslation(Planet.WorldTransform);
            Frustum = new BoundingFrustumD(center * Transform);
			switch (InRunway.Instance.ARKitBridge.TrackingQualityCbar)
			{
				case ARKitBridge.TrackingStates.NotAvailable:
					groundVelocity = TargetAircraft.velocity;
					break;
				case ARKitBridge.TrackingStates.Limited:
					groundVelocity += (TargetAircraft.velocity - groundVelocity) * RealVelocityFactor;
					break;
				case ARKitBridge.TrackingStates.Normal:
					groundVelocity = TargetAircraft.velocity;
					break;
				default:
					break;
			}
			localPosition += groundVelocity * dt;
#endif
        }
    }
}
