/*
 * Drives a camera that either flies freely under touch control, tracks an aircraft from a fixed
 * point, or rides along at an offset inside the current aircraft's frame. Touch events from
 * JoystickPanningArea fill a two-slot finger table. Each frame, Update reads that table and turns
 * pinches, drags and device tilt into goals for field of view, translation, yaw and pitch, then
 * eases the actual values toward those goals. The first Update after activation subscribes the
 * handlers, and Deactivate unsubscribes them and clears the table. UpdateTransform, called from
 * Create and Activate, picks up the current aircraft and places the camera beside it.
 */
namespace Alvatec.InfiniteRunway.Core
{
	using System;

	/// <summary>
	/// General camera type.
	/// </summary>
	public class FormationCam : AutoFovCamera
	{
		/// <summary>
		/// Zoom bounds. They clamp targetFov and turn the current Fov into a 0..1 sensitivity
		/// factor. Create adapts them for the device, and Update sets MaxFov to 120 at the end of
		/// every frame.
		/// </summary>
		double MinFov;
		double MaxFov;
		/// <summary>
		/// Goals that yaw and pitch chase each frame; the touch gestures change these rather than
		/// the angles themselves.
		/// </summary>
		private double targetPitch;
		private double targetYaw;
		private bool airplaneRelative;
		private Alvatec.Framework.MatrixD localToAirplaneTransform;
		/// <summary>
		/// Camera offset in the aircraft's frame for airplane-relative mode; Update moves it by
		/// drag input and pulls it back onto a 250-unit sphere when it strays farther.
		/// </summary>
		private Alvatec.Framework.Vector3D localPosition;
		protected bool directMotion;
		protected bool lockPosition;
		private Coordinate initialLocation;
		/// <summary>
		/// Anchor for the 5000-unit leash in Update; a frame whose new translation lands farther
		/// away keeps the previous translation.
		/// </summary>
		private Alvatec.Framework.Vector3D initialPosition;
		private double initialAltitude;
		/// <summary>
		/// Cleared by Deactivate so the next Update re-attaches the touch handlers.
		/// </summary>
		private bool eventsInitialized;
		private Alvatec.Framework.Vector3D initialVelocity;
		private Alvatec.Framework.Vector3D targetAircraftPositionD;
		private Alvatec.Framework.Vector3D currentAircraftPosition;
		private bool buttonPressed;
		private int previousScrollWheelOffset;
		private float xDelta;
		private float yDelta;
		private float yAngle;
		private float xAngle;
		private float targetXAngle;
		private float targetYAngle;
		/// <summary>
		/// Zoom goal that Fov eases toward; pinch and tilt gestures move it within MinFov..MaxFov,
		/// and Activate copies the current Fov into it.
		/// </summary>
		private double targetFov;
		/// <summary>
		/// Smoothed strafe rates; their goals come from the left-side finger's displacement, and
		/// these ease toward them at 1.5 per second.
		/// </summary>
		private double motionMultX;
		private double motionMultY;
		private double targetMotionMultX;
		private double targetMotionMultY;
		/// <summary>
		/// Device pitch captured when a right-side rotation drag begins; tilting away from it while
		/// the drag lasts zooms.
		/// </summary>
		private float initialPitchValue;
		private bool rotationInProgress;

		/// <summary>
		/// Gets or sets the camera position relative to the aircraft.
		/// </summary>
		public Alvatec.Framework.Vector3D LocalPosition
		{
			get => this.localPosition;
			set => this.localPosition = value;
		}

        /// <summary>
        /// Airplane-relative cameras ride with the aircraft and have 3D sound turned off; all start
        /// with position unlocked.
        /// </summary>
        public FormationCam(bool airplaneRelative = false)
        {
            lockPosition = false;
            this.airplaneRelative = airplaneRelative;
            if (airplaneRelative)
            {
                Use3DSound = false;
            }
        }

        public override void Create()
        {
            // Ground clearance and model visibility are assigned before base.Create runs.
            minGroundDistance = 0.35;

            ShowAircraftModel = true;
            base.Create();

			this.MinFov = 0.1f;
			this.MaxFov = 75.0;

			// Bounds are assigned in raw degrees first and then passed through the device
			// adaptation.
			this.MinFov = CameraBase.AdaptFovForDevice(this.MinFov);
			this.MaxFov = CameraBase.AdaptFovForDevice(this.MaxFov);

			// Runs after the bounds exist; with a current aircraft it also moves the camera beside
			// it.
			this.UpdateTransform();
		}

