using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Alvatec.Physics;
using Alvatec.Framework;
using System.ComponentModel;
using System.Linq;

namespace Alvatec.InfiniteRunway.Core {
    /// <summary>
    /// Aircraft flown by the player. It adds fuel, weights, gear, physics, placement and replay
    /// handling on top of AircraftBase.
    /// </summary>
    public partial class UserAircraft : AircraftBase {

        public event EventHandler AircraftLanded;

        public event EventHandler Crashed;

        /// <summary>
        /// The aircraft the player flies, set when it is made; null before.
        /// </summary>
        public static UserAircraft Instance { get; private set; }

        /// <summary>
        /// Snapshots of past aircraft state, emptied again each time Initialize runs.
        /// </summary>
        protected Queue<SavedAircraftState> _aircraftStates;

        private static UserAircraft userAircraft;
        private FlightAnalyzer flightAnalyzer;
        private IAircraftPhysics aircraftPhysics;
        private float fuselageDrag;
        public FlightAnalyzer FlightAnalyzer { get { return flightAnalyzer; } set { flightAnalyzer = value; } }

        /// <summary>
        /// The aircraft's body in the physics engine; whoever makes the aircraft gives it one from
        /// the engine before Initialize.
        /// </summary>
        public Alvatec.Physics.IAircraftPhysics AircraftPhysics { get { return aircraftPhysics; } set { aircraftPhysics = value; } }
        public float FuselageDrag { get { return fuselageDrag; } set { fuselageDrag = value; } }

        private bool isBraking = false;

        /// <summary>
        /// The wheel brakes, held on the braked wheels while set.
        /// </summary>
        public bool IsBraking {
            get { return isBraking; }
            set {
                isBraking = value;
                Configuration.BrakesApplied = value;
                State.IsBraking = value;
            }
        }

        /// <summary>
        /// The aircraft's last frame: its length, its velocity through the physics frame and its
        /// heading, for the rates in the flight state.
        /// </summary>
        private float lastDt;
        private Vector3 lastVelocity;
        private float lastHeading;

        private bool independentModelLoading;
        private bool independentPhysics;
        private float timeSinceLastLanding;
        private float currentSteeringPrecentage;
        private Matrix tmpMatrix0;
        private Matrix tmpMatrix1;
        private int stallApproachWarningID;
        private int stallWarningID;
        private float nearestAirportUpdateTime;
        private float nearestAirportUpdateInterval;
        private float maxSpeed;
        private Color[] colors;
        private float recordTime;
        private bool isRecording;
        private string voiceFolder;
        private bool crashDisabled;
        private bool allDragDisabled;

        private bool enablePhysics = true;
        private bool enablePhysicsRendering;

        /// <summary>
        /// While off, the aircraft gives its body no forces and the body does not update.
        /// </summary>
        public bool EnablePhysics { get { return enablePhysics; } set { enablePhysics = value; } }

        public bool EnablePhysicsRendering { get { return enablePhysicsRendering; } set { enablePhysicsRendering = value; } }
        public UserAircraft() : this(true) {
        }

        public UserAircraft(bool userControlled) : base() {
            Instance = this;
            UserControlled = userControlled;
            State = new AircraftState();
        }

