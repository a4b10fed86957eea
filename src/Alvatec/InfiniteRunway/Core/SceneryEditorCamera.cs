/*
 * Orbit camera for a scenery editor: it circles a centre point, which is either the fixed
 * TargetPosition or the current aircraft, at the set pitch, yaw and distance. Activate hooks the
 * touch handlers of JoystickPanningArea, and Deactivate and Destroy unhook them. A one-finger drag
 * moves the private targetPosition across a ground-aligned frame, and a pinch changes yaw, pitch
 * and distance. Each Update eases TargetPosition toward targetPosition, smooths the rotated offset
 * and maps it into world space through the tangent frame at the centre. The isPinching and
 * wasPinching flags keep drags and pinches from mixing.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;

namespace Alvatec.InfiniteRunway.Core
{
    public class SceneryEditorCamera : CameraBase
    {
        Vector2 presssedLocation2D;
        Vector3D pressedLocationD;
        /// <summary>
        /// Pan goal written by FingerMoved; the public TargetPosition follows it smoothly in
        /// Update.
        /// </summary>
        Vector3D targetPosition;

        Vector3D initialCameraPosition = new Vector3D(0, 0, 0);
        private Vector3D cameraPosition;
        private Vector3D cameraVector;
        private Vector3D localRotatedCameraPosition;
        private double xDelta;
        private double yDelta;
        /// <summary>
        /// Zero means not yet set up, which makes Activate pick defaults. It is also the smallest
        /// distance a pinch can zoom to.
        /// </summary>
        private double aircraftRadius;
        /// <summary>
        /// Stays true until the first Pinched event of a gesture takes its baseline;
        /// PinchedCompleted sets it back.
        /// </summary>
        private bool firstPinch = true;
        /// <summary>
        /// Yaw about the local Up axis, in radians.
        /// </summary>
        private double yAngle;
        /// <summary>
        /// Pitch about the local Right axis, in radians, kept within ±1.4.
        /// </summary>
        private double xAngle;
        /// <summary>
        /// Screen distance between the two pinch fingers in the latest event; lastDiff holds the
        /// one before.
        /// </summary>
        private double currentDiff;
        private double lastDiff;
        /// <summary>
        /// Orbit radius along local Z, kept between aircraftRadius and 5000 by Pinched.
        /// </summary>
        private double distanceOffset;
        PIDController controller;

        /// <summary>
        /// Copy of TargetPosition taken when a pan starts.
        /// </summary>
        protected Vector3D startTargetPosition;
        protected Vector3D lastPositionD;
        /// <summary>
        /// Last touch position, used to work out the per-event drag delta.
        /// </summary>
        protected Vector2 previousPosition;
        /// <summary>
        /// Pinch midpoint from the previous event; its vertical change tilts the pitch.
        /// </summary>
        protected Vector2 previousCenter = Vector2.Zero;
        protected Vector2 startCenter = Vector2.Zero;                

        bool fingerDown = false;
        /// <summary>
        /// Pixel length dragged so far, with each move rounded down to an integer; reset by each
        /// new pan and each new pinch.
        /// </summary>
        int totalMoved = 0;

        /// <summary>
        /// Also sets the default distance, which is 300.85 times this value.
        /// </summary>
        public double AircraftRadius { get => aircraftRadius; set => aircraftRadius = value; }
        /// <summary>
        /// When <code>UseTargetPosition</code> is true, camera will try to point to TargetPosition specified here.
        /// </summary>
        public bool UseTargetPosition { get; set; }
        /// <summary>
        /// If <code>UseTargetPosition</code> is true and this is set, camera will try to point to <code>TargetPosition</code>
        /// </summary>
        public Vector3D TargetPosition { get; set; }
        public double YAngle { get => yAngle; set => yAngle = value; }
        public double XAngle { get => xAngle; set => xAngle = value; }
        public double DistanceOffset { get => distanceOffset; set => distanceOffset = value; }

        protected Vector2? Pinch1 = null;
        protected Vector2? Pinch2 = null;
        protected bool pinching = false;
        protected double lastCenterDiffD = 0;
        protected int previousFingersDown;
        protected double lastAngle = 0;
        /// <summary>
        /// Set when a pinch ends so that the next finger move starts a fresh pan instead of using a
        /// stale previousPosition.
        /// </summary>
        private bool wasPinching = false;
        /// <summary>
        /// True while pinch events arrive; FingerMoved ignores drags while it is set.
        /// </summary>
        private bool isPinching;

        /// <summary>
        /// ortho picks the straight-down mode that Update and FingerMoved handle.
        /// </summary>
        public SceneryEditorCamera(bool ortho = false)
        {
            Ortho = ortho;
        }

        public override void Create()
        {
            base.Create();
            AttachedToPlane = true;
            ShowAircraftModel = true;

            // Proportional-only setup: Kp 0.35, no integral or derivative, output capped at 8,
            // target 0.
            controller = new PIDController();
            controller.Parameters = new PIDControllerDefinition
            {
                MaxOutput = 8,
                Kd = 0,
                Ki = 0,
                Kp = 0.35f,
                MaxI = 0,
                Type = AutopilotControllerType.Unknown
            };
            controller.TargetValue = 0;

            Fov = CameraBase.AdaptFovForDevice(25.5);
            RotationType = CameraRotationType.RotatingAroundObject;
        }

        public override void Destroy()
        {
            // Removes the same handlers as Deactivate. A delegate built from the same target and
            // method compares equal, so these removals work, and removing one that is not attached
            // does nothing.
            JoystickPanningArea.Instance.Pinched -= new EventHandler<PinchActionEventArgs>(Pinched);
            JoystickPanningArea.Instance.PinchedCompleted -= new EventHandler(PinchedCompleted);
            JoystickPanningArea.Instance.FingerPressed -= new EventHandler<TouchActionEventArgs>(FingerPressed);
            JoystickPanningArea.Instance.FingerReleased -= new EventHandler<TouchActionEventArgs>(FingerReleased);
            JoystickPanningArea.Instance.FingerMoved -= new EventHandler<TouchActionEventArgs>(FingerMoved);
            base.Destroy();
        }

        internal override void Deactivate()
        {
            JoystickPanningArea.Instance.Pinched -= new EventHandler<PinchActionEventArgs>(Pinched);
            JoystickPanningArea.Instance.PinchedCompleted -= new EventHandler(PinchedCompleted);
            JoystickPanningArea.Instance.FingerPressed -= new EventHandler<TouchActionEventArgs>(FingerPressed);
            JoystickPanningArea.Instance.FingerReleased -= new EventHandler<TouchActionEventArgs>(FingerReleased);
            JoystickPanningArea.Instance.FingerMoved -= new EventHandler<TouchActionEventArgs>(FingerMoved);
            base.Deactivate();
        }

        internal override void Activate()
        {
            // Removing each handler before adding it keeps exactly one subscription even if
            // Activate runs twice without Deactivate.
            JoystickPanningArea.Instance.Pinched -= new EventHandler<PinchActionEventArgs>(Pinched);
            JoystickPanningArea.Instance.Pinched += new EventHandler<PinchActionEventArgs>(Pinched);
            JoystickPanningArea.Instance.PinchedCompleted -= new EventHandler(PinchedCompleted);
            JoystickPanningArea.Instance.PinchedCompleted += new EventHandler(PinchedCompleted);
            JoystickPanningArea.Instance.FingerPressed -= new EventHandler<TouchActionEventArgs>(FingerPressed);
            JoystickPanningArea.Instance.FingerPressed += new EventHandler<TouchActionEventArgs>(FingerPressed);
            JoystickPanningArea.Instance.FingerReleased -= new EventHandler<TouchActionEventArgs>(FingerReleased);
            JoystickPanningArea.Instance.FingerReleased += new EventHandler<TouchActionEventArgs>(FingerReleased);
            JoystickPanningArea.Instance.FingerMoved -= new EventHandler<TouchActionEventArgs>(FingerMoved);
            JoystickPanningArea.Instance.FingerMoved += new EventHandler<TouchActionEventArgs>(FingerMoved);

            // Runs only on first use: the radius becomes 5, so the distance is 5 × 300.85 =
            // 1504.25. The target is the start airport, converted from degrees to radians and then
            // to world coordinates.
            if (aircraftRadius == 0)
            {
                aircraftRadius = 5;
                distanceOffset = aircraftRadius * 300.85;
                var c = InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition.Location;
                Alvatec.Framework.Geodesy.LatLonToWorld(Ellipsoid.Default, Alvatec.Framework.MathHelperD.ToRadians(c.Latitude), Alvatec.Framework.MathHelperD.ToRadians(c.Longitude), c.Altitude, out var pos_world, out var normal);
                targetPosition = pos_world;
                // Both fields are set so that Update starts with no easing between them.
                TargetPosition = pos_world;
            }

            ForceImmediateCameraUpdate();
            base.Activate();
        }

        protected override void ForceImmediateCameraUpdate()
        {
            var aircraftObject = InfiniteRunwayCore.Instance.Aircraft;
        }

        /// <summary>
        /// Sets the transform under which the camera will revolve
        /// </summary>
        public void SetTransform(MatrixD transform)
        {
            // Its translation is the origin of the frame FingerMoved uses to pan.
            Transform = transform;
        }
        /// <summary>
        /// No interpolations will be performed in Update stage of the camera
        /// </summary>
        public bool DisableInterpolations
        {
            get;
            set;
        }
        public bool ScreenshotMode
        {
            get;
            internal set;
        }
        /// <summary>
        /// No camera update will be performed during Update() stage. Use this when several cameras are changed.
        /// </summary>
        public bool DisableCameraUpdate
        {
            get;
            set;
        }
        public bool Ortho
        {
            get;
            internal set;
        }

        public override void Update(double dt)
        {
            if (!DisableCameraUpdate)
            {
                if (!UserInteractionDisabled)
                {
                    Vector2 v = default;
                    double speed = 0.2;
                    var verticalSpeed = 0.1;
                    xDelta = ((double)v.X) * dt * speed;
                    yDelta = ((double)v.Y) * dt * verticalSpeed;

                    xAngle += yDelta;
                    yAngle += xDelta;

                    // Keeps pitch within ±1.4 rad; below ground level the upper limit drops to
                    // 1.2.
                    xAngle = Math.Min(1.4, xAngle);
                    xAngle = Math.Max(-1.4, xAngle);

                    if (AltitudeAGL < 0)
                    {
                        xAngle = Math.Min(1.2, xAngle);
                    }
                }

                MatrixD t = MatrixD.Identity;
                Vector3D center = Vector3D.Zero;
                // Falls back to the current aircraft the first time Update needs a target.
                if (TargetAircraft == null)
                {
                    TargetAircraft = InfiniteRunwayCore.Instance.CurrentAircraft;
                }
                
                if (UseTargetPosition)
                {
                    center = TargetPosition;
                }
                else
                {
                    center = TargetAircraft.TransformationD.Translation;
                }
                // t maps local offsets around the centre into world space, with zero for all three
                // angle arguments.
                Alvatec.Framework.Geodesy.WorldToTangentFrame(Alvatec.Framework.Ellipsoid.Default, ref center, 0, 0, 0, out t);
                // cameraVector is zero before the first Update, and afterwards only when
                // distanceOffset is zero or NaN. Either case restores the default distance, a
                // pitch of -0.15 and a yaw of 0.
                if (cameraVector.Length() == 0 || double.IsNaN(cameraVector.X))
                {
                    distanceOffset = aircraftRadius * 300.85;
                    xAngle = -0.15;
                    yAngle = 0;
                }
                cameraVector = Vector3D.UnitZ * distanceOffset;
                // Runs every frame, so in ortho mode it overrides any pitch or yaw change from a
                // pinch.
                if (Ortho)
                {
                    xAngle = MathHelperD.ToRadians(-90);
                    yAngle = MathHelperD.ToRadians(0);
                    Fov = 33;
                }
                MatrixD x_rot = MatrixD.CreateFromAxisAngle(Vector3D.Right, xAngle);
                MatrixD y_rot = MatrixD.CreateFromAxisAngle(Vector3D.Up, yAngle);
                // XNA uses row vectors, so pitch is applied first and yaw second. With both at 0
                // the offset stays (0, 0, distanceOffset).
                Vector3D rotp = Vector3D.Transform(cameraVector, (x_rot * y_rot));

                if (DisableInterpolations)
                {
                    localRotatedCameraPosition = rotp;
                }
                else
                {
                    // Exponential smoothing: at 60 fps the factor is 15/60 = 0.25, so each frame
                    // closes a quarter of the gap.
                    localRotatedCameraPosition = localRotatedCameraPosition + (rotp - localRotatedCameraPosition) * dt * 15;
                }
                
                cameraPosition = Vector3D.Transform(localRotatedCameraPosition, t);

                // A zero targetPosition means no pan goal has been set, so it takes the current
                // TargetPosition and no easing pulls toward the world origin.
                if (targetPosition.Length() == 0)
                {
                    targetPosition = this.TargetPosition;
                }
                // Closes dt × 20 of the gap, which is one third per frame at 60 fps. center was
                // read before this line, so the view trails by one frame.
                this.TargetPosition = this.TargetPosition + (targetPosition - TargetPosition) * dt * 20;

                var upVector = t.Up;
                if(Ortho)
                {
                    // In ortho mode the camera sits on the local vertical axis, where Up would run
                    // parallel to the view direction. Forward is used instead.
                    upVector = t.Forward;
                }
                SetViewMatrix(cameraPosition, center, upVector);
            }

            base.Update(dt);
        }

        public override string ToString()
        {
            if(Ortho)
            {
                return "Scenery Editor (Up)";
            } else
            {
                return "Scenery Editor";
            }            
        }

        internal void FingerPressed(object sender, TouchActionEventArgs e)
        {
            // Only the first finger (Index 0) starts a pan.
            if (e.Index == 0)
            {
                StartNewPan(e);
            }
        }

        internal void StartNewPan(TouchActionEventArgs e)
        {
            // Records the touch point both on screen and projected into the scene, and sets
            // fingerDown, which FingerMoved needs before it pans.
            SceneryEditor.GetProjectedPosition(e.Position.X, e.Position.Y, out var pos);
            presssedLocation2D = e.Position;
            pressedLocationD = pos;

            startTargetPosition = TargetPosition;
            lastPositionD = pressedLocationD;
            this.totalMoved = 0;
            fingerDown = true;
            previousPosition = e.Position;
        }

        private void PinchedCompleted(object sender, EventArgs e)
        {
            // Sets up a fresh baseline for the next pinch, and makes the next drag start a new
            // pan.
            firstPinch = true;
            isPinching = false;
            wasPinching = true;
        }

        private void Pinched(object sender, PinchActionEventArgs e)
        {
            if (UserInteractionDisabled)
            {
                return;
            }
            isPinching = true;

            lastDiff = currentDiff;
            // Finger spacing in screen pixels; its change from event to event drives the zoom.
            currentDiff = (e.Position2 - e.Position1).Length();
            
            var center = (e.Position2 + e.Position1) * 0.5f;

            var constVector = new Vector3D(0, 0, 1);
            // Vector from the pinch midpoint to the first finger, placed on the XZ plane. Its
            // angle to +Z around Y gives the rotation of the finger pair.
            var currentVectorCenterToFinger = new Vector3D(center.X - e.Position1.X, 0, center.Y - e.Position1.Y);
            var axislineOfAxes = Vector3D.UnitY;

            var angle = Alvatec.Framework.MatrixUtils.AngleBetweenVectors(ref constVector, ref currentVectorCenterToFinger, ref axislineOfAxes);

            // On the first event the baselines are set to the current values, so it causes no jump
            // in yaw, pitch or zoom.
            if (firstPinch)
            {
                previousCenter = center;
                startCenter = center;
                lastDiff = currentDiff;
                this.firstPinch = false;
                this.lastAngle = angle;
                this.totalMoved = 0;
            }

            var idealAngle = this.lastAngle - angle;

            // Yaw turns by 0.05 of the change in finger angle since the last event.
            yAngle += idealAngle * 0.05;
            
            var dy = previousCenter.Y - center.Y;
            // dy is positive when the midpoint moves up the screen. For example, 100 reference
            // pixels up adds 0.5 rad of pitch before the clamp.
            xAngle += UIUtils.ScaleToReferenceDPI(dy) * 0.005;
            xAngle = Math.Min(1.4, xAngle);
            xAngle = Math.Max(-1.4, xAngle);
            var currentCameraDistance = (TargetPosition - this.cameraPosition).Length();
            // Zoom scales with the current distance: spreading the fingers by 20 px at a distance
            // of 1000 cuts the offset by 20 × 1000 × 0.005 = 100.
            distanceOffset -= (currentDiff - lastDiff) * currentCameraDistance * 0.005;
            distanceOffset = Math.Max(aircraftRadius, Math.Min(5000, distanceOffset));

            previousCenter = center;
            this.lastAngle = angle;
        }

        internal void FingerMoved(object sender, TouchActionEventArgs e)
        {
            if (UserInteractionDisabled)
            {
                return;
            }
            if (isPinching)
            {
                return;
            }
            SceneryEditor.GetProjectedPosition(e.Position.X, e.Position.Y, out var newPos);
            // The first move after a pinch restarts the pan from the finger's current position.
            if (wasPinching)
            {
                wasPinching = false;
                this.StartNewPan(e);
            }

            // Pans only with a single finger and after a press has set fingerDown.
            if (e.FingersDown == 1 && fingerDown)
            {
                // previous minus current, so the target moves against the drag direction.
                var v = previousPosition - e.Position;
                totalMoved += (int)v.Length();

                // Pan speed grows with distance: at 1500 units, a 10 px drag moves the target by
                // 10 × 1500 × 0.001 = 15 units.
                var currentCameraDistance = (TargetPosition - this.cameraPosition).Length();
                double lat = 0;
                double lon = 0;
                double alt = 0;

                double lat2 = 0;
                double lon2 = 0;
                double alt2 = 0;
                var t1 = Transform.Translation;
                var t2 = TargetPosition;
                Alvatec.Framework.Geodesy.WorldToLatLon(Ellipsoid.Default, ref t1, out lat, out lon, out alt);
                Alvatec.Framework.Geodesy.WorldToLatLon(Ellipsoid.Default, ref t2, out lat2, out lon2, out alt2);
                // The heading from the transform origin toward the target turns the frame, so a
                // drag follows the view direction; ortho mode uses a fixed heading of 0.
                var bearing = Alvatec.Framework.Geodesy.Bearing(lat, lon, lat2, lon2);
                if (Ortho)
                {
                    bearing = 0;
                }
                // The frame is built at the transform origin, not at the target.
                Alvatec.Framework.Geodesy.WorldToTangentFrame(Ellipsoid.Default, ref t1, -Alvatec.Framework.MathHelperD.ToRadians(bearing), 0, 0, out var t);
                this.targetPosition += t.Right * v.X * currentCameraDistance * 0.001;
                this.targetPosition += t.Backward * v.Y * currentCameraDistance * 0.001;
            }

            // Kept for the next event's delta.
            previousFingersDown = e.FingersDown;
            previousPosition = e.Position;
        }

        internal void FingerReleased(object sender, TouchActionEventArgs e)
        {
            // While interaction is disabled, fingerDown stays as it was.
            if (UserInteractionDisabled)
            {
                return;
            }

            pinching = false;

            previousFingersDown= e.FingersDown;
            // Stops later moves from panning until the next press.
            this.fingerDown = false;
        }

        internal void ProcessMouseWheel()
        {
        }
    }
}