		protected override void SetDiscreetCameraPosition()
		{
			// Set the camera's position to a local tangent frame at the defined latitude and longitude
			// with the specified yaw, pitch, and roll.
			double latRad = Alvatec.Framework.MathHelperD.ToRadians(this.latitude);
			double lonRad = Alvatec.Framework.MathHelperD.ToRadians(this.longitude);
			Alvatec.Framework.MatrixD transformd = Alvatec.Framework.MatrixD.Identity;
			// Latitude and longitude are stored in degrees and converted above; altitude and the
			// three angles are passed unconverted.
			Alvatec.Framework.Geodesy.LatLonToTagentFrame(Alvatec.Framework.Ellipsoid.Default, latRad, lonRad, this.altitude, this.yaw, this.pitch, this.roll, out transformd);
			this.Transform = transformd;

			// The base step runs after Transform already holds the new pose.
			base.SetDiscreetCameraPosition();
		}

        /// <summary>
        /// With a current aircraft, this makes it the target, records its position, builds a level
        /// frame turned by its true course, derives a velocity from ground speed and moves the
        /// camera beside it. With no aircraft it changes nothing.
        /// </summary>
        protected void UpdateTransform(float altitudeOffset = 0.0f, bool airportCamera = false)
		{
			Alvatec.Framework.MatrixD aircraftFrame = default;
			if (InfiniteRunwayCore.Instance.CurrentAircraft != null)
			{
				this.targetAircraft = InfiniteRunwayCore.Instance.CurrentAircraft;
				currentAircraftPosition = this.targetAircraft.State.Transformation.Translation;
				targetAircraftPositionD = currentAircraftPosition;

				var aircraft = InfiniteRunwayCore.Instance.CurrentAircraft;
				// Altitude is converted from feet to metres, and yaw is the negated true course in
				// radians, with pitch and roll zero.
				Alvatec.Framework.Geodesy.LatLonToTagentFrame(
					Alvatec.Framework.Ellipsoid.Default,
					aircraft.State.Location.LatitudeRad,
					aircraft.State.Location.LongitudeRad,
					FlightSimUtils.ConvertFeetToMeters(aircraft.State.AltitudeMSL),
					Alvatec.Framework.MathHelperD.ToRadians(-aircraft.State.CourseTrue),
					0,
					0,
					out aircraftFrame);

				float groundSpeed = aircraft.State.GroundSpeed;
				this.initialVelocity = aircraftFrame.Forward * groundSpeed;
				// Places the camera along the aircraft's right axis at twice its bounding radius,
				// so a radius of 15 puts it 30 units out. Update's tracking branch then aims from
				// this point.
				this.cameraPositionD = aircraft.State.Transformation.Translation + aircraft.State.Transformation.Right * aircraft.Configuration.BoundingRadius * 2.0;
			}
		}

		/// <summary>
		/// Activate.
		/// </summary>
		internal override void Activate()
		{
			// Syncing the zoom goal stops the first frame from easing toward a stale target.
			this.targetFov = this.Fov;
			this.UpdateTransform();
			base.Activate();
		}

        /// <summary>
        /// Deactivate.
        /// </summary>
        internal override void Deactivate()
        {
            // Forces the next Update to re-subscribe if this camera is activated again.
            this.eventsInitialized = false;

            JoystickPanningArea.Instance.JoystickPanningAreaFingerMoved -= this.HandleFingerMoved;
            JoystickPanningArea.Instance.FingerPressed -= this.HandleFingerPressed;
            JoystickPanningArea.Instance.FingerReleased -= this.HandleFingerReleased;
            JoystickPanningArea.Instance.FingerDoubleTap -= this.Instance_FingerDoubleTap;

            // Drops touches still held so they don't drive the camera after reactivation.
            this.ReleaseAllFingers();

            base.Deactivate();
        }