        /// <summary>
        /// Loads the configuration with its systems, engines and control surfaces, creates the
        /// physics body from it, then the model, its instruments and the saved state. The flaps begin retracted,
        /// the gear down, the controls centred (the flight commands are the input service's, kept from the
        /// last flight) and the throttle at idle.
        /// </summary>
        public override void Initialize(AircraftDataModel model, Guid livery, TextureQuality textureQuality, bool loadInternalSounds, Guid guid = default) {
            // Subscribes every time Initialize runs, so two calls on the same instance attach the
            // handler twice.
            InputService.DeviceListUpdated += InputService_DeviceListUpdated;
            if (InfiniteRunwayCore.Instance?.ReplayManager != null)
                InfiniteRunwayCore.Instance.ReplayManager.RecordKeyFrame += ReplayManager_RecordKeyFrame;

            AircraftDataModel = model;
            CurrentLiveryID = livery;
            LoadConfiguration(model);
            InitializePhysics();
            LoadAircraftModel(model, livery);
            LoadInstruments();
            LoadSavedState(loadInternalSounds);

            _aircraftStates = new Queue<SavedAircraftState>();
            FlapsIndex = 0;
            State.GearState = GearState.Down;
            foreach (FlightCommandAxis axis in FlightCommands.Axes)
                axis.OverrideValue = 0;
            FlightCommands.ThrottleAxis.Override = true;
            FlightCommands.ThrottleAxis.OverrideValue = 1000;
            InitializationComplete();
        }

        partial void LoadSavedState(bool loadInternalSounds);

        /// <summary>
        /// A key frame of the flight holds where the aircraft is and how fast it goes.
        /// </summary>
        private void ReplayManager_RecordKeyFrame(object sender, KeyFrameRecordEventArgs e) {
            e.KeyFrame.AircraftState = new SavedAircraftState { Transformation = State.Transformation, GroundSpeed = State.GroundSpeed };
        }

        /// <summary>
        /// A change in the list of input devices rebuilds the axis overrides.
        /// </summary>
        private void InputService_DeviceListUpdated(object sender, EventArgs e) {
            UpdateAxisOverrides();
        }

        private static void UpdateAxisOverrides() {
        }

        /// <summary>
        /// Builds the body from the configuration's weight points and wheels.
        /// </summary>
        protected override void InitializePhysics() {
            aircraftPhysics.SetupCompleted += PhysicsSetupCompleted;
            aircraftPhysics.Crashed += AirplaneCrashed;
            aircraftPhysics.Create(null, 0, 0, Configuration);
        }

        protected override void InitializationComplete() {
        }

        protected virtual void PhysicsSetupCompleted(object sender, EventArgs e) { }

        /// <summary>
        /// After the engines have burnt fuel: the fuel left, and the weights unless live weight
        /// updates are off.
        /// </summary>
        public void UpdateFuel(float dt) {
            State.FuelRemaining = Systems.FuelTanks == null ? 0 : (float)Systems.FuelTanks.Sum(t => t.Remaining);
            if (!aircraftPhysics.DisableLiveWeightUpdates)
                ApplyWeights();
        }

        private void CheckRefueling(float dt) {
        }

        public void StartRefueling(bool aerialRefueling) {
        }

        public void StopRefueling(bool isFull) {
        }

        /// <summary>
        /// The body's mass follows the weight points' shares of the aircraft's weight.
        /// </summary>
        public void UpdateWeightInfo() {
            aircraftPhysics.ClearShapes();
            foreach (WeightPointDefinition point in Configuration.PhysicsDefinition.WeightPoints)
                aircraftPhysics.AddShape(point);
        }

        /// <summary>
        /// Height above the ground in feet.
        /// </summary>
        public float Altitude => State.AltitudeAGL;

        /// <summary>
        /// The aircraft around this one, which the TCAS shows.
        /// </summary>
        public AircraftTraffic Traffic { get; } = new AircraftTraffic();

        public override void Destroy() {
            if (InfiniteRunwayCore.Instance?.ReplayManager != null)
                InfiniteRunwayCore.Instance.ReplayManager.RecordKeyFrame -= ReplayManager_RecordKeyFrame;
            aircraftPhysics.Destroy();
            Systems.Dispose();
            base.Destroy();
            if (Instance == this)
                Instance = null;
        }

        /// <summary>
        /// Unless crashes are off, the aircraft is crashed and listeners are told.
        /// </summary>
        protected virtual void AirplaneCrashed(object sender, EventArgs e) {
            if (crashDisabled)
                return;
            State.IsCrashed = true;
            Crashed?.Invoke(this, EventArgs.Empty);
        }

