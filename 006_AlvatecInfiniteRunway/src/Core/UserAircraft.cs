using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Alvatec.Physics;
using Alvatec.Framework;
using System.ComponentModel;
using Alvatec.Physics.Articulation;
using Alvatec.Physics.Wings;
using Alvatec.InfiniteRunway.Models;
using Alvatec.Physics.Readers;
using Alvatec.Core;
using Alvatec.RenleLix.Core;

namespace Alvatec.InfiniteRunway.Core {
    /// <summary>
    /// Aircraft flown by the player. It adds fuel, weights, gear, physics, placement and replay
    /// handling on top of AircraftBase.
    /// </summary>
    public class UserAircraft : AircraftBase {

        public event EventHandler AircraftLanded;

        public event EventHandler Crashed;

        /// <summary>
        /// Read-only from outside; this file never assigns it, so callers must allow for null.
        /// </summary>
        public static UserAircraft Instance { get; private set; }

        private Planet planet;

        /// <summary>
        /// Snapshots of past aircraft state, emptied again each time Initialize runs.
        /// </summary>
        protected Queue<SavedAircraftState> _aircraftStates;

        private static UserAircraft userAircraft;
        private FlightAnalyzer flightAnalyzer;
        private IAircraftPhysics aircraftPhysics;
        private Wing[] wings;
        private float fuselageDrag;
        /// <summary>
        /// These setters throw away the value they are given, so assigning through them leaves the
        /// private fields as they were.
        /// </summary>
        public FlightAnalyzer FlightAnalyzer { set { } }
        public Alvatec.Physics.IAircraftPhysics AircraftPhysics { set { } }
        public Wing[] Wings { set { } }
        public float FuselageDrag { set { } }

        private bool isBraking = false;
        public bool IsBraking { set { } }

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

        /// <summary>
        /// The setter is empty, so assigning it changes nothing.
        /// </summary>
        public bool EnablePhysics { set { } }

        public bool EnablePhysicsRendering { set { } }
        public UserAircraft() : base() {

        }
        public UserAircraft(bool userControlled) : base() {

        }

        /// <summary>
        /// Steps run in order: model loading, then fuel, then resetting replay history and control
        /// state. Fuel is read after the model is loaded.
        /// </summary>
        public override void Initialize(AircraftDataModel model, Guid livery, TextureQuality textureQuality, bool loadInternalSounds, Guid guid = default) {
            // Subscribes every time Initialize runs, so two calls on the same instance attach the
            // handler twice.
            InputService.DeviceListUpdated += InputService_DeviceListUpdated;

            Aircraft = model;
            LoadAircraftModel(model, livery);

            this.loadInternalSounds = loadInternalSounds;

            // loadSave may be null; a null fuel value is passed on to GetStartingFuel.
            GetStartingFuel(loadSave?.Fuel);

            _aircraftStates = new Queue<SavedAircraftState>();
            // The queue was created on the line above, so this Clear has nothing to remove.
            _aircraftStates.Clear();

            // Set only after the model and fuel are in place.
            loadingCompleted = true;
            // Flaps begin retracted, both the current angle and the requested one.
            currentFlapAngle = 0;
            RequestedFlapAngle = 0;
            meter1.RequestedVolume = 0;
            meter2.RequestedVolume = 0;
            meter3.RequestedVolume = 0;
            // The audio manager is disposed at the end of setup. Later code must not use it again
            // unless it is rebuilt.
            audioManager.Dispose();

        }

        /// <summary>
        /// A change in the list of input devices rebuilds the axis overrides.
        /// </summary>
        private void InputService_DeviceListUpdated(object sender, EventArgs e) {
            UpdateAxisOverrides();
        }

        private static void UpdateAxisOverrides() {
        }

        protected override void InitializePhysics() {
        }

        protected override void InitializationComplete() {
        }

        private void ReplayManager_RecordKeyFrame(object sender, KeyFrameRecordEventArgs e) {
        }

        protected virtual void PhysicsSetupCompleted(object sender, EventArgs e) { }

        public void UpdateFuel(float dt) {
        }

        private void CheckRefueling(float dt) {
        }

        public void StartRefueling(bool aerialRefueling) {
        }

        public void StopRefueling(bool isFull) {
        }

        public void UpdateWeightInfo() {
        }

        public override void Destroy() {
        }

        protected virtual void AirplaneCrashed(object sender, EventArgs e) { }

        private void WheelGroundContact(object sender, ContactEventArgs e) { }

        /// <summary>
        /// Trim effects are set up right after the base model loads, and before the model file is
        /// handled.
        /// </summary>
        protected override void LoadAircraftModel(AircraftDataModel dataModel, Guid livery) {
            base.LoadAircraftModel(dataModel, livery);
            SetupElevatorTrimEffect();
            SetupAileronTrimEffect();
            HandleModelFileRemoval(dataModel);

            // When models load independently, the scene meshes go back to the render container;
            // null entries and a null container are skipped.
            if (independentModelLoading) {
                sceneContainer?.ForEach(mesh => mesh?.Recycle(renderContainer));
            }
        }

        protected override void LoadConfiguration(AircraftDataModel model) {
        }

        private void Configuration_PropertyChanged(object sender, PropertyChangedEventArgs e) {
        }

        private void CreateWings() {
        }

        public void ApplyWeights() {
        }

        internal override void SetGearState(GearState state, bool force = false) {
        }

        internal void ToogleLandingGearState() {
        }

        public override void UpdateVariable(float dt) {
        }

        private void GetPositionFromPhysics() {
        }

        private void UpdateGearWarning() {}

        public void ApplyState(FlightKeyFrame keyFrame, bool resetPosition) {
        }

        protected override void UpdateWheels(float dt) {
        }

        private void UpdateStallWarning() {
        }

        public override void Update(float dt) {
        }

        private void ApplyJetBlast(float dt) {
        }

        public override void UpdateSystems(float dt) {
        }

        public void RenderPhysics(DebugRenderer debugRenderer) {
        }

        private void RenderWind() {}

        protected virtual void OnAircraftPositionReset() {}

        public void SetAircraftPositionAtNearestRunway() { }

        private void SetTakeoffAircraftPosition(Runway runway, RunwayEnd runwayEnd)
        {
        }

        public void SetAircraftPosition(Coordinate coords, float altitude, float heading, float velocity, float pitch) {}

        internal void SetAircraftPosition(Situation situation) {}

        public void SetLandingPosition(Runway runway, RunwayEnd runwayEnd, float distance) {}
        private static void SetFuel(float percentage) {
        }

        private void SetElevatorTrimSetting(float angle) {
        }

        private void SetAircraftLights(bool enabled) {
        }

        private void SetAircraftPosition(MatrixD transform, Alvatec.Framework.Vector3D velocity, Vector3 angularVelocity, bool notify, float defaultPitch = 0.0f) {}

        internal void SetAircraftPositionAtNearestFinalApproach(float distance) {
        }

        internal void SetAircraftPositionAtNearestFinalApproach(Airport airport, float distance) {}

        internal void SetAircraftPositionAtNearestParking() {}

        private void SetPositionAtParking(float elevation, StartLocation startLocation) {}

        public void Reset15SecondsAgo() {
        }

        public Alvatec.InfiniteRunway.Coordinate LastResetLocation {
            // Writes straight through to the runway core service; this class keeps no copy.
            set => runwayCoreService.LastResetLocation = value;
        }
        public bool DisableAllDrag {
            set { }
        }
        public string WeightStatistics {
            set { }
        }
        public bool LiveView {
            set { }
        }

        public bool DisableCrash
        {
            set { }
        }
    }
}
