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

        public double Altitude
        {
            set
            {
                localPosition.Y = value;
            }
        }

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
            set
            {
                // Builds the camera transform from a coordinate: tilt -90° about X, spin by
                // longitude + 180 wrapped to 0..360 (-180 becomes 0, 90 becomes 270), tilt by
                // latitude, then apply the planet world transform. Elevation is recalculated only
                // after the new transform is in place.
                Transform = MatrixD.CreateRotationX(MathHelper.ToRadians(-90)) * MatrixD.CreateRotationZ(MathHelper.ToRadians((float)(value.Longitude + 180) % 360)) * MatrixD.CreateRotationX(MathHelper.ToRadians((float)value.Latitude)) * Planet.WorldTransform;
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

        public virtual AircraftBase TargetAircraft
        {
            get
            {
                return targetAircraft;
            }
            set
            {
                // The old aircraft is unsubscribed before the new one is subscribed, so the camera
                // listens to at most one aircraft. Reassigning the same aircraft leaves a single
                // handler, and null just detaches.
                if (targetAircraft != null)
                {
                    targetAircraft.PositionUpdated -= AircraftPositionUpdated;
                }
                if (value != null)
                {
                    value.PositionUpdated += AircraftPositionUpdated;
                }
                targetAircraft = value;
            }
        }

        public BoundingFrustumD Frustum
        {
            get
            {
                return frustum;
            }
            set
            {
                frustum = value;
                // Setting the frustum also replaces Transform, which recomputes the combined
                // matrix.
                Transform = value.Matrix;
            }
        }

        /// <summary>
        /// FovY/FovX ratio of the formation field, computed once for all cameras.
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
                // Every planet gets a uniform scale of 1 - atan(rad(fov) / 2 * 0.35) plus the
                // current yaw/pitch. For example, fov 60 gives atan(0.183) ≈ 0.181, so the scale
                // is about 0.82. Each assignment rebuilds all planets and the frustum.
                Matrix4x4 value2 = Matrix4x4.CreateRotationX(MathHelper.ToRadians(-90.0));
                Matrix projection = Matrix.CreateScale(new Vector3((float)(1.0 - Math.Atan(MathHelper.ToRadians(value) / 2.0 * 0.35))));
                projection = projection * MatrixD.ConvertToXnaDiscardTranslation(value2);
                foreach (IPlanet planet in InRunway.Instance.Planets)
                {
                    planet.Transform = projection * MatrixD.ConvertToXnaDiscardTranslation(Matrix3X3D.CreateFromYawPitchRoll(-yaw, pitch, 0.0));
                }
                // The frustum is rebuilt from the inverted current transform before the new fov
                // value is stored.
                Frustum = new BoundingFrustumD(Transform.Inverted);
                fov = value;
            }
        }

        public double AltitudeAGL
        {
            get;
            protected set;
        }

        public bool IsViewNative { get; }

        public MatrixD Transform
        {
            get
            {
                return transform;
            }
            set
            {
                transform = value;
                // The combined matrix is local then world and has to be recomputed whenever
                // transform changes.
                matrix = localTransform * transform;
            }
        }

        public double Near
        {
            set
            {
                // With no frustum yet, the near value is not kept anywhere.
                if (Frustum != null)
                {
                    Frustum.Near = value;
                    Frustum.UpdateInternals();
                }
            }
        }

        public double Far
        {
            set
            {
            }
        }

        public bool ShowAircraftModel
        {
            get
            {
                return showAircraftModel;
            }
            // The hide flag is updated before the camera activates or deactivates. When this
            // camera is not the current one, showing the model deactivates it and hiding the model
            // activates it.
            set
            {
                showAircraftModel = value;
                if (value == true)
                {
                    InRunway.Instance.Simulation.RemoveFlags(GameFlags.HideModelVisible);
                    if (InRunway.Instance.CurrentCamera != this)
                    {
                        Deactivate();
                    }
                }
                else
                {
                    InRunway.Instance.Simulation.AddFlags(GameFlags.HideModelVisible);
                    if (InRunway.Instance.CurrentCamera != this)
                    {
                        Activate();
                    }
                }
            }
        }

        public bool IsActive
        {
            set
            {
                isActive = value;
            }
        }

        public virtual void Create()
        {
            // This goes through the ShowAircraftModel setter, so Create can call Deactivate when
            // this camera is not current.
            ShowAircraftModel = true;

            AttachedToPlane = false;

            // Starting pitch in radians: the default glide slope minus the look-down angle and the
            // start pitch.
            pitch = MathHelper.ToRadians(
                Settings.GlideSlope.OpenAlvatecDefaultGlideSlopeAngle -
                Settings.GlideSlope.LookDownAngle -
                Settings.GlideSlope.StartPitch);
        }

        public virtual void Destroy()
        {
            // Detaches the position handler so a destroyed camera stops updating.
            if (targetAircraft != null)
            {
                targetAircraft.PositionUpdated -= AircraftPositionUpdated;
            }
        }

        void AircraftPositionUpdated(object sender, EventArgs e)
        {
            // dt 0 means a position push refreshes the camera without advancing any time-based
            // step.
            Update(0);
        }

        protected virtual void ForceImmediateCameraUpdate()
        {

        }

        public virtual void Update(double dt)
        {
        }

        internal virtual void Activate()
        {

        }

        internal virtual void Deactivate()
        {
        }

        protected void SetViewMatrix(Vector3D cameraPosition, Vector3D targetPosition, Vector3D upVector)
        {
            Transform = Matrix3X3D.CreateLookAt(cameraPosition, targetPosition, upVector);
        }

        internal void CapCameraElevation(ref Vector3D position)
        {
            CapCameraElevation(ref position, minGroundDistance);
        }

        internal void CapCameraElevation(ref Vector3D position, double minDist)
        {
            // Raises the camera to the terrain ceiling plus minDist when Y + minDist falls under
            // that ceiling. For example, with highest 100, ground offset 2 and minDist 70, Y = 20
            // gives 90 < 102, so Y becomes 172.
            if (position.Y + minDist < Planet.HighestElevation + LocalEnvironmentRef.ActiveEnvironment.GroundToSurface)
            {
                position.Y = Planet.HighestElevation + LocalEnvironmentRef.ActiveEnvironment.GroundToSurface + minDist;
            }
        }

        public bool IsInside { private get; set; }

        public bool HasVignetting { private get; set; }

        public bool DisableRendering { private get; set; }

        public bool UserInteractionDisabled { private get; set; }

        public virtual void Reset()
        {
        }

        public bool Use3DSound { get => use3DSound; set => use3DSound = value; }

        /// <summary>
        /// Default clearance used by the single-argument CapCameraElevation.
        /// </summary>
        protected double minGroundDistance = 10.0f;
        private Planet planet;
        private CameraRotationType rotationType;
        protected AircraftBase targetAircraft;
        private BoundingFrustumD frustum;
        private double _altitudeAGL;
        private bool isViewNative;
        private bool showAircraftModel;
        private bool resetVelocity;
        private static Planet.ElevationQuery? elevationQuery;
        private float elevationQueryResult;
        private bool use3DSound;

        public bool DisableTerrainCollision { get; set; }
        public bool DisableAltitudeAGL { get; set; }
        public bool AttachedToPlane { get; internal set; }
    }
}