        private void WheelGroundContact(object sender, ContactEventArgs e) { }

        /// <summary>
        /// The configuration gives the systems (of the type it names, generic otherwise), the
        /// control surfaces, the engines (of the type each definition names, a turbine otherwise),
        /// a fuel tank per fuel weight point and the autopilot; the flight commands are the input
        /// service's when there is one.
        /// </summary>
        protected override void LoadConfiguration(AircraftDataModel model) {
            Configuration = model.Configuration;
            FlightCommands = InputService.Instance?.FlightCommands ?? new FlightCommands();

            ControlSurfaceManager = new ControlSurfaceManager(this) { FlightCommands = FlightCommands };
            ControlSurfaceManager.ControlSurfaces = (Configuration.ControlSurfacesDefinitions ?? new ControlSurfaceDefinition[0])
                .Select(d => new ControlSurface(ControlSurfaceManager, d, this)).ToArray();

            Type systemsType = Configuration.AircraftSystemsType == null ? null : Type.GetType(typeof(GenericAircraftSystems).Namespace + "." + Configuration.AircraftSystemsType);
            GenericAircraftSystems systems = systemsType != null && typeof(GenericAircraftSystems).IsAssignableFrom(systemsType)
                ? (GenericAircraftSystems)Activator.CreateInstance(systemsType, Configuration, this)
                : new GenericAircraftSystems(Configuration, this);
            systems.HasReverseThrust = Configuration.HasReverseThrust;
            EngineDefinition[] engineDefinitions = Configuration.EngineDefinitions ?? new EngineDefinition[0];
            IAircraftEngine[] engines = new IAircraftEngine[engineDefinitions.Length];
            for (int i = 0; i < engines.Length; i++) {
                Type type = engineDefinitions[i].EngineTypeName == null ? null : Type.GetType(typeof(GenericJetEngine).Namespace + "." + engineDefinitions[i].EngineTypeName);
                engines[i] = type != null && typeof(IAircraftEngine).IsAssignableFrom(type)
                    ? (IAircraftEngine)Activator.CreateInstance(type, systems, engineDefinitions[i])
                    : new GenericTurbineEngine(systems, engineDefinitions[i]);
                engines[i].EngineIndex = i;
            }
            systems.Engines = engines;
            systems.FuelTanks = (Configuration.WeightPointDefinitions ?? new WeightPointDefinition[0])
                .Where(w => w.WeightPointType == WeightPointType.FuelTank)
                .Select((w, i) => new GenericFuelTank { AircraftSystems = systems, Name = w.Name ?? "Tank " + (i + 1), Capacity = w.MaxMass, Remaining = w.Mass, WeightPoint = w })
                .ToArray();
            // The loads last set on the weight and balance page for this aircraft, by name.
            AircraftWeightAndBalanceData saved = AircraftManager.Instance.WeightAndBalance.AircraftData.FirstOrDefault(a => a.ID == Configuration.ID);
            foreach (WeightPointEntry entry in saved?.WeightPoints ?? new WeightPointEntry[0]) {
                GenericFuelTank tank = systems.FuelTanks.FirstOrDefault(t => t.Name == entry.Name);
                WeightPointDefinition point = Configuration.WeightPointDefinitions.FirstOrDefault(w => w.Name == entry.Name && w.WeightPointType != WeightPointType.Structure);
                if (tank != null)
                    tank.Remaining = entry.Mass;
                else if (point != null)
                    point.Mass = entry.Mass;
            }
            systems.Autopilot = new Autopilot { FlightCommands = FlightCommands, AircraftState = State };
            systems.GPS = new GPS();
            Systems = systems;
            ApplyWeights();
            CreateWings();
        }

        private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e) {
        }

        /// <summary>
        /// A working wing for each of the configuration's wing definitions.
        /// </summary>
        private void CreateWings() {
            wings = (Configuration.WingDefinitions ?? new WingDefinition[0]).Select(d => new Wing(d, this) { Enabled = true, WingDefinition = d }).ToArray();
        }

