using System;
using AVFoundation;
using Alvatec.Framework;
using Foundation;
using Alvatec.Framework.Graphics;
using Alvatec.Framework.Physics;
using Microsoft.Xna.Framework.Graphics;
using ObjCRuntime;
using OpenTK;
using UIKit;

namespace Alvatec.InfiniteRunway.Core
{
    public class FormationCam : AutoFovCamera
    {
        double MinFov = Settings.DefaultField.FovX;
        double MaxFov = Settings.DefaultFormationField.FovX;

        double targetPitch = 0;
        double targetYaw = 0;

        double speed = 0.25;

        bool airplaneRelative;
        protected bool directMotion = false;
        protected bool lockPosition = false;

        double initialAltitude = 0;

        bool eventsInitialized = false;

        double bkpFov;

        FingerInfo[] fingers = { new FingerInfo(), new FingerInfo() };
        bool overridePosition;

        public Vector3D LocalPosition
        {
            set
            {
                localPosition = value;
            }
        }

        public FormationCam(bool airplaneRelative = false) : base()
        {
            this.airplaneRelative = airplaneRelative;

            Near = 0.004;
        }
        
        public override void Create()
        {
            base.Create();

            bkpFov = Fov = Settings.DefaultFormationField.FovX;

            //Show model for AR mode
            ShowAircraftModel = Settings.ArMode;

            lockPosition = false;

            Planet.DisableTerrainCollision = true;
        }

        protected override void SetDiscreetCameraPosition()
        {
            base.SetDiscreetCameraPosition();

            if (TargetAircraft != null)
            {
                Vector3D localPos = TargetAircraft.LocalPosition + TargetAircraft.LocalVelocity.GetNormalized() * 30.0f;
                localPos.Y += Planet.HighestElevation;
                TargetAircraft.boundingBox.Position = localPos + TargetAircraft.LocationOffset;
            }
        }

        protected void UpdateTransform(float altitudeOffset = 0, bool airportCamera = false)
        {
            if (TargetAircraft == null)
            {
                return;
            }

            var velocity = TargetAircraft.LocalVelocity;

            if (targetPitch == 0 && (velocity.Length() > 2 && !double.IsNaN(velocity.X) && !double.IsNaN(velocity.Y) && !double.IsNaN(velocity.Z)))
            {
                if (ShowAircraftModel && !airportCamera)
                {
                    HandleFingerReleased(null, null);
                    UpdateTransform(1, true);
                    airplaneRelative = true;
                }
                else
                {
                    airplaneRelative = false;
                }
            }

            var localPosition = TargetAircraft.LocalPosition;

            Vector3D position;
            float minimumDistanceBelowAircraft;
            Vector3D up;

            var speed = velocity.Length();
            var directMotionThreshold = 0.5;
            if (targetPitch != 0 && speed < directMotionThreshold)
            {
                var positionBelow = localPosition.GetNormalized() * 1000.0f;
                if (Math.Abs(pitch) < 89.9f)
                {
                    minimumDistanceBelowAircraft = 70.0f;
                }
                else
                {
                    minimumDistanceBelowAircraft = -50.0f;
                }
                position = localPosition + positionBelow;
                position.Y += minimumDistanceBelowAircraft;
                CapCameraElevation(ref position, (int)position.Length() <= Settings.RenderingDistance ? 70 : 200);
            }
            else
            {
                if (airplaneRelative)
                {
                    Vector3D up2 = TargetAircraft.LocalOrientation.Up;
                    speed = TargetAircraft.velocity.Length();
                    var vel = TargetAircraft.LocalVelocity;

                    if (speed > 50.0f)
                    {
                        float upDot = Vector3D.Dot(vel, up2);
                        float yawf = -MathHelper.Clamp(TargetAircraft.velocity.Z / 4.0f, -1.0f, 1.0f);
                        upDot = MathHelper.Lerp(0.0f, MathHelper.Clamp(upDot / (speed * 0.2f), -1.0f, 1.0f), speed / 100.0f);
                        up = Vector3D.Transform(-Vector3D.UnitY, Matrix3X3D.CreateRotation(0, yawf * MathHelper.Pi * 0.45f, -MathHelper.Clamp(upDot, -1.0f, 1.0f) * MathHelper.Pi * 0.45f));
                        up.Y = Math.Max(0, up.Y);
                    }
                    else
                    {
                        up = Vector3D.UnitY;
                    }
                    if (TargetAircraft.CurrentState == AircraftState.OnGround)
                    {
                        up = TargetAircraft.GetSimulationPositionAndOrientation().Orientation.Up;
                    }
                    minimumDistanceBelowAircraft = 60.0f;
                }
                else
                {
                    var up2 = Vector3D.Transform(-Vector3D.UnitZ, MatrixD.CreateFromYawPitchRoll(-Yaw, Pitch, 0));
                    up = up2;
                    minimumDistanceBelowAircraft = 50.0f;
                }
                position = localPosition + up * -minimumDistanceBelowAircraft;
                CapCameraElevation(ref position, 70);
            }
            SetViewMatrix(position, localPosition, airplaneRelative ? TargetAircraft.LocalOrientation.Up : Vector3D.UnitY);
        }
        
