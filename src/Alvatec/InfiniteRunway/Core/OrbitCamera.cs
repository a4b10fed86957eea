/*
 * An orbit camera that keeps its target as a unit direction on the planet (CenterLocation) plus an
 * Altitude, and rebuilds its Transform from the ellipsoid tangent frame at that point. Update runs
 * ProcessInputs, ProcessZoom, StepAnimations and UpdateTransform in that order, so velocities set
 * by zoom or callers are integrated and clamped before the frame is rebuilt. Pan and altitude
 * motion come from PlanetAngularVelocity and AltitudeVelocity, which decay every step.
 * CenterToLocation either jumps straight to a target or starts the nested LocationAnimator, whose
 * output replaces the velocities while it runs.
 */
using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
	public class OrbitCamera : CameraBase
	{
		public event EventHandler OnUserInteraction = delegate { };
		public double MaxAltitude = 1E+07;

		private MatrixD tangentFrame = MatrixD.Identity;

		public Vector3D PlanetAngularVelocity = Vector3D.Zero;
		public double MinimumAGL = 1000;

		public Vector3D CenterLocation;
		public double AltitudeVelocity;

		private static readonly double MaxElevationAltitude = 9000;
		private MapTilesManager planet;

		public double CameraYaw;
		private float zoom;

		private Vector2D lastMouseDiff = Vector2D.Zero;
		private Microsoft.Xna.Framework.Vector2 lastMousePos = Microsoft.Xna.Framework.Vector2.Zero;

		/// <summary>
		/// Fraction of a right angle: above GimbalLockAltitude, latitude is limited to 0.9 × 90 =
		/// 81 degrees either side of the equator.
		/// </summary>
		private readonly double GimbalLock = 0.9;
		private readonly double GimbalLockAltitude = 600000;
		private double centerLocationElevation = double.MinValue;

		private static readonly Vector3D defaultCameraPosition = new Vector3D(0, 1, 0);
		private LocationAnimator locationAnimator;
		public override string ToString()
		{
			return "Orbit";
		}
		public override void Create()
		{
			base.Create();
			InitTransform();
			DisableAltitudeAGL = true;
		}

		internal override void Activate()
		{
			planet = MapTilesManager.Instance;
			base.Activate();
		}

		internal override void Deactivate()
		{
			base.Deactivate();
			planet = null;
		}

		/// <summary>
		/// The centre comes from the aircraft position, otherwise from the editor's start airport,
		/// otherwise (0,1,0), since the other components stay zero. That last case equals
		/// defaultCameraPosition, so IsAtDefaultLocation is true. 300000 ft is about 91440 m.
		/// </summary>
		private void InitTransform()
		{
			if(SimInterface.Instance.Aircraft != null)
			{
				Geodesy.LatLonToNormal(MathHelperD.ToRadians(SimInterface.Instance.Aircraft.State.Location.Latitude), MathHelperD.ToRadians(SimInterface.Instance.Aircraft.State.Location.Longitude), out CenterLocation);
			}
			else if(CloudService.SceneryEditor)
			{
				var loc = InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition.Location;
				Geodesy.LatLonToNormal(MathHelperD.ToRadians(loc.Latitude), MathHelperD.ToRadians(loc.Longitude), out CenterLocation);
			}
			else
				CenterLocation.Y = 1;
			Altitude = FlightSimUtils.ConvertFeetToMeters(300000);
			UpdateTransform();
		}
		public void UpdateTransform()
		{
			Vector3D worldPos;
			if(Altitude > GimbalLockAltitude)
			{
				double lat, lon;
				Geodesy.NormalToLatLon(ref CenterLocation, out lat, out lon);
				if(lat > GimbalLock * (Math.PI / 2))
					lat = GimbalLock * (Math.PI / 2);
				else if(lat < -GimbalLock * (Math.PI / 2))
					lat = -GimbalLock * (Math.PI / 2);
				Geodesy.LatLonToNormal(lat, lon, out CenterLocation);
			}
			Geodesy.NormalToWorld(Ellipsoid.Default, ref CenterLocation, Altitude, out worldPos);
			// CameraYaw sets the heading, and the pitch is fixed at minus a right angle.
			Geodesy.WorldToTangentFrame(Ellipsoid.Default, ref worldPos, CameraYaw, -(Math.PI / 2), 0, out tangentFrame);
			Transform = tangentFrame;
		}

		public void ZoomIn(float zoomVal = 0.5f)
		{
			// Only stores a pending factor, which ProcessZoom consumes. centerLocationElevation is
			// double.MinValue until the camera first drops below MaxElevationAltitude, so this
			// check passes until then.
			if(Altitude > centerLocationElevation + 1)
				zoom = zoomVal;
		}

		public void ZoomOut(float zoomVal = 2)
		{
			if(Altitude < MaxAltitude - 1)
				zoom = zoomVal;
		}

		private double TimeMultiplier(double seconds, double dt)
		{
			return seconds * 1000 * MathHelperD.Clamp(dt, 0.001, 0.03);
		}

		#region Action

		private void ProcessInputs(double dt)
		{

		}

		private void ProcessZoom(double dt)
		{
			if(zoom != 0)
			{
				float clampedZoom = zoom;
				// Altitudes under 1000 are treated as 1000. At 5000 m with zoom 0.5, the target is
				// 2500 and the velocity is (2500 - 5000) × 6 = -15000, which Deccelerate then
				// bleeds off.
				double targetAlt = Math.Max(Altitude, 1000) * clampedZoom;

				AltitudeVelocity = (targetAlt - Math.Max(Altitude, 1000)) * 6;
				zoom = 0;
			}
		}

		/// <summary>
		/// Scales the magnitude by (1 - 5·dt). At dt = 0.02 about 90% remains each frame.
		/// </summary>
		private double Deccelerate(double value, double dt)
		{
			var sign = Math.Sign(value);
			var vabs = Math.Abs(value);
			var timeSlow = dt * 5.0;
			var newVabs = vabs - vabs * timeSlow;
			var vnew = sign * newVabs;
			return vnew;
		}

		private void StepAnimations(double dt)
		{

			// While animating, the animator's position and altitude win and both velocities are
			// zeroed.
			if(locationAnimator.Animating)
			{
				AltitudeVelocity = 0;
				PlanetAngularVelocity = Vector3D.Zero;
				locationAnimator.Step(dt);
				CenterLocation = locationAnimator.CurrentPosition;
				Altitude = locationAnimator.CurrentAltitude;
			}
			if(Vector3D.IsNaN(PlanetAngularVelocity) || Vector3D.IsInfinity(PlanetAngularVelocity))
				PlanetAngularVelocity = Vector3D.Zero;
			// Adding the velocity leaves the unit sphere, so the normalize restores a unit
			// direction. It also fixes the non-unit result of the animator's linear blend.
			CenterLocation += PlanetAngularVelocity * dt;
			CenterLocation.Normalize();

			PlanetAngularVelocity.X = Deccelerate(PlanetAngularVelocity.X, dt);
			PlanetAngularVelocity.Y = Deccelerate(PlanetAngularVelocity.Y, dt);
			PlanetAngularVelocity.Z = Deccelerate(PlanetAngularVelocity.Z, dt);

			// A NaN or infinite centre falls back to the default direction.
			if(Vector3D.IsNaN(CenterLocation) || Vector3D.IsInfinity(CenterLocation))
			{
				CenterLocation = defaultCameraPosition;
				PlanetAngularVelocity = Vector3D.Zero;
			}

			if(double.IsNaN(AltitudeVelocity) || double.IsInfinity(AltitudeVelocity))
				AltitudeVelocity = 0;
			Altitude += AltitudeVelocity * dt;

			AltitudeVelocity = Deccelerate(AltitudeVelocity, dt);
			if(double.IsNaN(Altitude) || double.IsInfinity(Altitude))
			{
				Altitude = 1000000;
				AltitudeVelocity = 0;
			}
			// Below 9000 m the floor is MinimumAGL, which also becomes the ZoomIn threshold. Above
			// that, only MaxAltitude caps the value.
			if(Altitude < MaxElevationAltitude)
			{
				centerLocationElevation = MinimumAGL;
				if(Altitude < centerLocationElevation)
					Altitude = centerLocationElevation;
			}
			else if(Altitude > MaxAltitude)
			{
				Altitude = MaxAltitude;
			}
			DisableTerrainCollision = true;
		}
		public void StopAnimations()
		{
			AltitudeVelocity = 0;
			PlanetAngularVelocity = Vector3D.Zero;
			locationAnimator.Stop();
		}

		public bool IsAtDefaultLocation()
		{
			return CenterLocation == defaultCameraPosition;
		}
		/// <summary>
		/// double.MaxValue marks "keep the current altitude".
		/// </summary>
		public void CenterToLocation(Vector3D world, bool animate = false, double altitude = double.MaxValue)
		{
			altitude = altitude == double.MaxValue ? Altitude : altitude;
			Vector3D normal;
			double approxElevation;
			Geodesy.WorldToNormal(Ellipsoid.Default, ref world, out normal, out approxElevation);
			// From the default location the camera snaps to the target at MaxAltitude first, so an
			// animation starts from there rather than from the placeholder direction.
			if(IsAtDefaultLocation())
			{
				CenterLocation = normal;
				Altitude = MaxAltitude;
			}
			if(!animate)
			{
				locationAnimator.Stop();
				if(altitude != Altitude)
				{
					AltitudeVelocity = 0;
					Altitude = altitude;
				}
				if(CenterLocation != normal)
				{
					PlanetAngularVelocity = Vector3D.Zero;
					CenterLocation = normal;
				}
			}
			else
			{
				StopAnimations();
				var diff = Geodesy.Distance(Ellipsoid.Default, CenterLocation, world);
				// Distance over mean radius roughly gives the central angle, capped at 1, so the
				// duration ranges from 2 to 4 seconds. A distance of half the radius gives 0.5 × 2
				// + 2 = 3 s.
				var angle = Math.Min(1, diff / Ellipsoid.Default.MeanRadius);
				var mult = angle * 2 + 2;
				locationAnimator.StartAnim(CenterLocation, Altitude, normal, altitude, mult);
			}
		}

		public override void Update(double dt)
		{
			if(!IsActive)
				return;

			ProcessInputs(dt);
			ProcessZoom(dt);
			StepAnimations(dt);
			UpdateTransform();
			base.Update(dt);
		}
		#endregion

		/// <summary>
		/// This is a struct held in a non-readonly field, so calls such as Step and Stop change the
		/// field itself. Copying it to a local would leave the camera's animator unchanged.
		/// </summary>
		private struct LocationAnimator
		{
			private double animationTime;
			private Vector3D startPosition;
			private Vector3D endPosition;
			private double startAltitude;
			private double endAltitude;
			private double animationDuration;
			private Action<object> OnAnimationEnded;
			private object OnAnimationEndedArg;

			public Vector3D CurrentPosition { get; private set; }
			public double CurrentAltitude { get; private set; }
			public bool Animating { get; private set; }

			public void StartAnim(Vector3D startPosition, double startAltitude, Vector3D endPosition, double endAltitude, double durationSec)
			{
				this.startPosition = startPosition;
				this.startAltitude = startAltitude;
				this.endPosition = endPosition;
				this.endAltitude = endAltitude;
				animationDuration = durationSec;
				animationTime = 0;
				Animating = true;
			}

			public bool Step(double dt)
			{
				// Progress is computed before animationTime advances, so each frame shows the
				// previous time. The last frame inside the duration hits progress 1 exactly only
				// if the times line up.
				if(animationTime <= animationDuration)
				{
					Animating = true;
					animationTime = Math.Max(Math.Min(animationTime, animationDuration), 0);
					startAltitude = Math.Max(0, startAltitude);
					endAltitude = Math.Max(0, endAltitude);
					var progress = animationTime / animationDuration;
					var distance = Geodesy.Distance(Ellipsoid.Default, startPosition, endPosition);
					var sq = progress * progress;
					// The curve p²/(2p² - 2p + 1) is symmetric ease-in/out: 0 at the start, 0.5 at
					// p = 0.5, and 1 at the end.
					var eased = sq / (2 * (sq - progress) + 1);
					animationTime += dt;
					// The cosine term is 0 at both ends and 1 at mid-animation. This lifts the
					// altitude by up to half the travel distance, never more than the mean radius,
					// so long moves arc upward.
					var arc = Math.Min(distance / 2, Ellipsoid.Default.MeanRadius) * (float)(Math.Cos(progress * 2 * Math.PI + Math.PI) / 2 + 0.5);
					CurrentAltitude = (float)MathHelperD.Lerp(startAltitude, endAltitude, progress) + arc;
					// Linear blending of unit vectors yields a shorter vector mid-way, and
					// StepAnimations normalizes it afterwards.
					CurrentPosition = Vector3D.Lerp(startPosition, endPosition, eased);
					return true;
				}
				// The first Step past the duration snaps to the end values through Stop and still
				// returns true. Later calls return false.
				if(Animating)
				{
					Stop();
					return true;
				}
				return false;
			}

			public void Stop()
			{
				if(Animating)
				{
					CurrentAltitude = endAltitude;
					CurrentPosition = endPosition;
					if(OnAnimationEnded != null)
					{
						OnAnimationEnded(OnAnimationEndedArg);
						OnAnimationEnded = null;
						OnAnimationEndedArg = null;
					}
					Animating = false;
				}
				// Pushing the time to MaxValue makes later Step calls skip the animation branch
				// until StartAnim resets it.
				animationTime = double.MaxValue;
			}
		}
	}

}