        /// <summary>
        /// The aircraft's weight is the sum of its weight points, a fuel tank's being the fuel in
        /// it; each point carries its share, and the body's mass follows.
        /// </summary>
        public void ApplyWeights() {
            WeightPointDefinition[] points = Configuration.WeightPointDefinitions;
            if (points == null || points.Length == 0)
                return;
            float[] masses = points.Select(w => w.Mass).ToArray();
            if (Systems?.FuelTanks != null)
                foreach (GenericFuelTank tank in Systems.FuelTanks.Where(t => t.WeightPoint != null))
                    masses[Array.IndexOf(points, tank.WeightPoint)] = (float)tank.Remaining;
            float total = masses.Sum();
            for (int i = 0; i < points.Length; i++)
                points[i].PercentageLoad = total > 0 ? masses[i] / total : 0;
            Configuration.Weight = total;
            UpdateWeightInfo();
        }

        /// <summary>
        /// Gear that does not retract stays down; the physics is told where the gear is.
        /// </summary>
        internal override void SetGearState(GearState state, bool force = false) {
            if (!Configuration.HasRetractibleGear && state != GearState.Down)
                return;
            State.GearState = state;
            if (state == GearState.Down || state == GearState.MovingDown)
                aircraftPhysics.GearDown();
            else
                aircraftPhysics.GearUp();
            base.SetGearState(state, force);
        }

        /// <summary>
        /// Engines that can reverse send their thrust forward; others are left alone.
        /// </summary>
        public override void SetReverseState(bool value, bool force) {
            if (!Systems.HasReverseThrust)
                return;
            foreach (GenericJetEngine engine in Systems.Engines.OfType<GenericJetEngine>())
                engine.ReverseThrustState = value;
            State.ReverseThrustState = value;
            base.SetReverseState(value, force);
        }

        internal void ToogleLandingGearState() {
            SetGearState(State.GearState == GearState.Down ? GearState.Up : GearState.Down);
        }

        public override void UpdateVariable(float dt) {
        }

        /// <summary>
        /// The wind the aircraft flies in, in the physics frame (east X, up Y, north -Z): the
        /// atmosphere's, blowing from its wind direction (true) at its speed.
        /// </summary>
        private static Vector3 Wind {
            get {
                Atmosphere atmosphere = SimInterface.Instance?.Atmosphere;
                if (atmosphere == null)
                    return Vector3.Zero;
                float direction = MathHelper.ToRadians(atmosphere.WindDirection);
                return new Vector3(-MathF.Sin(direction), 0, MathF.Cos(direction)) * atmosphere.Wind.Length();
            }
        }

        /// <summary>
        /// Works out the flight state from the body: place, attitude against the local horizon and
        /// north, speeds over the ground and through the air (in the atmosphere's wind, standard
        /// atmosphere), accelerations and rates over the last frame.
        /// </summary>
        private void GetPositionFromPhysics() {
            Matrix local = aircraftPhysics.Transform;
            MatrixD world = aircraftPhysics.TransformD;
            Vector3D worldPosition = world.Translation;
            Geodesy.WorldToLatLon(Ellipsoid.Default, ref worldPosition, out double latitude, out double longitude, out double altitude);
            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, latitude, longitude, altitude, 0, 0, 0, out MatrixD tangentFrame);

            // Axes of the body and the velocity, in the world and then against east, up and north.
            Vector3D forward = world.Forward, up = world.Up, right = world.Right;
            Matrix toBody = Matrix.Invert(local);
            toBody.Translation = Vector3.Zero;
            Vector3 bodyVelocity = Vector3.TransformNormal(aircraftPhysics.LinearVelocity, toBody);
            Vector3D velocity = Vector3D.TransformNormal(new Vector3D(bodyVelocity.X, bodyVelocity.Y, bodyVelocity.Z), world);
            Vector3D east = tangentFrame.Right, upward = tangentFrame.Up, north = tangentFrame.Forward;

