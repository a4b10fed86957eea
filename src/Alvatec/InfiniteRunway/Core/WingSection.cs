/*
 * Models one spanwise slice of a wing and turns the airflow over it into an angle of attack, a
 * slip angle and a drag force each step. UpdateSection finds the section's velocity through the
 * air, rotates it into the section's own frame and derives the angles. It then calls
 * UpdateLiftAndDrag, which samples the parent Wing's root and tip tables at that angle, blends
 * them by twist and sums several drag terms into CurrentDragForce. Most geometry setters also
 * write into the current _LiftParameters object, which each update replaces with freshly
 * interpolated parameters. The partial methods are hooks, and where no implementation exists the
 * language removes their calls. Errors in either update are traced and swallowed, keeping whatever
 * was written before the failure.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using Alvatec.Framework;

using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway.Core
{
    public partial class WingSection
    {
        #region Private fiels

        const float LIFT_BIAS = 0.2f;
        const float DRAG_BIAS = 0.2f;

        int index;
        /// <summary>
        /// Also decides IsSpoiler, which changes how UpdateLiftAndDrag builds the drag parameters.
        /// </summary>
        protected eSections _Section;
        double length;
        double ratio;
        bool _Enabled;
        bool renderSectionData;
        float _LiftScale;
        float _DragScale;
        protected float _AngleOfAttack;
        float liftForce;
        protected float _LiftCoef;
        float dragCoef;
        protected float _currentDragForce;
        protected float _Surface; // in m^2
        protected float _LocalVelocity; // forward speed in this section coordinate system in m/s
        /// <summary>
        /// LocalMatrix turns the section-frame velocity into the frame used for the angles, and its
        /// transpose brings aircraft-frame velocity into the section frame. The two are stored
        /// separately, so whoever sets one must set the other to match.
        /// </summary>
        Matrix _localMatrix;
        Matrix _localMatrixTranspose;
        float slipAngle;
        double twist;
        double xRotationAngle;
        double yRotationAngle;
        double zRotationAngle;
        double _camber;
        double _thickness;
        bool inverseControls;
        eSections controlSurfaceType;
        double flapDragCoeficient;
        double aileronAngle;
        /// <summary>
        /// Optional. When null, the lift and drag multipliers fall back to the bias values alone,
        /// and the flap drag term uses this section's own FlapDragCoeficient.
        /// </summary>
        WingPartDefinition parentPartDefinition;
        /// <summary>
        /// UpdateLiftAndDrag replaces this with a new interpolated object on every call, so setters
        /// that forward into it change only whichever object is current at that moment. It is null
        /// after the parameterless constructor until LiftParameters is assigned, and the forwarding
        /// setters need it to be set first.
        /// </summary>
        protected PartLiftParameters _LiftParameters;
        protected PartLiftParameters _DragParameters;
        ControlSurface controlSurface;
        WingSection attachedSpoiler;

        IAirfoil _airfoil;
        UserAircraft aircraft;

        float _wingArea;
        float _aspectRatio;
        float propWashFactor;
        float sideSlipAngle;
        float sideSlipScale;

        Wing parentWing;

        #endregion

        #region Public properties

        public int Index { get => index; set => index = value; }

        public eSections Section { get => _Section; set => _Section = value; }
        public double SectionLength { get => length; set => length = value; }
        public double SectionRatioFromRoot { get => ratio; set => ratio = value; }
        public bool Enabled { get => _Enabled; set => _Enabled = value; }
        public bool RenderSectionData { get => renderSectionData; set => renderSectionData = value; }
        public float LiftScale
        {
            get => _LiftScale;
            set
            {
                // Values outside 0 to 1000 are ignored and the old scale stays, as is NaN, which
                // fails both comparisons. For example, setting 1500 leaves the scale unchanged.
                if (value >= 0 & value <= 1000)
                    _LiftScale = value;
            }
        }

        public float DragScale
        {
            get => _DragScale;
            set
            {
                if (value >= 0 & value <= 1000)
                    _DragScale = value;
            }
        }

        public float AngleOfAttack { get => _AngleOfAttack; set => _AngleOfAttack = value; }
        public float SlipAngle { get => slipAngle; set => slipAngle = value; }
        public float LiftCoef { get => _LiftCoef; set => _LiftCoef = value; }
        public float LiftForce { get => liftForce; set => liftForce = value; }
        public float CurrentDragForce { get => _currentDragForce; set => _currentDragForce = value; }
        /// <summary>
        /// Moves only the lift parameters; the drag parameters keep their own position.
        /// </summary>
        public Vector3 Position { get => _LiftParameters.Position; set => _LiftParameters.Position = value; }
        public float Surface { get => _Surface; set => _Surface = value; }
        public float LocalVelocity { get => _LocalVelocity; set => _LocalVelocity = value; }
        public Vector3 SectionWorldVelocityVector { get => _LiftParameters.FluidVelocityVector; set => _LiftParameters.FluidVelocityVector = value; }
        public Matrix LocalMatrix { get => _localMatrix; set => _localMatrix = value; }
        public Matrix LocalMatrixTranspose { get => _localMatrixTranspose; set => _localMatrixTranspose = value; }
        /// <summary>
        /// Written into the current drag parameters. UpdateLiftAndDrag swaps those for a copy of
        /// the lift parameters, so a value set here lasts only until the next update.
        /// </summary>
        public float DragCoeficientConstant
        {
            get { return _DragParameters.ConstantCoefficient; }
            set { _DragParameters.ConstantCoefficient = value; }
        }
        /// <summary>
        /// UpdateLiftAndDrag reads the copy stored in _LiftParameters, not this field, as the
        /// root-to-tip blend factor.
        /// </summary>
        public double Twist
        {
            get => twist;
            set
            {
                twist = value;
                _LiftParameters.Twist = value;
            }
        }
        public double Camber
        {
            get => _camber;
            set
            {
                _camber = value;
                _LiftParameters.Camber = value;
            }
        }
        public double XRotationAngle
        {
            get => xRotationAngle;
            set
            {
                xRotationAngle = value;
                _LiftParameters.XRotationAngle = value;
            }
        }
        public double YRotationAngle
        {
            get => yRotationAngle;
            set
            {
                yRotationAngle = value;
                _LiftParameters.YRotationAngle = value;
            }
        }
        public double ZRotationAngle
        {
            get => zRotationAngle;
            set
            {
                zRotationAngle = value;
                _LiftParameters.ZRotationAngle = value;
            }
        }
        public double Thickness
        {
            get => _thickness;
            set
            {
                _thickness = value;
                _LiftParameters.Thickness = value;
            }
        }
        public double FlapDragCoeficient
        {
            get => flapDragCoeficient;
            set
            {
                flapDragCoeficient = value;
                _LiftParameters.FlapDragCoeficient = value;
            }
        }
        public bool InverseControls { get => inverseControls; set => inverseControls = value; }
        public eSections ControlSurfaceType { get => controlSurfaceType; set => controlSurfaceType = value; }
        /// <summary>
        /// While a ControlSurface is attached, UpdateLiftAndDrag overwrites this on every call from
        /// the surface's command.
        /// </summary>
        public double AileronAngle
        {
            get => aileronAngle;
            set
            {
                aileronAngle = value;
                _LiftParameters.ControlSurfaceAngle = value;
            }
        }
        public WingPartDefinition ParentPartDefinition { get => parentPartDefinition; set => parentPartDefinition = value; }
        public PartLiftParameters LiftParameters { get => _LiftParameters; set => _LiftParameters = value; }
        public PartLiftParameters DragParameters { get => _DragParameters; set => _DragParameters = value; }
        public ControlSurface ControlSurface { get => controlSurface; set => controlSurface = value; }
        public WingSection AttachedSpoiler { get => attachedSpoiler; set => attachedSpoiler = value; }
        public IAirfoil Airfoil { get => _airfoil; set => _airfoil = value; }
        public UserAircraft Aircraft { get => aircraft; set => aircraft = value; }

        [CategoryAttribute("Wing Parameter")]
        public float WingArea { get => _wingArea; set => _wingArea = value; }
        [CategoryAttribute("Wing Parameter")]
        public float AspectRatio { get => _aspectRatio; set => _aspectRatio = value; }
        [CategoryAttribute("Wing Parameter")]
        public float PropWashFactor { get => propWashFactor; set => propWashFactor = value; }
        public float SideSlipAngle { get => sideSlipAngle; set => sideSlipAngle = value; }
        [CategoryAttribute("Wing Parameter")]
        public float SideSlipScale { get => sideSlipScale; set => sideSlipScale = value; }

        #endregion

        #region Constructors

        public WingSection() { }

        /// <summary>
        /// Clones both parameter sets so that sections built from the same templates never share
        /// mutable state, then places both sets at the same position. liftParameters and
        /// dragParameters must not be null.
        /// </summary>
        public WingSection(Vector3 position, eSections section, PartLiftParameters liftParameters, PartLiftParameters dragParameters, UserAircraft aircraft,
            Wing parentWing)
        {
            _LiftParameters = liftParameters.Clone(); //This new usage deep clones the data needed into the object
            _DragParameters = dragParameters.Clone();
            _DragParameters.Position = position;
            _LiftParameters.Position = position;
            this._Section = section;
            this.aircraft = aircraft;
            this.parentWing = parentWing;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Runs once per step for each section. A disabled section keeps its last angles and
        /// forces.
        /// </summary>
        public void UpdateSection(ref Matrix inverseAircraftTransformation, ref Vector3 wind)
        {
            try
            {
                if (this.Enabled)
                {
                    // The world velocity must be stored first, because the local velocity is
                    // derived from it, and the angle of attack is derived from the local velocity.
                    // It is the section's velocity through the air: less the wind.
                    SectionWorldVelocityVector = aircraft.SectionVelocityVector(ref inverseAircraftTransformation, Position) - Vector3.TransformNormal(wind, inverseAircraftTransformation);
                    // The transpose of the section matrix rotates the velocity into the section's
                    // frame.
                    SectionLocalVelocityVector = aircraft.LocalSectionVelocityVector(SectionWorldVelocityVector, LocalMatrixTranspose);
                    CalculateAngleOfAttack(ref inverseAircraftTransformation);
                    UpdateLiftAndDrag();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError($"{this} {ex.Message}");
            }
        }

        public Vector3 SectionLocalVelocityVector { get => _LiftParameters.LocalVelocityVector; set { _LiftParameters.LocalVelocityVector = value; } }

        /// <summary>
        /// Example: a transformed velocity of (0, -1, 1) gives refToWindVelo (1, 1) and an angle of
        /// attack of 45 degrees, while (0, 1, 1) gives -45.
        /// </summary>
        void CalculateAngleOfAttack(ref Matrix inverseAircraftTransformation)
        {
            Vector3 zeroSteerVelocity = Vector3.Transform(SectionLocalVelocityVector, LocalMatrix);

            // Now transform into angle: positive with the air coming from below the chord, which
            // points along Z.
            Vector2 refToWindVelo = new Vector2(zeroSteerVelocity.Z, -zeroSteerVelocity.Y);

            // A zero velocity is kept as zero, so the angle of attack is zero when the section
            // has no airflow.
            Vector2 refVelocity2DNormal = refToWindVelo == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(refToWindVelo);
            // Atan2 returns -π to π, so the degree value already lies within -180 to 180.
            float fRefAoA = (float)(Math.Atan2(refVelocity2DNormal.Y, refVelocity2DNormal.X));
            float fRefAoADeg = MathUtils.AngleMod((float)(fRefAoA * MathUtils.ToDeg), -180, 180);

            AngleOfAttack = fRefAoADeg;
            // Compares the sideways component with the forward one, so (1, 0, 1) gives 45 degrees.
            // Atan2 keeps the result within -180 to 180, and a zero velocity gives 0.
            SlipAngle = (float)(Math.Atan2(zeroSteerVelocity.X, zeroSteerVelocity.Z) * MathUtils.ToDeg);

            // If we are viewing details, update the lift curves
            AddCurvePoints(fRefAoADeg);
        }

        /// <summary>
        /// Called with the angle just computed.
        /// </summary>
        partial void AddCurvePoints(float fRefAoADeg);

        #endregion

        /// <summary>
        /// Step order matters here. The control deflection and biases are set before the root and
        /// tip profiles are blended, and the blended lift parameters must exist before drag is
        /// cloned from them. The method reads AngleOfAttack, so the angle step in UpdateSection
        /// must run first for fresh values.
        /// </summary>
        public void UpdateLiftAndDrag()
        {
            try
            {
                float TotalDragForce = 0.0f;
                PartLiftParameters plRoot;
                PartLiftParameters plTip;

                // The deflection is the surface's command (-1 to 1) times its largest deflection.
                if (this.ControlSurface != null)
                    AileronAngle = this.ControlSurface.AileronAngle * (double)this.ControlSurface.Definition.MaxDeflection;

                // Samples each table at the current angle of attack. A missing table falls back to
                // the current lift parameters, so with neither table plRoot and plTip are the same
                // object.
                if (parentWing.RootTable != null)
                    plRoot = parentWing.RootTable.Interpolate(AngleOfAttack);
                else
                    plRoot = _LiftParameters;

                if (parentWing.TipTable != null)
                    plTip = parentWing.TipTable.Interpolate(AngleOfAttack);
                else
                    plTip = _LiftParameters;

                // Both start at 1, the no-bias value. LimitBias may change them, and without an
                // implementation they stay at 1.
                float LiftBias = 1f;
                float DragBias = 1f;
                LimitBias(ref LiftBias, ref DragBias);

                /* Update values coming from the aircraft definition */
                if (parentPartDefinition == null)
                {
                    _LiftParameters.LiftMultiplier = LiftBias;
                    _DragParameters.LiftMultiplier = DragBias;
                }
                else
                {
                    // Example: a part multiplier of 1.2 with a bias of 1 gives 1.2 for both lift
                    // and drag.
                    _LiftParameters.LiftMultiplier = parentPartDefinition.LiftMultiplier * LiftBias;
                    _DragParameters.LiftMultiplier = parentPartDefinition.LiftMultiplier * DragBias;
                }

                // Apply twist as a linear interpolation between 2 profiles
                _LiftParameters = plRoot.Interpolate(plTip, (float)_LiftParameters.Twist, plTip);
                // Drag starts as a copy so that the multiplier and Enabled changes below leave the
                // lift parameters untouched.
                _DragParameters = _LiftParameters.Clone();

                // Configure and merge drag parameters - add to lift first time.
                _DragParameters.Multiplier = 1.0f;
                _DragParameters.Enabled = true;
                // The first drag term, taken at multiplier 1 from the blended profile; it is
                // counted whichever branch follows.
                TotalDragForce += GetDragCoefficient(_DragParameters);

                // With both tables present, the lift set is rebuilt from the table samples and the
                // drag set from the current lift set.
                if (parentWing.RootTable != null && parentWing.TipTable != null)
                {
                    PartLiftParameters parameters = null;
                    PartLiftParameters tparameters = null;

                    if (parentWing.RootTable != null && parentWing.TipTable != null)
                    {
                        if ((plRoot.Camber == 0.0f) && (plTip.Camber == 0.0f))
                        {
                            parameters = plRoot.Interpolate(plTip, (float)_LiftParameters.Twist, parentWing.TipTable);
                        }
                        else
                        {
                            // For a cambered profile, the root is blended toward entries 1 and 0
                            // of the wing's SortedTipCamberTable, and the two results are blended
                            // again by twist. The table needs at least two entries here.
                            PartLiftParameters p1 = plRoot.Interpolate(parentWing.SortedTipCamberTable[1], (float)_LiftParameters.Twist, parentWing.TipTable);
                            PartLiftParameters p2 = plRoot.Interpolate(parentWing.SortedTipCamberTable[0], (float)_LiftParameters.Twist, parentWing.TipTable);
                            parameters = p1.Interpolate(p2, (float)_LiftParameters.Twist, parentWing.TipTable);
                        }
                    }
                    else parameters = plRoot.Clone();


                    // A spoiler reuses the lift set itself as its drag set, so the multiplier
                    // changes below also land on _LiftParameters.
                    if (!IsSpoiler)
                    {
                        if ((plRoot.Camber == 0.0f) && (plTip.Camber == 0.0f))
                        {
                            tparameters = _LiftParameters.Interpolate(plTip, (float)_LiftParameters.Twist, parentWing.TipTable);
                        }
                        else
                        {
                            PartLiftParameters p1 = _LiftParameters.Interpolate(parentWing.SortedTipCamberTable[1], (float)_LiftParameters.Twist, parentWing.TipTable);
                            PartLiftParameters p2 = _LiftParameters.Interpolate(parentWing.SortedTipCamberTable[0], (float)_LiftParameters.Twist, parentWing.TipTable);
                            tparameters = p1.Interpolate(p2, (float)_LiftParameters.Twist, parentWing.TipTable);
                        }
                    }
                    else tparameters = parameters;

                    // configure and add lift
                    _LiftParameters = parameters;

                    parameters.Enabled = true;
                    parameters.Multiplier = 1.0f;

                    _DragParameters = tparameters;

                    // Drag is taken twice from the same set: once at multiplier 1, then at the
                    // flap drag coefficient. Example: if the first call gives 100 and the
                    // coefficient is 0.3, the second gives 30 and 130 is added.
                    tparameters.Multiplier = 1.0f;
                    TotalDragForce += GetDragCoefficient(tparameters);


                    // The part definition's flap drag coefficient takes precedence; the section's
                    // own value is used only when there is no definition.
                    tparameters.Multiplier = (float)(parentPartDefinition?.FlapDragCoeficient ?? this.FlapDragCoeficient);
                    tparameters.Enabled = true;

                    TotalDragForce += GetDragCoefficient(tparameters);

                    // compute downwash
                    ComputeDownwash(tparameters);

                }
                else
                {
                    // Without both tables, the same two terms come from the copied drag set. The
                    // flap term uses this section's own coefficient and the lift set's angle.
                    _DragParameters.Multiplier = 1.0f;
                    TotalDragForce += GetDragCoefficient(_DragParameters);

                    _DragParameters.Multiplier = (float)this.FlapDragCoeficient;
                    _DragParameters.Angle = _LiftParameters.Angle;
                    _DragParameters.Enabled = true;

                    TotalDragForce += GetDragCoefficient(_DragParameters);
                }
                // Example: summed terms of 200 give a drag force of 100.
                CurrentDragForce = 0.5f * TotalDragForce;
            }
            catch (Exception ex) { Trace.TraceError($"{this} {ex.Message}"); }
        }

        /// <summary>
        /// Publishes the lift force only while section data is rendered; otherwise LiftForce reads
        /// zero.
        /// </summary>
        internal void ApplyForces()
        {
            if (this.renderSectionData)
            {
                LiftForce = _LiftParameters.LiftForce;
            }
            else
            {
                LiftForce = 0.0f;
            }
        }

        /// <summary>
        /// Hook that may adjust the two biases before they scale the multipliers.
        /// </summary>
        partial void LimitBias(ref float LiftBias, ref float DragBias);

        /// <summary>
        /// Hook given the final drag parameters; it is called only when both tables exist.
        /// </summary>
        partial void ComputeDownwash(PartLiftParameters tparameters);

        /// <summary>
        /// Spoilers, which also serve as air brakes.
        /// </summary>
        bool IsSpoiler => _Section == eSections.Spoilers || _Section == eSections.LeftSpoilers || _Section == eSections.RightSpoilers;

        /// <summary>
        /// rho v² S C_D of the parameters, which the caller halves with the sum: their zero-lift
        /// drag coefficient times their multiplier, at their airspeed through the section and the
        /// air's density at the aircraft's altitude; nothing while they are off.
        /// </summary>
        float GetDragCoefficient(PartLiftParameters parameters)
        {
            if (!parameters.Enabled)
                return 0;
            // Example: a density of 1.2, a local speed of 50 m/s (2500 once squared), a surface of
            // 2 m², a constant coefficient of 0.02 and a multiplier of 1 give 120.
            return (float)(UserAircraft.AirDensity(aircraft.State.AltitudeMSL) * parameters.LocalVelocityVector.LengthSquared() * _Surface * parameters.ConstantCoefficient * parameters.Multiplier);
        }

        /// <summary>
        /// A section holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

}