        internal override void Activate()
        {
            base.Activate();

            InRunway.Instance.RunwayEnvironment.IsAirport = false;
            if (TargetAircraft != null)
            {
                Planet.CameraChanged();
                speed = 0.0;
            }
            Fog.HasAtmosphericPerspective = true;

            var sceneSun = InRunway.Instance.SceneSun;
            sceneSun.AngularSize = new Vector2((float)Fov * (float)Settings.DefaultFormationField.FovX + 0.1f);
            sceneSun.Visible = true;
            var scenePlanet = InRunway.Instance.ScenePlanet;
            scenePlanet.Visible = true;
            Matrix value = Matrix.Identity;
            if (Settings.IsVR)
            {
                SphereVR.SetFaceTexture(2, InRunway.Instance.Bridge.SkyPalette.FormationCam);
                if (InRunway.Instance.SkySphere != null)
                {
                    InRunway.Instance.SkySphere.Texture = SphereVR.Instance.VRTexture;
                }
                sceneSun.azimuth = MathHelper.PiOver2 * -1;
                value = Matrix.CreateRotationZ(MathHelper.Pi / 64);
                SphereVR.Instance.Transform = value;
                scenePlanet.azimuth = (float)sceneSun.azimuth + MathHelper.ToRadians(360 / 6);
            }
            else
            {
                //for formation cam - default offset of 5 degrees
                value = Matrix.CreateRotationZ(MathHelper.ToRadians(5));
                if (InRunway.Instance.SkySphere != null)
                {
                    InRunway.Instance.SkySphere.Transform = value;
                }
                scenePlanet.azimuth = 0;
            }
            if (InRunway.Instance.SkySphere != null)
            {
                InRunway.Instance.SkySphere.VisibleTo = TargetAircraft;
            }

#if iOS || __MAC__
            if (!eventsInitialized)
            {
                eventsInitialized = true;
                Platform.PinchGestureEnd += HandleFingerReleased;
                Platform.PinchGestureBegin += HandleFingerPressed;
                Platform.PinchGestureChange += HandleFingerMoved;
                Platform.FingerDoubleTap += Instance_FingerDoubleTap;
            }
#endif
        }

        internal override void Deactivate()
        {
            base.Deactivate();

            Fog.HasAtmosphericPerspective = false;
            Fov = bkpFov;
            InRunway.Instance.SceneSun.AngularSize = new Vector2((float)Fov);
            Planet.DisableTerrainCollision = false;
        }


        #region Interactions

        void Instance_FingerDoubleTap(object sender, EventArgs e)
        {
#if iOS || __MAC__
            if (Settings.ArMode)
            {
                return;
            }
            if (ARKitBridge.Instance.HasPlacedPlane)
            {
                ARKitBridge.Instance.ChangeMapMode();
                ARKitBridge.Instance.MapModeChanged();
            }
#endif
        }

        void HandleFingerReleased(object sender, TouchActionEventArgs e)
        {
            if (Settings.ArMode)
            {
                return;
            }

            xDelta = yDelta = 0;

            if (fingers[0].IsDown)
            {
                ResetFinger(0);
            }

            if (fingers[1].IsDown)
            {
                ResetFinger(1);
            }
        }