            AircraftState state = State;
            state.Transformation = world;
            TransformationD = world;
            state.TangentFrame = tangentFrame;
            state.Position = local.Translation;
            state.Location = new Coordinate(MathHelperD.ToDegrees(longitude), MathHelperD.ToDegrees(latitude), altitude);
            state.AltitudeMSL = FlightSimUtils.ConvertMetersToFeet((float)altitude);
            state.IsOnGround = aircraftPhysics.IsOnGround;
            // The physics frame's origin lies on the ground under the start, so height in it is
            // height above the ground there.
            state.AltitudeAGL = state.IsOnGround ? 0 : FlightSimUtils.ConvertMetersToFeet(local.Translation.Y);

            float heading = (float)MathHelperD.ToDegrees(Math.Atan2(Vector3D.Dot(forward, east), Vector3D.Dot(forward, north)));
            state.HeadingTrue = (heading + 360) % 360;
            state.MagneticDeviation = FlightSimUtils.MagneticVariation;
            state.HeadingMagnetic = (state.HeadingTrue - state.MagneticDeviation + 360) % 360;
            state.Pitch = (float)MathHelperD.ToDegrees(Math.Asin(Math.Clamp(Vector3D.Dot(forward, upward), -1, 1)));
            state.Bank = (float)MathHelperD.ToDegrees(Math.Atan2(-Vector3D.Dot(right, upward), Vector3D.Dot(up, upward)));

            double northSpeed = Vector3D.Dot(velocity, north), eastSpeed = Vector3D.Dot(velocity, east);
            state.GroundSpeed = (float)Math.Sqrt(northSpeed * northSpeed + eastSpeed * eastSpeed);
            state.GroundSpeedKts = FlightSimUtils.ConvertMetersPerSecToKnots(state.GroundSpeed);
            state.LocalGroundSpeedKts = FlightSimUtils.ConvertMetersPerSecToKnots(-bodyVelocity.Z);
            state.CourseTrue = state.GroundSpeed > 0.1f ? ((float)MathHelperD.ToDegrees(Math.Atan2(eastSpeed, northSpeed)) + 360) % 360 : state.HeadingTrue;
            state.VerticalSpeed = (float)Vector3D.Dot(velocity, upward);

            double temperature = 288.15 - 0.0065 * altitude;
            double density = AirDensity(state.AltitudeMSL);
            Vector3 airVelocity = aircraftPhysics.LinearVelocity - Wind;
            Vector3 bodyAirVelocity = Vector3.TransformNormal(airVelocity, toBody);
            float trueAirspeed = airVelocity.Length();
            state.TrueAirspeedVector = airVelocity;
            state.TrueAirspeed = FlightSimUtils.ConvertMetersPerSecToKnots(trueAirspeed);
            state.IndicatedAirspeed = (float)(trueAirspeed * Math.Sqrt(density / 1.225));
            state.IndicatedAirspeedKts = FlightSimUtils.ConvertMetersPerSecToKnots(state.IndicatedAirspeed);
            state.MaxIndicatedAirspeedKts = Math.Max(state.MaxIndicatedAirspeedKts, state.IndicatedAirspeedKts);
            state.MachNumber = (float)(trueAirspeed / Math.Sqrt(1.4 * 287.05 * temperature));
            state.AngleOfAttack = trueAirspeed > 1
                ? ((float)MathHelper.ToDegrees((float)Math.Atan2(-bodyAirVelocity.Y, -bodyAirVelocity.Z)), (float)MathHelper.ToDegrees((float)Math.Atan2(bodyAirVelocity.X, -bodyAirVelocity.Z)))
                : (0f, 0f);

