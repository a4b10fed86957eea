namespace Alvatec.InfiniteRunway.Core
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Alvatec.InfiniteRunway;
    using Alvatec.Framework;

    /// <summary>
    /// One instance per ControlSurfaceDefinition; the manager writes a target angle each frame and
    /// Update moves the actual angle toward it.
    /// </summary>
    public class ControlSurface
    {
        private ControlSurfaceDefinition definition;

        public ControlSurfaceDefinition Definition
        {
            internal get
            {
                return this.definition;
            }
            set
            {
                this.definition = value;
            }
        }

        /// <summary>
        /// The angle of this surface in the range [-1, 1].
        /// </summary>
        protected float _AileronAngle = float.NaN;

        /// <summary>
        /// The float interpolator that actually animates this surface's aileron angle.
        /// This exists so the interpolation looks smooth.
        /// </summary>
        protected FloatInterpolator _AileronAngleInterpolator;

        private ControlSurfaceManager manager;

        private ControlSurface trimSurface;

        private AircraftBase aircraft;

        #region Properties

        /// <summary>
        /// The aircraft of this surface. We need this in both this class as well
        /// as the controlSurfaceManager class since this will flip for backwards flying
        /// etc.
        /// </summary>
        public AircraftBase Aircraft
        {
            set
            {
                this.aircraft = value;
            }
        }

        /// <summary>
        /// The angle [-1, 1] of this surface. This may not be the value stored in _AileronAngle;
        /// the control surface has interpolation.
        /// </summary>
        /// <remarks>
        /// If this control surface has a corresponding trim surface (i.e. trimSurface is not null),
        /// the value of the trim surface is added to the angle. The value stored in _AileronAngle
        /// is this value.
        /// </remarks>
        public float AileronAngle
        {
            get
            {
                return this._AileronAngle;
            }
            set
            {
                this._AileronAngleInterpolator.Target = value;
            }
        }

        /// <summary>
        /// The AileronAngle of this surface, as a percentage between the ControlSurfaceDefinition's
        /// min and max angles that we may access more easily.
        /// </summary>
        public float AileronAnglePercent
        {
            get
            {
                float aileronAngle = this._AileronAngle;
                // MinAngle and MaxAngle are scaled separately, so positive angles map to [0, 1] by
                // MaxAngle and negative angles to [-1, 0] by MinAngle. This assumes both are
                // non-zero.
                if (aileronAngle >= 0)
                {
                    return MathHelper.Lerp(0f, 1f, aileronAngle / this.definition.MaxAngle);
                }
                else
                {
                    // For a negative angle the result is -(angle / MinAngle), given that Lerp(-1,
                    // 0, t) equals t - 1. With MinAngle -20, an angle of -10 gives -0.5. This only
                    // holds if MinAngle is negative.
                    return MathHelper.Lerp(-1f, 0f, 1f - (aileronAngle / this.definition.MinAngle));
                }
            }
        }

        public float TargetAileronAngle
        {
            get
            {
                // This is the interpolator's target, not the displayed angle. The manager reads it
                // back to ease surfaces such as the wing fold.
                return this._AileronAngleInterpolator.Target;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new ControlSurface. One ControlSurface is created per ControlSurfaceDefinition.
        /// </summary>
        /// <param name="manager">The manager keeping track of this surface</param>
        /// <param name="definition">The definition describing what should be done with this surface</param>
        /// <param name="aircraft">The aircraft this surface exists on</param>
        public ControlSurface(ControlSurfaceManager manager, ControlSurfaceDefinition definition, AircraftBase aircraft)
        {
            this.aircraft = aircraft;
            this.manager = manager;
            this.definition = definition;
            this._AileronAngleInterpolator = new FloatInterpolator();
        }
        #endregion

        /// <summary>
        /// Update the control surface's aileron angle since it has
        /// interpolation
        /// </summary>
        /// <param name="dt">The delta time</param>
        public void Update(double dt)
        {
            // The trim surface's current angle is added after interpolation. Trim therefore shifts
            // the surface at once and is not smoothed by this surface's interpolator.
            if (this.trimSurface != null)
            {
                this._AileronAngle = this._AileronAngleInterpolator.Update(dt) + this.trimSurface._AileronAngle;
            }
            else
            {
                this._AileronAngle = this._AileronAngleInterpolator.Update(dt);
            }
            // The elevator's trim surface is the elevator trim, from the frame after the manager
            // holds the surfaces (the trim has an angle by then).
            if (this.trimSurface == null && this.definition.ControlSurfaceType == ControlSurfaceType.Elevator)
                this.trimSurface = this.manager.GetControlSurface(eSections.ElevatorTrim);
        }

        /// <summary>
        /// Set the control surface's angle immediately.
        /// </summary>
        /// <param name="aileronAngle">The new angle</param>
        public void SetAileronAngleImmediate(float aileronAngle)
        {
            // This bypasses the smoothing. Update still has to run before _AileronAngle reflects
            // the new value.
            this._AileronAngleInterpolator.SetImmediate(aileronAngle);
        }
    }
}