        private void Instance_FingerDoubleTap(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// One touch slot, where ID -1 marks it free. LastFingerPosition and Position hold the two
        /// latest samples, FingerDownPosition holds the press point, and LastUpdate holds the
        /// TickCount of the latest event.
        /// </summary>
        class FingerInfo
        {
            public int ID;

            public int LastUpdate { get; internal set; }

            public Alvatec.Framework.Vector2D LastFingerPosition;
            public Alvatec.Framework.Vector2D FingerDownPosition;

            public TouchActionEventArgs Data;
            public bool IsDown;
            public Alvatec.Framework.Vector2D Position;
        }

        double speed = 1.0;
        double bkpFov = 45;
        /// <summary>
        /// Two slots, so at most two touches are tracked; a third press finds no free slot and is
        /// ignored.
        /// </summary>
        FingerInfo[] fingers = new FingerInfo[]
                            {
                                new FingerInfo() { ID = -1 },
                                new FingerInfo() { ID = -1 }
                            };
        Alvatec.Framework.Vector2D lastMousePos = Alvatec.Framework.Vector2D.Zero;

        /// <summary>
        /// Frees whichever slot holds the released touch; a release for an untracked ID changes
        /// nothing.
        /// </summary>
        private void HandleFingerReleased(object sender, TouchActionEventArgs e)
        {
            for (int i = 0; i < this.fingers.Length; ++i)
            {
                FingerInfo finger = this.fingers[i];
                if (finger.ID == e.ID)
                {
                    finger.Data = null;
                    finger.ID = -1;
                    finger.IsDown = false;
                }
            }
        }

        private void HandleFingerPressed(object sender, TouchActionEventArgs e)
        {
            // This check prevents the VP from reacting to the input
            if (UIManager.IsInputCaptured())
            {
                return;
            }

            // Claims the first free slot. All three positions start at the press point, so the
            // first per-move delta and the joystick displacement both start from zero.
            for (int i = 0; i < this.fingers.Length; ++i)
            {
                FingerInfo finger = this.fingers[i];
                if (finger.ID == -1)
                {
                    finger.LastUpdate = Environment.TickCount;

                    finger.ID = e.ID;
                    finger.Data = e;
                    finger.LastFingerPosition.X = e.Position.X;
                    finger.LastFingerPosition.Y = e.Position.Y;
                    finger.FingerDownPosition.X = e.Position.X;
                    finger.FingerDownPosition.Y = e.Position.Y;
                    finger.Position.X = e.Position.X;
                    finger.Position.Y = e.Position.Y;
                    finger.IsDown = true;
                    break;
                }
            }
        }

        /// <summary>
        /// True when either slot holds a live touch.
        /// </summary>
        private bool IsAnyFingerPressed()
        {
            for (int i = 0; i < this.fingers.Length; ++i)
            {
                FingerInfo finger = this.fingers[i];
                if (finger.IsDown)
                {
                    return true;
                }
            }

            return false;
        }

        private void HandleFingerMoved(object sender, TouchActionEventArgs e)
        {
            // Introduce a timeout in case we missed a finger release
            bool found = false;
            for (int i = 0; i < this.fingers.Length; ++i)
            {
                FingerInfo finger = this.fingers[i];
                if (finger.ID == e.ID)
                {
                    found = true;
                    finger.LastUpdate = Environment.TickCount;

                    // The old position shifts into LastFingerPosition before the new one is
                    // stored, so LastFingerPosition minus Position is the last per-event movement
                    // that Update reads.
                    finger.LastFingerPosition.X = finger.Position.X;
                    finger.LastFingerPosition.Y = finger.Position.Y;

                    finger.Position.X = e.Position.X;
                    finger.Position.Y = e.Position.Y;
                }
            }

            // A move from an untracked touch suggests a release was missed, so any slot without an
            // event for over 250 ms is freed. For example, a slot last updated at tick 10000 is
            // reset by such a move at tick 10300.
            if (!found)
            {
                // check to see if a finger should be reset
                for (int i = 0; i < this.fingers.Length; ++i)
                {
                    FingerInfo finger = this.fingers[i];
                    if (finger.IsDown && Environment.TickCount - finger.LastUpdate > 250)
                    {
                        this.ResetFinger(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a slot to the free state; positions are left and get overwritten on the next
        /// press.
        /// </summary>
        private void ResetFinger(int index)
        {
            FingerInfo finger = this.fingers[index];

            finger.IsDown = false;
            finger.ID = -1;
            finger.Data = null;
            finger.LastUpdate = 0;
        }

		/// <summary>
		/// Releases all fingers.
		/// </summary>
        private void ReleaseAllFingers()
        {
            for (int i = 0; i < this.fingers.Length; ++i)
            {
                FingerInfo finger = this.fingers[i];
                this.ResetFinger(i);
            }
        }

		/// <summary>
		/// Gets or sets the target aircraft.
		/// </summary>
		/// <value>The aircraft targeted by the camera.</value>
        public override AircraftBase TargetAircraft
        {
            get => this.targetAircraft;
            set
            {
                this.targetAircraft = value;
                // Switching target keeps the camera where its current transform puts it; the
                // tracking branch of Update then aims from that point.
                this.cameraPositionD = this.transformD.Translation;
            }
        }

        Alvatec.Framework.Vector2D motionVector = Alvatec.Framework.Vector2D.Zero;
        Alvatec.Framework.Vector2D rotationVector = Alvatec.Framework.Vector2D.Zero;
        Alvatec.Framework.Vector3D direction = Alvatec.Framework.Vector3D.Zero;
        Alvatec.Framework.Vector3D targetDirection = Alvatec.Framework.Vector3D.Zero;
        double cameraMotionSpeed = 1.0;
        double cameraRotationSpeed = 0.25;
        System.Collections.Generic.List<Alvatec.Framework.MatrixD> positionList = new System.Collections.Generic.List<Alvatec.Framework.MatrixD>();

        public bool OverridePosition { get; internal set; }

        /// <summary>
        /// With no target and input not captured, the touch branch selected by directMotion steers
        /// the camera. With a target, the camera aims at the aircraft. Airplane-relative cameras
        /// without a target then follow the current aircraft at localPosition.
        /// </summary>
        public override void Update(double dt)
        {
            if (!this.eventsInitialized)
            {
                // Always remove these event handlers for the case where we deactivate this camera and lose track of it
                this.eventsInitialized = true;

                // Removing first keeps a handler from being attached twice; removing a handler
                // that is not attached has no effect.
                JoystickPanningArea.Instance.JoystickPanningAreaFingerMoved -= this.HandleFingerMoved;
                JoystickPanningArea.Instance.FingerPressed -= this.HandleFingerPressed;
                JoystickPanningArea.Instance.FingerReleased -= this.HandleFingerReleased;
                JoystickPanningArea.Instance.FingerDoubleTap -= this.Instance_FingerDoubleTap;

                JoystickPanningArea.Instance.JoystickPanningAreaFingerMoved += this.HandleFingerMoved;
                JoystickPanningArea.Instance.FingerPressed += this.HandleFingerPressed;
                JoystickPanningArea.Instance.FingerReleased += this.HandleFingerReleased;
                JoystickPanningArea.Instance.FingerDoubleTap += this.Instance_FingerDoubleTap;
            }

            // Cleared every frame and raised again by the touch branches while they drive zoom
            // themselves.
            this.DisableFov = false;

            if (this.targetAircraft == null && !UIManager.IsInputCaptured())
            {
                if (this.directMotion)
				{
					if (JoystickPanningArea.Instance.Enabled)
					{
						if (this.fingers[0].IsDown && this.fingers[1].IsDown)
						{
							this.DisableFov = true;
							// Pinch compares the finger gap before and after the last move.
							// Spreading the fingers makes l2 larger and l1 - l2 negative, so
							// targetFov shrinks and the view zooms in.
							double l1 = (this.fingers[0].LastFingerPosition - this.fingers[1].LastFingerPosition).Length();
							// Zoom speed scales with how wide the view is, with a floor of 0.1.
							// With Fov halfway between the bounds, mult is 0.5 * 20 = 10.
							double mult = Math.Max(0.1, (this.Fov - this.MinFov) / (this.MaxFov - this.MinFov)) * 20.0;
							double l2 = (this.fingers[0].Position - this.fingers[1].Position).Length();
							int dl = UIUtils.ScaleToReferenceDPI((float)(l1 - l2)) * 5;
							int sm = UIUtils.ScaleForCurrentDPI(10);
							// dl / sm is integer division, so steps are truncated. A dl of 25 and
							// an sm of 10 give 2, and any dl smaller in size than sm gives no
							// change.
							double tf = this.targetFov + (dl / sm) * dt * mult;
							double maxFov = this.MaxFov;
							double minFov = this.MinFov;
							double orig = (tf < minFov) ? minFov : tf;
							this.targetFov = orig > maxFov ? maxFov : orig;
						}
						else
						{
							const double ms = 20.01;
							// direction eases toward targetDirection at about 20 per second; its X
							// and Z feed the translation in camMov below.
							this.direction.X += (this.targetDirection.X - this.direction.X) * dt * ms;
							this.direction.Z += (this.targetDirection.Z - this.direction.Z) * dt * ms;

							bool downLeft = this.fingers[0].IsDown;

							Alvatec.Framework.Vector2D motion = Alvatec.Framework.Vector2D.Zero;
							if (downLeft)
							{
								// Only the first slot's per-event movement turns the view.
								motion = this.fingers[0].LastFingerPosition - this.fingers[0].Position;
							}

							if (downLeft)
							{

								// Look speed shrinks when zoomed in, with a floor of 0.01, so a
								// drag turns the view less at narrow fields of view.
								double m = Math.Max(0.01f, (this.Fov - this.MinFov) / (this.MaxFov - this.MinFov));
								this.targetYaw += motion.X * 0.01 * m;
								this.targetPitch += motion.Y * 0.01 * m;
							}

							const double mul = 8.5;
							// At dt 0.016, yaw and pitch cover 13.6% of the remaining gap this
							// frame. Pitch is then kept within ±1.5 radians.
							this.yaw += (this.targetYaw - this.yaw) * dt * mul;
							this.pitch += (this.targetPitch - this.pitch) * dt * mul;
							this.pitch = Math.Max(-1.5, Math.Min(1.5, this.pitch));

							Alvatec.Framework.MatrixD transformd = Alvatec.Framework.MatrixD.Identity;
							Alvatec.Framework.Vector3D pos = this.Position;
							Alvatec.Framework.MatrixD camMov = Alvatec.Framework.MatrixD.CreateTranslation(this.direction.X * this.speed * dt, 0, -this.direction.Z * this.speed * dt);
							Alvatec.Framework.MatrixD t1 = Alvatec.Framework.MatrixD.CreateFromYawPitchRoll(this.yaw, this.pitch, this.roll);
							// camMov comes before the rotation and the tangent frame at the
							// camera's position comes last, so yaw and pitch are measured from the
							// local horizon there.
							Alvatec.Framework.MatrixD final = camMov * t1;
							Alvatec.Framework.Geodesy.WorldToTangentFrame(Alvatec.Framework.Ellipsoid.Default, ref pos, 0, 0, 0, out transformd);
							this.Transform = final * transformd;
						}
					}

						// A zero goal, as before any Activate, is replaced by the current Fov so
						// the ease below does not pull the view to zero.
						if (this.targetFov == 0)
						{
							this.targetFov = this.Fov;
						}

						this.Fov += (this.targetFov - this.Fov) * dt * 6.0;
					}
					else
					{
						// The same 250 ms stale-touch timeout as in HandleFingerMoved, checked
						// every frame here.
						for (int i = 0; i < this.fingers.Length; ++i)
						{
							FingerInfo finger = this.fingers[i];

							if (finger.IsDown && Environment.TickCount - finger.LastUpdate > 250)
							{
								this.ResetFinger(i);
							}
						}

						var fingerDiff1 = fingers[0].LastFingerPosition - fingers[0].Position;
						var fingerDiff2 = fingers[1].LastFingerPosition - fingers[1].Position;

						//assume video on left side and map on the right
						int videoWidth = InfiniteRunwayGame.Instance.Graphics.GraphicsDevice.Viewport.Bounds.Width / 2;
						// With the position locked, the split moves to x = 0, so touches count as
						// right-side and rotate or zoom instead of strafing.
						if (lockPosition)
						{
							videoWidth = 0;
						}

						// Two touches in the right half form a pinch; here the zoom rate is fixed
						// at 15 rather than scaled by the current field of view.
						if ((fingers[0].IsDown && fingers[0].Position.X > videoWidth) && (fingers[1].IsDown && fingers[1].Position.X > videoWidth))
						{
							this.DisableFov = true;

							const double mult = 15.0;
							double l1 = (this.fingers[0].LastFingerPosition - this.fingers[1].LastFingerPosition).Length();
							double l2 = (this.fingers[0].Position - this.fingers[1].Position).Length();
							int dl = UIUtils.ScaleToReferenceDPI((float)(l1 - l2)) * 5;
							int sm = UIUtils.ScaleForCurrentDPI(10);
							double tf = this.targetFov + (dl / sm) * dt * mult;
							double maxFov = this.MaxFov;
							double minFov = this.MinFov;
							double orig = (tf < minFov) ? minFov : tf;
							this.targetFov = orig > maxFov ? maxFov : orig;
						}
						else
						{
							this.DisableFov = true;

							// move up down strafe left right
							motionVector.X = 0;
							motionVector.Y = 0;

							const double strafeMultiplier = 2.0;

							rotationVector.X = 0;
							rotationVector.Y = 0;

							// A left-half touch works as a virtual joystick: motionVector is the
							// press point minus the current point, and it holds while the finger
							// stays. If both slots qualify, slot 1 is written last and wins.
							if (fingers[0].IsDown && fingers[0].FingerDownPosition.X <= videoWidth)
							{
								Alvatec.Framework.Vector2D.Subtract(ref fingers[0].FingerDownPosition, ref fingers[0].Position, out motionVector);
							}

							if (fingers[1].IsDown && fingers[1].Position.X <= videoWidth)
							{
								Alvatec.Framework.Vector2D.Subtract(ref fingers[1].FingerDownPosition, ref fingers[1].Position, out motionVector);
							}

							bool rotateDown = false;
							// A touch that began in the right half drives rotation the same way,
							// and the device pitch when rotation starts becomes the tilt baseline.
							if (fingers[0].IsDown && fingers[0].FingerDownPosition.X > videoWidth)
							{
								Alvatec.Framework.Vector2D.Subtract(ref fingers[0].FingerDownPosition, ref fingers[0].Position, out rotationVector);

								if (!rotationInProgress)
								{
									initialPitchValue = -Alvatec.InfiniteRunway.Inputs.MotionHelper.Motion.AttitudeData.Pitch * 0.5f;
								}

								rotateDown = true;
							}

							if (fingers[1].IsDown && fingers[1].FingerDownPosition.X > videoWidth)
							{
								Alvatec.Framework.Vector2D.Subtract(ref fingers[1].FingerDownPosition, ref fingers[1].Position, out rotationVector);

								if (!rotationInProgress)
								{
									initialPitchValue = -Alvatec.InfiniteRunway.Inputs.MotionHelper.Motion.AttitudeData.Pitch * 0.5f;
								}

								rotateDown = true;
							}

							if (rotateDown)
							{
								rotationInProgress = true;
							}
							else
							{
								rotationInProgress = false;
							}

							// Tilt beyond a 0.05 dead zone moves targetFov, keeping its sign. A
							// baseline of 0.20 and a current value of 0.30 give 0.10 - 0.05 =
							// 0.05, which at dt 0.016 and mult 1 raises targetFov by 0.04.
							if (rotationInProgress)
							{
								float pitchValue = -Alvatec.InfiniteRunway.Inputs.MotionHelper.Motion.AttitudeData.Pitch * 0.5f;
								float pitchdelta = Math.Abs(pitchValue - this.initialPitchValue);
								float AXLEDEADZONE = 0.05f;
								if (pitchdelta < AXLEDEADZONE)
								{
									pitchdelta = 0.0f;
								}
								else
								{
									pitchdelta -= AXLEDEADZONE;
								}

								if (pitchValue - this.initialPitchValue < 0.0f)
								{
									pitchdelta *= -1.0f;
								}

								double mult = Math.Max(0.10, (this.Fov - this.MinFov) / (this.MaxFov - this.MinFov));
								this.targetFov += pitchdelta * dt * 50.0 * mult;
								this.targetFov = Math.Min(Math.Max(this.targetFov, this.MinFov), this.MaxFov);
							}

							int maxMov = UIUtils.ScaleForCurrentDPI(500);
							float fSpeedMult = 15.0f;
							// Airplane-relative cameras strafe at a tenth of the speed: 1.5
							// instead of 15.
							if (airplaneRelative)
							{
								fSpeedMult *= 0.1f;
							}

							// auto motion damping
							if (this.motionVector.X >= 0)
							{
								this.motionVector.X = Math.Max(0, this.motionVector.X - UIUtils.ScaleForCurrentDPI(50));
							}
							else
							{
								this.motionVector.X = Math.Min(0, this.motionVector.X + UIUtils.ScaleForCurrentDPI(50));
							}

							if (this.motionVector.Y > 0)
							{
								this.motionVector.Y = Math.Max(0, this.motionVector.Y - UIUtils.ScaleForCurrentDPI(50));
							}
							else
							{
								this.motionVector.Y = Math.Min(0, this.motionVector.Y + UIUtils.ScaleForCurrentDPI(50));
							}

							double multX = 1.0;
							double multY = 1.0;

							// Goal rates include dt and the speed factor, and the actual rates
							// ease toward them at 1.5 per second, so strafing starts and stops
							// gradually.
							this.targetMotionMultX = Math.Min(this.motionVector.X, maxMov) * dt * fSpeedMult * multX * multX;
							this.targetMotionMultY = Math.Min(this.motionVector.Y, maxMov) * dt * fSpeedMult * multY * multY;
							this.motionMultX += (this.targetMotionMultX - this.motionMultX) * dt * 1.5;
							this.motionMultY += (this.targetMotionMultY - this.motionMultY) * dt * 1.5;

							Alvatec.Framework.MatrixD transformd = this.transformD;

							Alvatec.Framework.Vector3D currTrans = this.transformD.Translation;
							double m = 1.0 * Math.Max(0.1f, (this.Fov - this.MinFov) / (this.MaxFov - this.MinFov));

							// The rotation dead zone is 5% of maxMov. Where maxMov is 500, a
							// rotationVector.X of -125 drops by 25 to 100, gives ml = 100 * 0.016
							// * m * 2 = 3.2 at dt 0.016 and m 1, and is negated to -3.2.
							int vw = maxMov;
							double v3 = vw * 0.05f;
							double ydel = Math.Abs(rotationVector.X);
							double xdel = Math.Abs(rotationVector.Y);
							if (ydel < v3)
							{
								ydel = 0;
							}
							else
							{
								ydel -= v3;
							}

							if (xdel < v3)
							{
								xdel = 0;
							}
							else
							{
								xdel -= v3;
							}

							double ml = Math.Min(ydel, vw) * dt * m * strafeMultiplier;
							double dl = Math.Min(xdel, vw) * dt * m * strafeMultiplier;
							if (rotationVector.X < 0)
							{
								ml *= -1;
							}

							if (rotationVector.Y < 0)
							{
								dl *= -1;
							}

							// From here m is the rotation speed 0.25, so the -3.2 example turns by
							// -3.2 * 0.25 * 0.016 = -0.0128 radians.
							m = this.cameraRotationSpeed;

							// Pitch turns about the camera's own right axis. Yaw then turns about
							// the resulting up axis around the current position, by moving it to
							// the origin, rotating and moving it back.
							transformd = Alvatec.Framework.MatrixD.CreateFromAxisAngle(transformd.Right, dl * m * dt) * transformd;

							currTrans = this.transformD.Translation;

							transformd *= Alvatec.Framework.MatrixD.CreateTranslation(-currTrans);
							transformd *= Alvatec.Framework.MatrixD.CreateFromAxisAngle(transformd.Up, ml * m * dt);
							transformd *= Alvatec.Framework.MatrixD.CreateTranslation(currTrans);

							this.transformD = transformd;

							// derive yaw and pitch out
							this.targetPitch += dl * m * dt;
							this.targetYaw += ml * m * dt;

							// The same angles were added to the goals above, and yaw and pitch
							// ease toward them at 3.5 per second.
							const double mMul = 3.5;
							this.yaw += (this.targetYaw - this.yaw) * dt * mMul;
							this.pitch += (this.targetPitch - this.pitch) * dt * mMul;

							Alvatec.Framework.MatrixD transformd2 = Alvatec.Framework.MatrixD.Identity;
							Alvatec.Framework.Vector3D pos = this.Position;
							// The smoothed strafe rates are multiplied by dt once more here.
							Alvatec.Framework.MatrixD camMov = Alvatec.Framework.MatrixD.CreateTranslation(-this.motionMultX * dt, 0, -this.motionMultY * dt);
							Alvatec.Framework.MatrixD t1 = Alvatec.Framework.MatrixD.CreateFromYawPitchRoll(this.yaw, this.pitch, this.roll);

							// Free cameras rebuild Transform from yaw and pitch in the tangent
							// frame at their position; airplane-relative ones are placed by the
							// block after this branch.
							if (!airplaneRelative)
							{
								Alvatec.Framework.MatrixD final = camMov * t1;

								Alvatec.Framework.Geodesy.WorldToTangentFrame(Alvatec.Framework.Ellipsoid.Default, ref pos, 0, 0, 0, out transformd2);

								Alvatec.Framework.MatrixD result = final * transformd2;
								// Leash: a new translation more than 5000 units from
								// initialPosition is swapped for the previous one, so the view
								// still turns but stops moving.
								if ((result.Translation - this.initialPosition).Length() > 5000)
								{
									result.Translation = currTrans;
								}

								this.Transform = result;
							}

						}

						// In this mode Fov eases at 8 per second.
						this.Fov += (this.targetFov - this.Fov) * dt * 8;
					}

				}
				else if (this.targetAircraft != null)
				{
					// A disposed aircraft, or one without state, is dropped, and the free branches
					// take over from the next frame.
					if (this.targetAircraft.IsDisposed || this.targetAircraft.State == null)
					{
						this.targetAircraft = null;
					}
					else
					{
						this.targetPositionD = this.targetAircraft.TransformationD.Translation;

						// Aims from cameraPositionD, which this branch leaves in place, at the
						// aircraft, using the aircraft's local vertical as up.
						this.SetViewMatrix(this.cameraPositionD, this.targetAircraft.TransformationD.Translation, this.targetAircraft.State.TangentFrame.Up);
					}
				}

				// Strafe input moves localPosition along the view's rotated axes, yaw and pitch
				// orient the view, and the result is expressed in the current aircraft's frame.
				// This block also runs while UI input is captured.
				if (this.targetAircraft == null && this.airplaneRelative)
				{
					Alvatec.Framework.MatrixD transformd = Alvatec.Framework.MatrixD.Identity;
					Alvatec.Framework.Vector3D pos = this.Position;
					Alvatec.Framework.MatrixD camMov = Alvatec.Framework.MatrixD.CreateTranslation(-this.motionMultX * dt, 0, -this.motionMultY * dt);
					Alvatec.Framework.MatrixD t1 = Alvatec.Framework.MatrixD.CreateFromYawPitchRoll(this.yaw, this.pitch, this.roll);
					Alvatec.Framework.MatrixD finalMat1 = camMov * t1;
					Alvatec.Framework.MatrixD t2 = Alvatec.Framework.MatrixD.CreateTranslation(this.localPosition);
					Alvatec.Framework.MatrixD final1 = finalMat1 * t2;
					this.localPosition = final1.Translation;
					// Offsets beyond 250 are scaled back onto the sphere, so (300, 0, 400), with
					// length 500, becomes (150, 0, 200).
					if (this.localPosition.Length() > 250)
					{
						Alvatec.Framework.Vector3D local = this.localPosition;
						local.Normalize();
						local *= 250;
						this.localPosition = local;
					}

					// Without a current aircraft the camera keeps its last transform.
					var currentAircraft = InfiniteRunwayCore.Instance.CurrentAircraft;
					if (currentAircraft != null && !currentAircraft.IsDisposed)
					{
						// Multiplying by the aircraft's transform carries both the offset and the
						// view angles along as the aircraft moves and turns.
						this.Transform = final1 * currentAircraft.TransformationD;
					}
				}

				base.Update(dt);

				// This runs after base.Update, so from the second frame on every zoom clamp uses
				// 120 in place of the device-adapted bound from Create.
				this.MaxFov = 120f;
			}

        public override string ToString()
        {
            // Airplane-relative cameras report their assigned CameraName, and all others report a
            // fixed label.
            if (this.airplaneRelative)
            {
                return this.CameraName;
            }

            return "FormationCam";
        }

		/// <summary>
        /// Gets or sets the name of the camera.
        /// </summary>
		/// <value>The name of the camera.</value>
        public string CameraName { get; set; }
	}
}