            // What the body feels: its acceleration less gravity, in its own axes (1 g up at rest).
            if (lastDt > 0) {
                Vector3 acceleration = (aircraftPhysics.LinearVelocity - lastVelocity) / lastDt - new Vector3(0, (float)Configuration.PhysicsDefinition.Gravity, 0);
                state.Acceleration = Vector3.TransformNormal(acceleration, toBody);
                state.GForce = state.Acceleration.Y / 9.81f;
                state.SideForce = state.Acceleration.X / 9.81f;
                state.MaxGForce = Math.Max(state.MaxGForce, state.GForce);
                state.MinGForce = Math.Min(state.MinGForce, state.GForce);
                float turn = state.HeadingTrue - lastHeading;
                state.TurnRate = (turn > 180 ? turn - 360 : turn < -180 ? turn + 360 : turn) / lastDt;
            }
            lastVelocity = aircraftPhysics.LinearVelocity;
            lastHeading = state.HeadingTrue;
        }

        /// <summary>
        /// Air density (kg/m³) of the international standard atmosphere at an altitude in feet:
        /// T = 288.15 - 0.0065 h, p = 101325 (T / 288.15)^5.256, rho = p / (287.05 T).
        /// </summary>
        internal static double AirDensity(float altitudeFeet) {
            double temperature = 288.15 - 0.0065 * FlightSimUtils.ConvertFeetToMeters(altitudeFeet);
            return 101325 * Math.Pow(temperature / 288.15, 5.256) / (287.05 * temperature);
        }

        private void UpdateGearWarning() {}

        /// <summary>
        /// The key frame's state: its throttle, flaps, gear and brakes, and, if asked, its place,
        /// attitude and motion.
        /// </summary>
        public void ApplyState(FlightKeyFrame keyFrame, bool resetPosition) {
            SavedAircraftState state = keyFrame.AircraftState;
            FlightCommands.ThrottleAxis.OverrideValue = state.Throttle;
            SetFlapsIndex(state.FlapsIndex);
            SetGearState(state.GearState);
            IsBraking = state.IsBraking;
            if (resetPosition) {
                Vector3 velocity = state.VelocityVector;
                SetAircraftPosition(state.Transformation, Vector3D.TransformNormal(new Vector3D(velocity.X, velocity.Y, velocity.Z), state.Transformation), state.AngularVelocity, true);
            }
        }

        protected override void UpdateWheels(float dt) {
        }

        private void UpdateStallWarning() {
        }

        /// <summary>
        /// One frame: the flight state from where the physics left the body, the flight commands
        /// (as the autopilot changes them) onto steering and the systems, then the engines' forces, the wings' lift and drag and
        /// the weight into the body.
        /// The physics engine steps after all aircraft have updated.
        /// </summary>
        public override void Update(float dt) {
            GetPositionFromPhysics();
            RecordState(dt);
            FlightCommands.Update(dt);
            Systems.Autopilot.Update(dt);
            Configuration.SteeringAngle = FlightCommands.Rudder * 30;
            TrimPitch = FlightCommands.ElevatorTrimAxis.Value / 1000f;
            Rearwards = State.LocalGroundSpeedKts < 0;
            base.Update(dt);
            lastDt = dt;
            if (!enablePhysics)
                return;

            foreach (IAircraftEngine engine in Systems.Engines) {
                foreach (Force force in engine.Forces) {
                    Vector3 impulse = force.Value * dt, position = force.Position;
                    aircraftPhysics.AddLocalForceAtLocalPosition(ref impulse, ref position);
                }
            }
            // The body feels no gravity of its own: the weight goes in straight down the physics
            // frame, turned into the body's axes.
            Matrix toBody = Matrix.Invert(aircraftPhysics.Transform);
            toBody.Translation = Vector3.Zero;
            Vector3 wind = Wind;
            foreach (Wing wing in wings)
                wing.Update(dt, ref toBody, ref wind);
            foreach (Wing wing in wings)
                wing.ApplyForces();
            // The fuselage's drag, 1/2 rho v^2 times its drag coefficient (which carries its area),
            // against the motion through the air.
            Vector3 airVelocity = Vector3.TransformNormal(aircraftPhysics.LinearVelocity - wind, toBody);
            fuselageDrag = allDragDisabled ? 0 : (float)(0.5 * AirDensity(State.AltitudeMSL) * airVelocity.LengthSquared() * Configuration.FuselageDragCoeficient);
            if (fuselageDrag > 0) {
                Vector3 drag = -Vector3.Normalize(airVelocity) * fuselageDrag * dt, centreOfDrag = Vector3.Zero;
                aircraftPhysics.AddLocalForceAtLocalPosition(ref drag, ref centreOfDrag);
            }
            Vector3 weight = Vector3.TransformNormal(new Vector3(0, (float)Configuration.PhysicsDefinition.Gravity * Configuration.Weight * dt, 0), toBody);
            Vector3 centre = Vector3.Zero;
            aircraftPhysics.AddLocalForceAtLocalPosition(ref weight, ref centre);
            aircraftPhysics.Update(dt);
        }

        private void ApplyJetBlast(float dt) {
        }

        /// <summary>
        /// The engines' throttle levers follow the thrust command; after the systems have run,
        /// the fuel they burnt is taken off.
        /// </summary>
        public override void UpdateSystems(float dt) {
            foreach (IAircraftEngine engine in Systems.Engines)
                engine.ThrottleLeverPosition = FlightCommands.Thrust;
            base.UpdateSystems(dt);
            UpdateFuel(dt);
        }

        public void RenderPhysics(DebugRenderer debugRenderer) {
        }

        private void RenderWind() {}

        /// <summary>
        /// A reset starts the flight again: the aircraft is no longer crashed, and the states kept
        /// before it go.
        /// </summary>
        protected virtual void OnAircraftPositionReset() {
            State.IsCrashed = false;
            _aircraftStates.Clear();
            base.OnAircraftPositionReset();
        }

        protected override void LoadAircraftModel(AircraftDataModel dataModel, Guid livery) {
            base.LoadAircraftModel(dataModel, livery);
            LoadModelFiles(dataModel);
        }

        partial void LoadModelFiles(AircraftDataModel dataModel);

        /// <summary>
        /// At rest at the start of the nearest airport's runway, at its end nearest the aircraft.
        /// </summary>
        public void SetAircraftPositionAtNearestRunway() {
            if (NearestRunwayEnd(NearestAirport, out Runway runway, out RunwayEnd runwayEnd))
                SetTakeoffAircraftPosition(runway, runwayEnd);
        }

        public bool HasSpoilers => Configuration.SpoilerType > SpoilerType.None;

        /// <summary>
        /// The aircraft's model is the data model it was initialized from.
        /// </summary>
        public bool ModelInitialized => AircraftDataModel != null;

        /// <summary>
        /// While calibrating, the flight waits; the pointer's place when it stops is the controls'
        /// centre.
        /// </summary>
        public bool IsCalibrating { get; private set; }

        public bool Paused => InfiniteRunwayCore.Instance.IsPaused;

        public void StartCalibration() {
            IsCalibrating = true;
        }

        public void StopCalibrationRestore() {
            IsCalibrating = false;
            InputService.Instance.MotionHelper.SetCursorOrigin(InputService.Instance.MousePosition);
        }

        public void AdjustPauseCalibrationState(bool paused) {
            InfiniteRunwayCore.Instance.IsPaused = paused;
        }

        /// <summary>
        /// Paints the aircraft in the data model's livery of that ID.
        /// </summary>
        public void ApplyLivery(AircraftDataModel dataModel, Guid liveryID) {
            CurrentLiveryID = liveryID;
            LoadAircraftModel(dataModel, liveryID);
        }

        /// <summary>
        /// Places the aircraft at the coordinates and altitude (metres above sea level), its nose
        /// on the true heading and pitched up by pitch (degrees), moving along it at velocity (m/s).
        /// </summary>
        public void SetAircraftPosition(Coordinate coords, float altitude, float heading, float velocity, float pitch) {
            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, MathHelperD.ToRadians(coords.Latitude), MathHelperD.ToRadians(coords.Longitude), altitude,
                MathHelperD.ToRadians(-heading), MathHelperD.ToRadians(pitch), 0, out MatrixD transform);
            SetAircraftPosition(transform, transform.Forward * velocity, Vector3.Zero, true);
        }

        private static void SetFuel(float percentage) {
        }

        private void SetElevatorTrimSetting(float angle) {
        }

        private void SetAircraftLights(bool enabled) {
        }

        /// <summary>
        /// Places the body at the world transform with the world velocity, pitched up by a further
        /// defaultPitch degrees, and tells listeners if asked.
        /// </summary>
        internal void SetAircraftPosition(MatrixD transform, Alvatec.Framework.Vector3D velocity, Vector3 angularVelocity, bool notify, float defaultPitch = 0.0f) {
            aircraftPhysics.TransformD = MatrixD.CreateRotationX(MathHelperD.ToRadians(defaultPitch)) * transform;
            // The physics frame is turned from the world by the same rotation as the body's two
            // transforms differ by.
            Matrix local = aircraftPhysics.Transform;
            MatrixD toLocal = MatrixD.Invert(aircraftPhysics.TransformD);
            Vector3D bodyVelocity = Vector3D.TransformNormal(velocity, toLocal);
            Vector3 physicsVelocity = Vector3.TransformNormal(new Vector3((float)bodyVelocity.X, (float)bodyVelocity.Y, (float)bodyVelocity.Z), local);
            aircraftPhysics.ResetPosition(local, physicsVelocity, angularVelocity);
            lastDt = 0;
            GetPositionFromPhysics();
            if (notify)
                OnAircraftPositionReset();
        }

        internal void SetAircraftPositionAtNearestFinalApproach(float distance) {
            SetAircraftPositionAtNearestFinalApproach(NearestAirport, distance);
        }

        internal void SetAircraftPositionAtNearestParking() {}

        private void SetPositionAtParking(float elevation, StartLocation startLocation) {}

        /// <summary>
        /// The aircraft goes back to the oldest state kept, about 20 seconds ago.
        /// </summary>
        public void Reset15SecondsAgo() {
            if (_aircraftStates.Count > 0)
                ApplyState(new FlightKeyFrame { AircraftState = _aircraftStates.Peek() }, true);
        }

        /// <summary>
        /// Once a second the aircraft's state is kept: its place, attitude and motion (the velocity
        /// in its own axes) and its controls; the last 20 stay.
        /// </summary>
        private void RecordState(float dt) {
            recordTime += dt;
            if (recordTime < 1)
                return;
            recordTime = 0;
            Matrix toBody = Matrix.Invert(aircraftPhysics.Transform);
            toBody.Translation = Vector3.Zero;
            _aircraftStates.Enqueue(new SavedAircraftState {
                Transformation = State.Transformation, GroundSpeed = State.GroundSpeed,
                VelocityVector = Vector3.TransformNormal(aircraftPhysics.LinearVelocity, toBody), AngularVelocity = aircraftPhysics.AngularVelocity,
                Throttle = FlightCommands.ThrottleAxis.OverrideValue, FlapsIndex = FlapsIndex, GearState = State.GearState, IsBraking = IsBraking
            });
            if (_aircraftStates.Count > 20)
                _aircraftStates.Dequeue();
        }

        public bool DisableAllDrag {
            get { return allDragDisabled; }
            set { allDragDisabled = value; }
        }
        public string WeightStatistics {
            set { }
        }
        public bool LiveView {
            set { }
        }

        public bool DisableCrash
        {
            get { return crashDisabled; }
            set { crashDisabled = value; }
        }
    }
}