        void HandleFingerPressed(object sender, TouchActionEventArgs e)
        {
            if (Settings.ArMode || e == null)
                return;

            if (e.FingerCount == 1)
            {
                //Camera does a smooth transtion while moving its focus point
                directMotion = false;
            }

            if (e.Index >= 0 && e.Index < fingers.Length)
            {
                fingers[e.Index].ID = e.Id;
                fingers[e.Index].LastUpdate = Environment.TickCount;
                fingers[e.Index].IsDown = true;
            }
        }

        void HandleFingerMoved(object sender, TouchActionEventArgs e)
        {
            if (Settings.ArMode)
            {
                return;
            }
            
            if (e.ZoomFactor < 1)
            {
                targetManualFovOffset = Settings.TouchCameraControl.ZoomSpeed;
            }
            else
            {
                targetManualFovOffset = -Settings.TouchCameraControl.ZoomSpeed;
            }
        }

        void ResetFinger(int index)
        {
            fingers[index].ID = -1;
            fingers[index].IsDown = false;
        }

        void ReleaseAllFingers()
        {
            for (int i = 0; i < fingers.Length; ++i)
                ResetFinger(i);
        }

#endregion

        public override AircraftBase TargetAircraft
        {
            set
            {
                LockCenterOnApplicationSkipHide();

                base.TargetAircraft = value;

                if (Settings.ArMode || value == null)
                {
                    return;
                }
                Planet.InTheAir = true;
                HandleFingerReleased(null, null);
                var position = value.GetSimulationPositionAndOrientation().Position;
                bool flag = false;
                InRunway.Instance.AirportsManager.GetSurroundingAirport(Planet.GetCoordinatesFromLocal(position + value.LocalVelocity * 10.0f), out flag);
                if (flag)
                {
                    initialAltitude = targetAircraft.Coordinate.Altitude * 3.2808399;
                    return;
                }
                if ((targetAircraft.Coordinate.Altitude - Planet.GetElevationWithEnvironment(targetAircraft.Coordinate, LocalEnvironmentRef.ActiveEnvironment)) * 3.2808399 > 1200.0 && initialAltitude == 0.0)
                {
                    double distanceToNearestTakeoffAirport = InRunway.Instance.AirportsManager.GetDistanceToNearestTakeoffAirport(targetAircraft.Runway);
                    if (distanceToNearestTakeoffAirport > 4000.0)
                    {
                        initialAltitude = targetAircraft.Coordinate.Altitude * 3.2808399;
                    }
                }
            }
        }

        public bool OverridePosition
        {
            get
            {
                return overridePosition;
            }
            internal set
            {
                overridePosition = value;
            }
        }

        bool buttonPressed;
        int previousScrollWheelOffset;

        float xDelta;
        float yDelta;
        float yAngle;
        float xAngle;
        float targetXAngle;
        float targetYAngle;

        double cameraMotionSpeed;
        double cameraRotationSpeed;

        double targetFov;

        double motionMultX;
        double motionMultY;

        double targetMotionMultX;
        double targetMotionMultY;

        float initialPitchValue;
        bool rotationInProgress;
        string cameraName;

        public override void Update(double dt)
        {
            base.Update(dt);

            //Reset rotation when user select a new camera
            if (TargetAircraft != null && TargetAircraft != lastTarget)
            {
                if (InRunway.Instance.CurrentCamera.GetType() == typeof(FormationCam))
                    rotationInProgress = true;
                targetXAngle = 0;
                targetYAngle = 0;
                xAngle = 0;
                yAngle = 0;
                localRotation = new Vector3D(xAngle, yAngle, 0);
            }

            //Save to use when target changes
            lastTarget = TargetAircraft;

            UpdateTransform();
        }

        public string CameraName
        {
            set
            {
                cameraName = value;
            }
        }

        private class FingerInfo
        {
            public int ID;
            public bool IsDown;
            private int lastUpdate;

            // timestamp when the are any updates for this finger
            public int LastUpdate
            {
                get
                {
                    return lastUpdate;
                }
                internal set
                {
                    lastUpdate = value;
                }
            }
        }
    }
}
