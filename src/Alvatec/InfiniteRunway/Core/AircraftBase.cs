using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Alvatec.Framework;
using Alvatec.PRIRETRO;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#if __ANDROID__
using Alvatec.RenleLix.Android.Core;
#endif
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway.Core
{
    public partial class AircraftBase : IUserAircraft, IAircraft
    {
        public class InternalInstrumentDefinition
        {
            private List<string> inputs;

            public List<string> Inputs
            {
                get { return inputs; }
                set
                {
                    // If we're replacing with an empty list, don't waste time creating an entirely new one
                    if (IsNullOrEmpty(inputs) && IsNullOrEmpty(value))
                        return;

                    inputs = value;
                }
            }

            private List<string> outputs;

            public List<string> Outputs
            {
                get { return outputs; }
                set
                {
                    if (IsNullOrEmpty(outputs) && IsNullOrEmpty(value))
                        return;

                    outputs = value;
                }
            }

            private static bool IsNullOrEmpty(List<string> list)
            {
                return list == null || list.Count == 0;
            }

            private InstrumentConfiguration configuration;

            public InstrumentConfiguration Configuration
            {
                get { return configuration; }
                set
                {
                    configuration = value;
                }
            }

            private string path;

            public string Path
            {
                get { return path; }
                set
                {
                    if (path == value)
                        return;

                    path = value;
                }
            }

            private InstrumentHandle handle;

            public InstrumentHandle Handle
            {
                get { return handle; }
                internal set
                {
                    handle = value;
                }
            }

            private List<InternalInstrumentDefinition> children;

            public List<InternalInstrumentDefinition> Children
            {
                set
                {
                    if (children == value)
                        return;

                    children = value;
                }
            }

            private List<InternalInstrumentDefinition> parents;

            public List<InternalInstrumentDefinition> Parents
            {
                set
                {
                    if (parents == value)
                        return;

                    parents = value;
                }
            }
        }

        private string aircraftStatePath;

        private LiveryDefinition currentLivery;

        private LiveryDefinition liveryDefinition;

        private bool updateGauges;

        private bool isUserAircraft;

        private AircraftDataModel aircraftDataModel;

        /// <summary>
        /// Path to the user's aircraft state file
        /// </summary>
        public string AircraftStatePath
        {
            get { return aircraftStatePath; }
            set
            {
                if (aircraftStatePath == value)
                    return;
                aircraftStatePath = value;
            }
        }

        /// <summary>
        /// The current livery definition
        /// </summary>
        public LiveryDefinition CurrentLiveryDefinition
        {
            set
            {
                if (liveryDefinition == value)
                    return;
                liveryDefinition = value;
            }
        }

        public LiveryDefinition CurrentLivery
        {
            get { return currentLivery; }
            private set { currentLivery = value; }
        }

        public bool UpdateGauges
        {
            get { return updateGauges; }
            set
            {
                if (updateGauges == value)
                    return;
                
                updateGauges = value;
            }
        }

        public bool IsUserAircraft
        {
            get { return isUserAircraft; }
            private set { isUserAircraft = value; }
        }

        public Guid ID { get; private set; }

        public AircraftDataModel AircraftDataModel
        {
            get { return aircraftDataModel; }
            set
            {
                if (aircraftDataModel == value)
                    return;
                aircraftDataModel = value;
            }
        }

        private AircraftState state;
        public AircraftState State
        {
            get { return state; }
            protected set
            {
                if (state == value)
                    return;
                state = value;
            }
        }

        public float DumpValve { get; set; }

        /// <summary>
        /// The aircraft's part of an auto start: its engines run at once.
        /// </summary>
        public void AutoStart()
        {
            foreach (IAircraftEngine engine in Systems.Engines)
                engine.AutoStart(true);
        }

        /// <summary>
        /// The stabilizer's speed gauges read zero again.
        /// </summary>
        public void ResetStabilizerSpeedMeters()
        {
            Alvatec.RenleLix.Native.Core.UserAircraft.Instance.SetVariableValue("StabilizerSpeed", 0f);
        }

        private AircraftConfiguration configuration;

        public AircraftConfiguration Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;
            }
        }

        private ControlSurfaceManager controlSurfaceManager;
        public ControlSurfaceManager ControlSurfaceManager
        {
            get { return controlSurfaceManager; }
            set
            {
                if (controlSurfaceManager == value)
                    return;
                controlSurfaceManager = value;
            }
        }

        private FlightCommands flightCommands;
        public FlightCommands FlightCommands
        {
            get { return flightCommands; }
            set
            {
                if (flightCommands == value)
                    return;
                flightCommands = value;
            }
        }

        public Guid CurrentLiveryID { get; set; }

        private bool userControlled;

        public bool UserControlled
        {
            get { return userControlled; }
            set
            {
                if (userControlled == value)
                    return;
                userControlled = value;
            }
        }

        private bool frozen;

        public bool Frozen
        {
            set
            {
                frozen = value;
            }
        }

        protected float lastDeviationUpdate;

        public event EventHandler AircraftPositionReset;

        public event EventHandler FlapsIndexChanged;

        public event EventHandler GearStateChanged;

        public event EventHandler ReverseStateChanged;

        public event EventHandler SpoilersStateChanged;

        /// <summary>
        /// The shadow texture for the aircraft, if set
        /// </summary>
        private Texture2D shadowTexture;

        /// <summary>
        /// The texture of the halo for when the gear is down, if set
        /// </summary>
        private Texture2D haloTexture;

        /// <summary>
        /// The quad used to render the shadow underneath the aircraft
        /// </summary>
        private QuadBatch shadowQuadBatch;

        private List<InternalInstrumentDefinition> instruments;

        /// <summary>
        /// The collection of available instruments on this aircraft
        /// May not be populated if the aircraft hasn't yet been initialized.
        /// </summary>
        public List<InternalInstrumentDefinition> Instruments
        {
            get { return instruments; }
            set
            {
                instruments = value;
            }
        }

        /// <summary>
        /// Non steering wheels of the aircraft. Populated after the aircraft has been initialized.
        /// Because of this, should <b>not</b> be used excluding in "Update" and it's child methods.
        /// </summary>
        protected Alvatec.Physics.IWheel[] nonSteeringWheels;

        private Matrix transformation;

        /// <summary>
        /// Aircraft transformation
        /// May not be populated if the aircraft hasn't yet been initialized
        /// </summary>
        public Matrix Transformation
        {
            get { return transformation; }
            set
            {
                if (transformation == value)
                    return;
                transformation = value;
            }
        }

        private bool transformationInitialized;

        public bool TransformationInitialized
        {
            set
            {
                if (transformationInitialized == value)
                    return;
                transformationInitialized = value;
            }
        }

        private MatrixD transformationD;

        public MatrixD TransformationD
        {
            get { return transformationD; }
            set
            {
                transformationD = value;
                var m = new Matrix((float)value.M11, (float)value.M12, (float)value.M13, (float)value.M14,
                    (float)value.M21, (float)value.M22, (float)value.M23, (float)value.M24, (float)value.M31,
                    (float)value.M32, (float)value.M33, (float)value.M34, (float)value.M41, (float)value.M42,
                    (float)value.M43, (float)value.M44);
                Transformation = m;
                TransformationInitialized = true;
            }
        }

        /// <summary>
        /// Inverted aircraft transformation
        /// May not be populated if the aircraft hasn't yet been initialized
        /// </summary>
        protected Matrix inverseTransformation;

        public Matrix InverseTransformation
        {
            set
            {
                if (inverseTransformation == value)
                    return;
                inverseTransformation = value;
            }
        }

        private IAircraftSystems systems;
        public IAircraftSystems Systems
        {
            get { return systems; }
            set
            {
                if (systems == value)
                    return;
                systems = value;
            }
        }

        private bool isDisposed;
        public bool IsDisposed
        {
            get { return isDisposed; }
            set
            {
                isDisposed = value;
            }
        }

        private bool isDisposing;
        public bool IsDisposing
        {
            get { return isDisposing; }
            private set
            {
                isDisposing = value;
            }
        }

        protected int _flapsIndex;

        public int FlapsIndex
        {
            get { return _flapsIndex; }
            set
            {
                if (_flapsIndex == value)
                    return;
                _flapsIndex = value;
            }
        }

        /// <summary>
        /// Moves the flaps to a setting of the configuration's flaps, held within them; the flight
        /// commands ask for the matching share of full flap.
        /// </summary>
        internal void SetFlapsIndex(int index)
        {
            int settings = Configuration.FlapsConfiguration == null ? 0 : Configuration.FlapsConfiguration.Length;
            if (settings == 0)
                return;
            FlapsIndex = Math.Clamp(index, 0, settings - 1);
            FlightCommands.FlapsAmount = settings > 1 ? FlapsIndex / (float)(settings - 1) : 0;
            FlapsIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set while the aircraft flies inverted with its controls reversed.
        /// </summary>
        public bool Flipped { get; set; }

        /// <summary>
        /// Whether roll and pitch commands move the surfaces in their normal sense.
        /// </summary>
        public bool DirectionInput { get; set; } = true;

        /// <summary>
        /// Set while the aircraft moves tail first, which reverses the rudder.
        /// </summary>
        public bool Rearwards { get; set; }

        /// <summary>
        /// Whether the flaps follow the actual flap position rather than the pilot's setting.
        /// </summary>
        public bool FlapsAutoIsEnabled { get; set; }

        /// <summary>
        /// Elevator trim, -1 (nose down) to 1 (nose up).
        /// </summary>
        public float TrimPitch { get; set; }

        public virtual void Destroy()
        {
            IsDisposing = true;
            DestroyModels();
            DestroyAsync();
        }

        partial void DestroyModels();

        partial void DestroyAsync();

        private List<StateHandle> stateHandles;
        private StateHandle elevatorTrimHandle;
        private StateHandle rightFlapsAngleState;
        private StateHandle leftFlapsAngleState;
        private StateHandle leftSlatsAngleState;
        private StateHandle rightSlatsAngleState;

        private int currentLODIndex;

        private int lodIndex;
        public int CurrentLODIndex
        {
            get { return lodIndex; }
            set
            {
                if (lodIndex == value)
                    return;
                lodIndex = value;
            }
        }

        public int MinLOD { private get; set; }

        private bool autoLOD;

        private bool magDeviationInitialized;

        public virtual void Initialize(AircraftDataModel model, Guid livery, TextureQuality textureQuality, bool isUserAircraft, Guid id)
        {
            InitializeFromDataModel(model, livery, textureQuality, isUserAircraft, id);
        }

        partial void InitializeFromDataModel(AircraftDataModel model, Guid livery, TextureQuality textureQuality, bool isUserAircraft, Guid id);

        protected virtual void InitializationComplete() { }
        protected virtual void InitializePhysics() { }


        protected virtual void LoadAircraftModel(AircraftDataModel dataModel, Guid livery)
        {
            LoadModels(dataModel, livery);
        }

        partial void LoadModels(AircraftDataModel dataModel, Guid livery);


        protected virtual void UpdateWheels(float dt) { }

        protected virtual void LoadConfiguration(AircraftDataModel model) { }

        private bool frustumCullingDirty;
        private ContainmentType cachedContainmentType;

        private const float maxShadowAltitude = 200f;

        public virtual void UpdateVariable(float dt)
        {
            UpdateFlightVariables(dt);
        }

        partial void UpdateFlightVariables(float dt);

        /// <summary>
        /// One frame: the control surfaces follow the flight commands, then the systems and the
        /// aircraft's variables update.
        /// </summary>
        public virtual void Update(float dt)
        {
            ControlSurfaceManager.Update(dt);
            UpdateSystems(dt);
            UpdateVariable(dt);
            UpdateModel(dt);
        }

        partial void UpdateModel(float dt);

        public virtual void UpdateSystems(float dt)
        {
            Systems.Update(dt);
        }

        public virtual void SetReverseState(bool value, bool force)
        {
            SetReverseSystem(value, force);
        }

        partial void SetReverseSystem(bool value, bool force);

        /// <summary>
        /// Sets the gear state.
        /// </summary>
        /// <param name="state">The gear state to move to</param>
        internal virtual void SetGearState(GearState state, bool force = false)
        {
            SetGearSwitch(state, force);
        }

        partial void SetGearSwitch(GearState state, bool force);

        /// <summary>
        /// Toggles the spoilers.
        /// </summary>
        internal void ToggleSpoilersState()
        {
        }


        internal virtual void OnAircraftPositionReset()
        {
            AircraftPositionReset?.Invoke(this, EventArgs.Empty);
        }

        public bool Renderable { get; }

        private float currentVol;

        private float currentValue;

        private float progression;

        private double lastAltitude;

        private double[] elevationQueryPositions;

        private float[] elevationQueryResults;

        private double lastHeadingValue;

        private double lastAirspeedValue;

        private double airspeedChangeTarget;

        public Matrix WorldF;
        public Matrix WorldViewF;
        public Matrix WorldViewProjectionF;

    }
}
