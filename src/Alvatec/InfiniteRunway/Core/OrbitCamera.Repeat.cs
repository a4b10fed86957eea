/*
 * Orbit-style camera whose zoom changes Fov in fixed steps, held within the zoom range from
 * settings. Each Update fetches the planet through Planet.ToMars, stores it and refreshes its
 * overlay. Update does not call the base update, so ground elevation is not recalculated for this
 * camera.
 */
using System;
using Alvatec.Framework;
using Alvatec.Framework.Graphics;
using Foundation;

namespace Alvatec.InfiniteRunway.Core
{
    public class OrbitCamera : CameraBase
    {
        public static readonly double MaxAltitude = 2000.0;
        private static readonly double MaxElevationAltitude = 30000.0;
        public double AltitudeVelocity;
        public double MinimumAGL;
        private MapTilesManager planet;

        public event EventHandler OnUserInteraction = delegate { };

        public double CameraYaw; // Used to rotate camera by yaw angle while keeping it aligned with the glide slope angle

        /// <summary>
        /// 88 degrees, stored in radians.
        /// </summary>
        readonly double GimbalLock = MathHelper.ToRadians(88);
        readonly double GimbalLockAltitude = 30;

        float zoom;
        double centerLocationElevation;

        public override void Create()
        {
            base.Create();

        }

        internal override void Activate()
        {
            base.Activate();
        }

        internal override void Deactivate()
        {
            base.Deactivate();
        }

        void InitTransform()
        {
        }

        public void UpdateTransform()
        {
        }
        
        /// <summary>
        /// Narrows Fov by ZoomSpeed, then raises it to at least MinZoom. For example, with Fov 30,
        /// ZoomSpeed 5 and MinZoom 28, Fov goes to 25 and then back up to 28.
        /// </summary>
        public void ZoomIn()
        {
            Fov -= Settings.TouchCameraControl.ZoomSpeed;
            Fov = Math.Max(Settings.TouchCameraControl.MinZoom, Fov);
        }

        /// <summary>
        /// Widens Fov by ZoomSpeed, then caps it at MaxZoom. For example, with Fov 58, ZoomSpeed 5
        /// and MaxZoom 60, Fov goes to 63 and then down to 60.
        /// </summary>
        public void ZoomOut()
        {
            Fov += Settings.TouchCameraControl.ZoomSpeed;
            Fov = Math.Min(Settings.TouchCameraControl.MaxZoom, Fov);
        }
        
        void ProcessInputs(double dt)
        {
        }

        void ProcessZoom(double dt)
        {
        }

        void StepAnimations(double dt)
        {
        }

        public void StopAnimations()
        {
        }

        public void CenterToLocation(Vector3D world, bool animate = false, double altitude = double.MaxValue)
        {
        }

        /// <summary>
        /// dt is not used here; the planet reference is fetched again on every call before its
        /// overlay is updated.
        /// </summary>
        public override void Update(double dt)
        {
            planet = Planet.ToMars();
            planet.UpdateOverlay();
        }
    }
}
