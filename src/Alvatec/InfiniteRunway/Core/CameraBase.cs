/*
 * Holds a camera's pose and links it to world coordinates. Local position and rotation components
 * are exposed as Altitude, Yaw, Pitch and Roll. Location converts between the world position and
 * geodetic coordinates. Each Transform assignment rebuilds the combined matrix from the local and
 * world parts; Frustum, Location and SetViewMatrix all go through that setter. The class also
 * keeps the camera above the ground through CapCameraElevation. It moves the target aircraft's
 * AircraftPositionReset subscription whenever the target changes, so that event forces an
 * Update(0).
 */
using System;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public abstract partial class CameraBase
    {
        protected double latitude;
        protected double longitude;
        protected double altitude;
        protected double yaw;
        protected double pitch;
        protected double roll;
        double minZModel;

        /// <summary>
        /// Reads and writes the Y component of localPosition; the protected altitude field is not
        /// touched.
        /// </summary>
        public double Altitude
        {
            get
            {
                return localPosition.Y;
            }
            set
            {
                localPosition.Y = value;
            }
        }

        /// <summary>
        /// Latitude and Longitude only store their fields and do not move the camera.
        /// </summary>
        public double Latitude
        {
            set
            {
                latitude = value;
            }
        }

        public double Longitude
        {
            set
            {
                longitude = value;
            }
        }

        /// <summary>
        /// Yaw, Pitch and Roll map to the Y, X and Z components of localRotation.
        /// </summary>
        public double Yaw
        {
            get
            {
                return localRotation.Y;
            }
            set
            {
                localRotation.Y = value;
            }
        }

        public double Pitch
        {
            get
            {
                return localRotation.X;
            }
            set
            {
                localRotation.X = value;
            }
        }

        public double Roll
        {
            set
            {
                localRotation.Z = value;
            }
        }

        protected virtual void SetDiscreetCameraPosition()
        {
        }

        public Coordinate Location
        {
            get
            {
                // Geodesy returns latitude and longitude in radians, and they are converted to
                // degrees. The Coordinate is constructed with longitude before latitude.
                Vector3D position = Position;
                Geodesy.WorldToLatLon(Ellipsoid.Default, ref position, out double lat, out double lon, out double height);
                return new Coordinate(MathHelperD.ToDegrees(lon), MathHelperD.ToDegrees(lat), height);
            }
            set
            {
                // Builds the camera transform from a coordinate: the planet's tangent frame there,
                // looking north. Elevation is recalculated only after the new transform is in place.
                Geodesy.LatLonToTagentFrame(Ellipsoid.Default, value.LatitudeRad, value.LongitudeRad, value.Altitude, 0, 0, 0, out MatrixD frame);
                Transform = frame;
                CalculateCameraElevation();
            }
        }

        public double DistanceToHorizon { get; private set; }

        public CameraRotationType RotationType
        {
            set
            {
                rotationType = value;
            }
        }

        /// <summary>
        /// Unhooks the previous aircraft before hooking the new one, so only the current target's
        /// position reset calls Update(0). Either value may be null.
        /// </summary>
        public virtual AircraftBase TargetAircraft
        {
            get
            {
                return targetAircraft;
            }
            set
            {
                if (targetAircraft != null)
                {
                    targetAircraft.AircraftPositionReset -= AircraftPositionUpdated;
                }
                if (value != null)
                {
                    value.AircraftPositionReset += AircraftPositionUpdated;
                }
                targetAircraft = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigning a frustum also replaces Transform with the frustum's matrix, which moves the
        /// camera.
        /// </summary>
        public BoundingFrustumD Frustum
        {
            get
            {
                return frustum;
            }
            set
            {
                frustum = value;
                Transform = value.Matrix;
            }
        }

        /// <summary>
        /// Computed once when the type is initialized. As a worked example, a formation field of 60
        /// by 45 gives 0.75, and a default FovX of 60 then makes the starting fov 80.
        /// </summary>
        static double fovAspectRatioMult = (double)Settings.DefaultFormationField.FovY / (double)Settings.DefaultFormationField.FovX;

        private double fov = Settings.DefaultField.FovX / fovAspectRatioMult;

        public double Fov
        {
            get
            {
                return fov;
            }
            set
            {
                // The projection (GetProjectionMatrix) takes the field of view from here.
                fov = value;
            }
        }

        public double AltitudeAGL
        {
            get;
            protected set;
        }

        public bool IsViewNative { get; }

        /// <summary>
        /// Every assignment recomputes matrix as localTransform times transform, so matrix follows
        /// each new transform.
        /// </summary>
        public MatrixD Transform
        {
            get
            {
                return transform;
            }
            set
            {
                transform = value;
                matrix = localTransform * transform;
            }
        }

        public double Near
        {
            set
            {
            }
        }

        public double Far
        {
            set
            {
            }
        }

        /// <summary>
        /// ShowAircraftModelChanged runs on every assignment, even when the value is unchanged.
        /// </summary>
        public bool ShowAircraftModel
        {
            get
            {
                return showAircraftModel;
            }
            set
            {
                showAircraftModel = value;
                ShowAircraftModelChanged(value);
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }

        /// <summary>
        /// The starting pitch is the glide slope angle minus the look-down angle minus the start
        /// pitch, converted from degrees. For example, 3 - 10 - 0 gives -7 degrees, about -0.122
        /// radians.
        /// </summary>
        public virtual void Create()
        {
            ShowAircraftModel = true;

            AttachedToPlane = false;

            pitch = MathHelperD.ToRadians(
                Settings.GlideSlope.OpenAlvatecDefaultGlideSlopeAngle -
                Settings.GlideSlope.LookDownAngle -
                Settings.GlideSlope.StartPitch);
        }

        /// <summary>
        /// Removes the handler so the last target's event no longer reaches this camera.
        /// </summary>
        public virtual void Destroy()
        {
            if (targetAircraft != null)
            {
                targetAircraft.AircraftPositionReset -= AircraftPositionUpdated;
            }
        }

        /// <summary>
        /// A zero dt refreshes state without advancing time-based easing in overrides, such as the
        /// offset smoothing in AutoFovCamera.
        /// </summary>
        void AircraftPositionUpdated(object sender, EventArgs e)
        {
            Update(0);
        }

        protected virtual void ForceImmediateCameraUpdate()
        {

        }

        /// <summary>
        /// Ground elevation is refreshed on each update unless DisableAltitudeAGL is set.
        /// </summary>
        public virtual void Update(double dt)
        {
            if (!DisableAltitudeAGL)
            {
                CalculateCameraElevation();
            }
        }

        internal virtual void Activate()
        {
            isActive = true;
        }

        internal virtual void Deactivate()
        {
            isActive = false;
        }

        /// <summary>
        /// Replaces the whole transform with a look-at matrix, so any earlier transform is
        /// discarded.
        /// </summary>
        protected void SetViewMatrix(Vector3D cameraPosition, Vector3D targetPosition, Vector3D upVector)
        {
            Transform = CreateLookAt(cameraPosition, targetPosition, upVector);
        }

        /// <summary>
        /// Uses minGroundDistance, which is 10 unless a subclass changes it.
        /// </summary>
        internal void CapCameraElevation(ref Vector3D position)
        {
            CapCameraElevation(ref position, minGroundDistance);
        }

        internal void CapCameraElevation(ref Vector3D position, double minDist)
        {
            // Raises the camera along the ground's normal to minDist above the ground when it is
            // lower. For example, with the ground at 100 and minDist 70, a camera 20 above the
            // ellipsoid goes up to 170.
            Geodesy.WorldToNormal(Ellipsoid.Default, ref position, out Vector3D normal, out double height);
            if (height < groundElevation + minDist)
            {
                Geodesy.NormalToWorld(Ellipsoid.Default, ref normal, groundElevation + minDist, out position);
            }
        }

        public bool IsInside { private get; set; }

        public bool HasVignetting { private get; set; }

        public bool DisableRendering { private get; set; }

        public bool UserInteractionDisabled { get; set; }

        public virtual void Reset()
        {
        }

        public bool Use3DSound { get => use3DSound; set => use3DSound = value; }

        protected double minGroundDistance = 10.0f;
        private CameraRotationType rotationType;
        protected AircraftBase targetAircraft;
        private BoundingFrustumD frustum;
        private double _altitudeAGL;
        private bool isViewNative;
        private bool showAircraftModel;
        private bool resetVelocity;
        private float elevationQueryResult;
        private bool use3DSound;

        public bool DisableTerrainCollision { get; set; }
        public bool DisableAltitudeAGL { get; set; }
        public bool AttachedToPlane { get; internal set; }
    }
}
