using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Alvatec.BEPU.Dynamics;
using Alvatec.BEPU.Dynamics.Suspensions;
using Alvatec.Framework;
using Alvatec.Framework.Threading;
using Alvatec.PRIRETRO;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Models;
using LibNoise;
using LibNoise.Generator;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#if __ANDROID__
using Alvatec.RenleLix.Android.Core;
#endif
using BepuBody = Alvatec.BEPU.Physics.Body;
using Vector = Alvatec.Physics.Vector;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The aircraft's variables, instruments, model loading and special actions on the flight manager's variable store.
    /// </summary>
    public partial class AircraftBase
    {
        private NavigationSystemsManager navigationSystemsManager;

        public NavigationSystemsManager NavigationSystemsManager
        {
            set
            {
                if (navigationSystemsManager == value)
                    return;
                navigationSystemsManager = value;
            }
        }

        /// <summary>
        /// Dispose of the aircraft asynchronously.
        /// </summary>
        async partial void DestroyAsync()
        {
            Systems.Cleanup();

            DestroyInstruments();
            DisposeStates();

            if (IsUserAircraft)
            {
                CurrentModel.Dispose();
            }
            else
            {
                foreach (var model in Models)
                {
                    model.Dispose();

                    await model.Data.WaitUntilInitialized();
                    model.Data.ReleaseData();

                    foreach (var knot in model.Data.Knots)
                        FrameworkManager.Instance.DestroyBoundingMesh(knot.OBB.Mesh);
                    foreach (var node in model.Data.Nodes)
                        FrameworkManager.Instance.DestroyBoundingMesh(node.OBB.Mesh);
                    foreach (var shape in model.Data.Shapes)
                        foreach (var geometry in shape.Geometries)
                            FrameworkManager.Instance.DestroyBoundingMesh(geometry.Box.Mesh);

                    model.Data.BuildBoundingVolume();

                    if (IsDisposed)
                        break;
                }
            }
        }

        public AircraftBase()
        {
            Andale.DatabaseBrowser.Instance.GaugeFacesChanged += delegate { foreach (var instrument in Instruments) instrument.Handle?.TriggerUpdate(); };
        }

        partial void InitializeFromDataModel(AircraftDataModel model, Guid livery, TextureQuality textureQuality, bool isUserAircraft, Guid id)
        {
            IsUserAircraft = isUserAircraft;
            ID = id;

            this.SetLOD((int)textureQuality);

            InitializeModel(model, livery);
            InitializePhysics();

            if (!isUserAircraft || model.Gauges)
                LoadInstruments();

            InitializeObjects();
            LoadConfiguration(model);
            LoadAircraftSystems();

            // Reset states once we've fully initialized
            InitializeStates();

            InitializationComplete();
        }

        protected virtual void InitializeModel(AircraftDataModel model, Guid livery)
        {
            if (isUserAircraft)
            {
                var lv = model.Liveries.SingleOrDefault(x => x.ID == livery);

                // Fallback livery in case the default / livery we wanted isn't available
                if (lv == null)
                {
                    lv = model.Liveries.SingleOrDefault(x => x.ID == model.DefaultLiveryID);

                    if (lv == null)
                        lv = model.Liveries.FirstOrDefault();
                }

                liveryDefinition = lv;

                var definition = new AircraftModelDefinition(Models[0], model, model.Liveries.Single(x => x.ID == lv.ID));
                var m = new AircraftModel();
                m.Load(definition);
                CurrentModel = m;
            }
            else
            {
                // Sort models descending by LOD
                var sortedModels = model.Models.OrderByDescending(m => m.LOD);

                var index = 0;
                Models = new AircraftModel[model.Models.Length];

                foreach (var modelDefinition in sortedModels)
                {
                    var aircraftModel = new AircraftModel();
                    var modelDef = Models[index++] = aircraftModel;

                    if (liveryDefinition == null)
                    {
                        var prospectiveLivery = model.Liveries.SingleOrDefault(l => l.ID == livery);
                        if (prospectiveLivery != null && !prospectiveLivery.Types.HasFlag(LiveryType.AI))
                        {
                            // User has specified livery which is not wanted as AI livery
                            // Fall back to default
                            prospectiveLivery = model.Liveries.SingleOrDefault(x => x.ID == model.DefaultLiveryID);
                        }

                        if (prospectiveLivery == null)
                        {
                            // If we haven't found a livery and the default isn't applicable
                            // Just grab the first AI livery
                            prospectiveLivery = model.Liveries.First(l => l.Types.HasFlag(LiveryType.AI));
                        }

                        liveryDefinition = prospectiveLivery;
                    }

                    var textureDefinition = liveryDefinition.Textures.SingleOrDefault(t => t.LOD == modelDefinition.LOD);

                    if (textureDefinition == null)
                    {
                        textureDefinition = liveryDefinition.Textures.OrderBy(t => t.LOD).First(t => t.LOD > modelDefinition.LOD);
                    }

                    var definition = new AircraftModelDefinition(modelDefinition, model, textureDefinition);
                    modelDef.Load(definition);
                }
            }
        }

        private void DestroyInstruments()
        {
            foreach (var instrument in Instruments)
            {
                if (instrument.Handle == null)
                    continue;

                HUDController.MasterTransparency.UnregisterTarget(instrument.Handle);

                instrument.Handle.Destroy();
                instrument.Handle = null;
            }
        }

        private void LoadInstruments()
        {
            if (Instruments == null)
                return;

            var cacheLocation = GeneralHelpers.AircraftTextureCacheLocation(ID.ToString(), CurrentLODIndex);

            // If there's no texture cache we want to defer creating the bitmaps
            // as we won't be using them and they may have already been disposed
            var defer = Directory.Exists(cacheLocation) == false;

            foreach (var instrumentDef in Instruments)
            {
                var handle = instrumentDef.Handle = PayloadManager.CreateInstrument(
                    instrumentDef.Configuration, instrumentDef.Inputs, instrumentDef.Outputs,
                    this, IsUserAircraft, defer);

                HUDController.MasterTransparency.RegisterTarget(handle, 1);
                // Attempt to preserve the reset state (if the aircraft has received an update)
                if (handle.TriggerUpdate())
                {
                    // Triggering an update will reset the need for a reset, let's re-set ourselves
                    handle.SetNeedsReset();
                }

                Andale.DatabaseBrowser.Instance.GaugeFacesChanged += delegate { handle.ResetInstrumentFace(); };
            }

            SaveInstrumentsConfig(aircraftDataModel);
        }

        private void SaveInstrumentsConfig(AircraftDataModel aircraftModel)
        {
            if (!Directory.Exists(AircraftBasePath.Instance.AircraftConfigPath))
            {
                Directory.CreateDirectory(AircraftBasePath.Instance.AircraftConfigPath);
            }

            CultureInfo culture = new CultureInfo("en-US");

            foreach (DataModelInstrumentConfiguration instrumentConfig in aircraftModel.InstrumentConfigurations)
            {
                for (int i = 0; i < instrumentConfig.Configurations.Count; i++)
                {
                    var config = instrumentConfig.Configurations[i];
                    var stringbuilder = new StringBuilder();

                    var configFile = FrameworkManager.Instance.GetASCIIBytes(config.Name + "_" + i);
                    var filename = CommonFunctions.Instance.ToHex(configFile);
                    var filePath = AircraftBasePath.Instance.AircraftConfigPath + Path.DirectorySeparatorChar + filename;

                    if (File.Exists(filePath))
                        continue;

                    var scale = Math.Round(config.Scale, 3);
                    if (scale < 0)
                        scale = -scale;

                    stringbuilder.Append(config.Name + "_" + i).Append("\n")
                        .Append("Instrument ").Append(i).Append("\n")
                        .Append("Scale:").Append(scale.ToString(culture)).Append("\n")
                        .Append("TranslateX:").Append(config.Translation.X.ToString(culture)).Append("\n")
                        .Append("TranslateY:").Append(config.Translation.Y.ToString(culture)).Append("\n")
                        .Append("TranslateZ:").Append(config.Translation.Z.ToString(culture)).Append("\n")
                        .Append("RotateX:").Append(config.Rotation.X.ToString(culture)).Append("\n")
                        .Append("RotateY:").Append(config.Rotation.Y.ToString(culture)).Append("\n")
                        .Append("RotateZ:").Append(config.Rotation.Z.ToString(culture)).Append("\n")
                        .Append("Width:").Append(config.Width.ToString(culture)).Append("\n")
                        .Append("Height:").Append(config.Height.ToString(culture)).Append("\n");

                    using (var fileStream = new BinaryWriter(File.Open(filePath, FileMode.Create), Encoding.UTF8))
                    {
                        fileStream.Write(stringbuilder.ToString());
                        fileStream.Flush();
                        fileStream.Close();
                    }
                }
            }
        }

        private void DisposeStates()
        {
            if (stateHandles == null || IsUserAircraft == false)
                return;

            foreach (var handle in stateHandles)
            {
                handle.Update(0);
                FlightManager.Instance.DestroyState(handle);
            }
        }

        private void InitializeStates()
        {
            if (stateHandles == null)
                return;

            foreach (var handle in stateHandles)
            {
                handle.Update(0);
                handle.SetStateToDefault();
            }
        }

        private void CleanupEngineNodes()
        {
            // Detect duplicates no longer loaded, and clear them so the aircraft can be loaded again.
            foreach (var engine in systems.Engines)
            {
                PropNode prop = engine as PropNode;
                if (prop != null)
                {
                    if (prop.Disc == null)
                    {
                        prop.engineDirty = true;
                    }
                    continue;
                }

                JetEngine jet = engine as JetEngine;
                if (jet != null)
                {
                    if (jet.JetEngineNodes == null)
                    {
                        jet.engineDirty = true;
                    }
                    continue;
                }
            }
        }

        protected void LoadAircraftSystems()
        {
            CultureInfo culture = new CultureInfo("en-US");
            if (aircraftModel.Configuration.Enabled == null)
                return;

            Systems = Model.Systems.AircraftSystemsFactory.Instance.CreateAircraftSystems(this.aircraftModel.Name);

            if (Systems == null)
                return;

            Variables.Runway = this;
            Variables.Systems = Systems;
            Variables.Gauges = false;

            stateHandles = new List<StateHandle>();

            for (int i = 0; i < aircraftModel.Configuration.Enabled.Length; i++)
            {
                string item = aircraftModel.Configuration.Enabled[i];
                if (item.StartsWith("gauge_", StringComparison.Ordinal))
                {
                    Variables.Gauges = true;
                    break;
                }
            }

            if (Variables.Gauges == false)
            {
                foreach (var instrument in Instruments)
                {
                    if (instrument.Handle != null)
                    {
                        HUDController.MasterTransparency.UnregisterTarget(instrument.Handle);
                        instrument.Handle.Destroy();
                        instrument.Handle = null;
                    }
                }
            }

            Variables.Flaps = aircraftModel.Configuration.Flaps;

            int itemIndex = 0;
            foreach (var item in aircraftModel.Configuration.Sim_Values)
            {
                RegisterData(item, itemIndex++);
            }

            foreach (var item in aircraftModel.Configuration.Updates)
            {
                RegisterData(item);
            }

            for (int i = 0; i < aircraftModel.Configuration.BedVariables.Count; i++)
            {
                UpdateJoinValue val = aircraftModel.Configuration.BedVariables[i];
                if (val.Data != null)
                    FlightManager.Instance.SetValue(val.Key, Convert.ToDouble(val.Data.Replace(".json", "").Replace(".test", ""), culture));
            }

            foreach (var engine in Systems.Engines)
            {
                PropNode prop = engine as PropNode;
                if (prop != null)
                {
                    if (prop.Disc == null)
                    {
                        prop.engineDirty = true;
                    }
                    continue;
                }

                JetEngine jetEngine = engine as JetEngine;
                if (jetEngine != null)
                {
                    jetEngine.Initialize(this.aircraftModel);
                    jetEngine.ThrustReverser.ThrustUpdated += new EventHandler<GenericEventArgs<int>>((sender, args) => jetEngine.engineDirty = true);
                    jetEngine.SpoolUpdated += delegate { jetEngine.engineDirty = true; };

                    if (jetEngine.JetEngineNodes == null)
                    {
                        jetEngine.engineDirty = true;
                    }

                    Variables.Jets.Add(jetEngine);
                    FlightManager.Instance.SetValue("jet" + jetEngine.Index.ToString(), 0);
                    FlightManager.Instance.SetValue("jet" + jetEngine.Index.ToString() + "_fire", 0);
                    continue;
                }
            }
        }

        internal void ReloadResources()
        {
            if (aircraftModel.LOD != CurrentLODIndex)
            {
                LoadAircraftModel(CurrentModel.DataModel, CurrentLiveryID);
            }

            var cacheLocation = GeneralHelpers.AircraftTextureCacheLocation(ID.ToString(), CurrentLODIndex);

            // If there's no texture cache we want to defer creating the bitmaps
            // as we won't be using them and they may have already been disposed
            var defer = Directory.Exists(cacheLocation) == false;

            Logger.Trace($"Aircraft defer instruments: {defer}");
            foreach (var instrument in Instruments)
            {
                // If we're deferring we don't want to create a bitmap since this will create
                // something it doesn't make sense to save
                instrument.Handle?.Reload(aircraftModel.Configuration.NumberedInstruments, defer);
            }
        }

        protected void UpdateMagneticDeviation(float dt)
        {
            lastDeviationUpdate += dt;

            // Re-calculate flux-gate once per second (much more is overkill) -or- magDev has not been initialized
            if (lastDeviationUpdate < 1f && magDeviationInitialized)
                return;

            lastDeviationUpdate = 0f;
            magDeviationInitialized = true;

            GeographicLib.MagneticModel.Calculate(
                Position.Y,
                Routines.Deg2Rad(Position.X), // longitude
                Routines.Deg2Rad(Position.Z), // latitude
                Position.Y, // altitude
                out double dec, // declination
                out double inc, // inclination
                out double horizField, out double xField, out double yField, out double zField);

            FlightManager.Instance.SetValue("deviation_magnetic_north", Routines.Rad2Deg(dec)); // declination
            FlightManager.Instance.SetValue("deviation_magnetic_dip", Routines.Rad2Deg(inc)); // inclination
        }

        private float animationTimer;

        public float animationUpdateRate = 1000f / 60f;

        protected void UpdateControlAnimations(float dt)
        {
            animationTimer += dt * 1000f;

            //See if our timer has elapsed past the update rate.
            if (animationTimer >= animationUpdateRate)
            {
                //Reset timer, but do not restart.
                animationTimer = 0;

                var animations = CurrentModel.DataModel.Animations;

                //See if we have an animation named "flapsneedle"
                var idx = Array.FindIndex(animations, x => x.Name == "flapsneedle");

                //If we have it, then we can update it.
                if (idx > -1)
                    CurrentModel.Animations[idx].CurrentTime = (float)Systems.Flaps.Angle;

                //See if we have an animation named "airbrakeneedle"
                idx = Array.FindIndex(animations, x => x.Name == "airbrakeneedle");

                //And again, if we have it, we can update it.
                if (idx > -1) CurrentModel.Animations[idx].CurrentTime = (float)((Systems.Spoilers.Angle / (60 * Constants.DEG2RAD)) * 43 - 43);

                //Set the percent flat of the aircraft elevator trim.
                idx = Array.FindIndex(animations, x => x.Name.ToUpperInvariant() == "ELEVATORTRIM");

                if (idx > -1) CurrentModel.Animations[idx].CurrentTime = (float)(Systems.Elevators.Trim.PercentFlat);
            }
        }

        internal void UpdateWheelAnimation(int animationIndex, float dt, float v)
        {
            var animation = CurrentModel.DataModel.WheelAnimation[animationIndex];
            var rotation = (float)(dt * (v / (2f * Math.PI * animation.Wheel.Radius)) * 2f * Math.PI) * 7.5f;
            CurrentModel.Animations[animation.Animation].CurrentTime += rotation;
        }

        internal void UpdateWheelSuspension(int animationIndex, float dt, float v)
        {
            var animation = CurrentModel.DataModel.WheelAnimation[animationIndex];
            var offset = (float)v;
            CurrentModel.Animations[animation.Animation].CurrentTime = animation.Wheel.Maxct + animation.Offset - offset;
        }

        internal void UpdateWheelSteering(float v)
        {
            if (CurrentModel.WheelResolverAnimation != null)
                CurrentModel.Animations[CurrentModel.WheelResolverAnimation.Animation].CurrentTime = v * CurrentModel.DataModel.WheelResolverAnimation.Value;
        }

        partial void UpdateFlightVariables(float dt)
        {
            IUserAircraft userAircraft = Runway.UserAircraft;

            foreach (var engine in Systems.Engines)
            {
                var ieng = engine.Index;

                PropNode prop = engine as PropNode;
                if (prop != null)
                {
                    double rpm = engine.RPM;
                    FlightManager.Instance.SetValue("props_rpm_" + ieng, rpm);
                    FlightManager.Instance.SetValue("props_propRPM_" + ieng, prop.PropRPM);
                    FlightManager.Instance.SetValue("props_prop_thrust_" + ieng, prop.Thrust);
                    FlightManager.Instance.SetValue("props_nprop_thrust_" + ieng, prop.NormalizedThrust);
                    FlightManager.Instance.SetValue("props_nprop_torque_" + ieng, prop.NormalizedTorque);
                    FlightManager.Instance.SetValue("props_thrust_percent_" + ieng, prop.ThrustPercent);

                    FlightManager.Instance.SetValue("props_manifold_pressure_" + ieng, prop.ManifoldPressure);
                    FlightManager.Instance.SetValue("props_oil_pressure_" + ieng, prop.OilPressure);

                    FlightManager.Instance.SetValue("props_egt_" + ieng, prop.EGT);
                    FlightManager.Instance.SetValue("props_vibration_value_" + ieng, prop.VibrationValue);

                    FlightManager.Instance.SetValue("props_cht_" + ieng, prop.CHT);
                    FlightManager.Instance.SetValue("props_fuel_pressure_" + ieng, prop.FuelPressure);

                    FlightManager.Instance.SetValue("props_heat_left_proc_" + ieng, prop.HeatLeftProgress);
                    FlightManager.Instance.SetValue("props_heat_right_proc_" + ieng, prop.HeatRightProgress);
                    continue;
                }

                JetEngine jetEngine = engine as JetEngine;
                if (jetEngine != null)
                {
                    if (jetEngine.IfCanUpdate(dt))
                        jetEngine.engineDirty = true;

                    FlightManager.Instance.SetValue("jet" + ieng, jetEngine.JetRPMCyl1);
                    FlightManager.Instance.SetValue("jet" + ieng + "_n1", jetEngine.N1);
                    FlightManager.Instance.SetValue("jet" + ieng + "_n2", jetEngine.N2);
                    FlightManager.Instance.SetValue("jet" + ieng + "_eng_shutting", (jetEngine.SystemState == EngineSystemState.Stopping) ? 1 : 0);

                    FlightManager.Instance.SetValue("jet" + ieng + "_temperature", jetEngine.Temperature);
                    FlightManager.Instance.SetValue("jet" + ieng + "_fuel_flow", jetEngine.FuelFlow);

                    FlightManager.Instance.SetValue("jet" + ieng + "_oil_temperature", jetEngine.OilTemperature);
                    FlightManager.Instance.SetValue("jet" + ieng + "_oil_pressure", jetEngine.OilPressure);
                    FlightManager.Instance.SetValue("jet" + ieng + "_oil_quantity", jetEngine.OilQuantity);

                    FlightManager.Instance.SetValue("jet" + ieng + "_fuel", jetEngine.Fuel);
                    FlightManager.Instance.SetValue("jet" + ieng + "_condition", jetEngine.Failed ? 0.5 : 1.0);

                    if (State == AircraftState.Powerout)
                    {
                        if (jetEngine.JetRPMCyl1 < 3000 && jetEngine.SystemState != EngineSystemState.Stopping && !jetEngine.Failed)
                        {
                            jetEngine.StopEngine();
                        }
                    }
                    else
                    {
                        if (jetEngine.SystemState == EngineSystemState.Operational || jetEngine.SystemState == EngineSystemState.Starting)
                        {
                            if (jetEngine.JetRPMCyl1 <= 10000)
                                FlightManager.Instance.SetValue("jet" + ieng + "_cid_temp", 1.0);
                            else if (jetEngine.JetRPMCyl1 > 10000)
                                FlightManager.Instance.SetValue("jet" + ieng + "_cid_temp", 0);

                        }

                        if (jetEngine.SystemState == EngineSystemState.Stopping)
                        {
                            FlightManager.Instance.SetValue("jet" + ieng + "_fuel", 0.0);
                            FlightManager.Instance.SetValue("jet" + ieng + "_condition", 0.0);
                            FlightManager.Instance.SetValue("jet" + ieng + "_temperature", 0.0);
                            FlightManager.Instance.SetValue("jet" + ieng + "_fuel_flow", new Vector4(0f, 0f, 0f, 0f));
                            FlightManager.Instance.SetValue("jet" + ieng + "_oil_temperature", 0.0);

                            FlightManager.Instance.SetValue("jet" + ieng + "_oil_pressure", new Vector4(0f, 0f, 0f, 0f));
                            FlightManager.Instance.SetValue("jet" + ieng + "_eng_shutting", 0);
                        }
                    }

                    FlightManager.Instance.SetValue("jet" + ieng + "_cid_hpressure_state", jetEngine.HydraulicPresure.HydraulicPresureState);
                    FlightManager.Instance.SetValue("jet" + ieng + "_cid_hpressure_state_l2", jetEngine.HydraulicPresure.HydraulicPresureState2);
                    FlightManager.Instance.SetValue("jet" + ieng + "_cid_hpressure_state_r1", jetEngine.HydraulicPresure.HydraulicPresureState3);
                    FlightManager.Instance.SetValue("jet" + ieng + "_cid_hpressure_state_r2", jetEngine.HydraulicPresure.HydraulicPresureState4);
                    FlightManager.Instance.SetValue("jet" + ieng + "_state", (int)jetEngine.SystemState);

                    if (jetEngine.Fuel < 5.0)
                        FlateController.Instance.BroadcastMessage("Jet " + ieng + " out of fuel.");
                    continue;
                }
            }

            AircraftBase aircraft = Runway.UserAircraft as AircraftBase;
            var isOnGround = FlightManager.Instance.GetValueD("systems_on_ground") == 1.0;

            double vs = FlightManager.Instance.GetValueD("systems_vs");
            double vs_ft = vs * 3.28083989501312;
            double vsFpm = vs_ft * 60.0;

            TerrainEffect terrainEffect = (TerrainEffect)Variables.TerrainEffect;

            FlightManager.Instance.SetValue("systems_elapsed_tm", Variables.FlightManager.ElapsedMilliseconds / 1000.0);
            FlightManager.Instance.SetValue("systems_bank_v", Systems.Bank);
            FlightManager.Instance.SetValue("systems_roll_r", Systems.Bank);

            FlightManager.Instance.SetValue("systems_on_ground", isOnGround ? 1.0 : 0.0);
            FlightManager.Instance.SetValue("systems_climbout", 1.0);

            FlightManager.Instance.SetValue("systems_vx", Systems.Rate.X);
            FlightManager.Instance.SetValue("systems_vy", Systems.Rate.Y);
            FlightManager.Instance.SetValue("systems_vz", Systems.Rate.Z);

            FlightManager.Instance.SetValue("flaps", (isOnGround || this == userAircraft) ? FlapsIndex : Systems.Flaps.Index);
            FlightManager.Instance.SetValue("props_reverse", Systems.Reverse.Enabled ? 1.0 : 0.0);

            FlightManager.Instance.SetValue("systems_ps", Systems.Stand);
            FlightManager.Instance.SetValue("systems_pophase", (int)State);
            FlightManager.Instance.SetValue("systems_parking_brake_v", Systems.ParkingBrake);
            FlightManager.Instance.SetValue("systems_brakes", Systems.Brake);
            FlightManager.Instance.SetValue("props_gear_down", Systems.Gear.Enabled ? 1.0 : 0.0);
            FlightManager.Instance.SetValue("props_gear_level", Systems.Gear.Level);

            double spoilerAngle = Systems.Spoilers.Angle * Constants.RAD2DEG;
            FlightManager.Instance.SetValue("systems_airbrakes", (spoilerAngle / 60.0) * 43.0);
            FlightManager.Instance.SetValue("systems_airbrakes_2", (spoilerAngle / 60.0) * 42.0);

            FlightManager.Instance.SetValue("systems_spoilers_angle", Systems.Spoilers.Angle);
            FlightManager.Instance.SetValue("systems_spoilers_armed", (this == userAircraft && Systems.Spoilers.IsArmed) ? 1.0 : 0.0);
            FlightManager.Instance.SetValue("systems_spoilers_extended_percent", Systems.Spoilers.ExtendedPercent);
            FlightManager.Instance.SetValue("systems_reverse_enabled", Systems.Reverse.Enabled ? 1.0 : 0.0);

            FlightManager.Instance.SetValue("systems_thr_throttle", FlightCommands.Throttle);
            FlightManager.Instance.SetValue("systems_avg_throttle", FlightCommands.Throttle);
            FlightManager.Instance.SetValue("systems_rud_rudder", FlightCommands.Rudder);
            FlightManager.Instance.SetValue("systems_ail_aileron", FlightCommands.Aileron);
            FlightManager.Instance.SetValue("systems_elv_elevator", FlightCommands.Elevator);
            FlightManager.Instance.SetValue("systems_alpha", Routines.Rad2Deg(Systems.Alpha));
            FlightManager.Instance.SetValue("systems_mode_sel", FlightManager.Instance.GetValue("gui_heading_mode"));
            FlightManager.Instance.SetValue("systems_agl", Systems.AGL * Constants.AGL2ASMT);
            FlightManager.Instance.SetValue("systems_pitch_p", Systems.Pitch);
            FlightManager.Instance.SetValue("systems_pitch_p_fsx", Systems.Pitch);
            FlightManager.Instance.SetValue("systems_mach", Systems.MachNumber);
            FlightManager.Instance.SetValue("systems_roll", Systems.ElevatorTrim.RollAngle);
            FlightManager.Instance.SetValue("systems_on_ground2", isOnGround ? 1.0 : 0.0);
            FlightManager.Instance.SetValue("systems_on_ground_2", (this == userAircraft) ? (isOnGround ? 1.0 : 0.0) : Systems.OnGround1);
            FlightManager.Instance.SetValue("systems_on_ground_3", (this == userAircraft) ? (isOnGround ? 1.0 : 0.0) : Systems.OnGround1);
            FlightManager.Instance.SetValue("systems_temp_c", Systems.TempAmbient);
            FlightManager.Instance.SetValue("systems_odo", Systems.Odometer * 0.00062137121212121005);
            FlightManager.Instance.SetValue("systems_speed_smooth", Systems.Speed.Smoothstep);
            FlightManager.Instance.SetValue("systems_speed_target", Systems.Speed.Target);
            FlightManager.Instance.SetValue("systems_speed_pure_force", Systems.Speed.PureForce);
            FlightManager.Instance.SetValue("systems_speed_glide", Systems.Speed.Glide);
            FlightManager.Instance.SetValue("systems_speed_lvl_off", Systems.Speed.LevelOff);
            FlightManager.Instance.SetValue("systems_speed_fpa", Systems.Speed.FPA);
            FlightManager.Instance.SetValue("systems_speed_fpa_target", Systems.Speed.FPATarget);
            FlightManager.Instance.SetValue("systems_speed_fpas", Systems.Speed.FPAStabilized);
            FlightManager.Instance.SetValue("systems_speed_rod", Systems.Speed.RateOfDescent);
            FlightManager.Instance.SetValue("systems_speed_rod_target", Systems.Speed.RateOfDescentTarget);
            FlightManager.Instance.SetValue("systems_control_pitch_scale", Systems.ControlPitchScale);
            FlightManager.Instance.SetValue("systems_weather_factor", FlightManager.Instance.GetValueD("weather_factor") + 0.05);
            FlightManager.Instance.SetValue("systems_delta_speed_vs", MathUtility.Clamp(Systems.Speed.FPAStabilized - vsFpm, -2000.0, 2000.0));
            FlightManager.Instance.SetValue("dom_n1", Systems.N1);
            FlightManager.Instance.SetValue("systems_elevator_angle", Systems.Elevators.Angle * Constants.RAD2DEG);

            if (FlightManager.Instance.GetValueD("systems_elevator_angle") < -6.0)
                FlightManager.Instance.SetValue("systems_elevator_angle", -6.0);

            FlightManager.Instance.SetValue("systems_loc_angle", Systems.Localizer.Angle);
            FlightManager.Instance.SetValue("systems_loc_deflection", Systems.Localizer.Deflection);
            FlightManager.Instance.SetValue("systems_in_glide_slope", Systems.InGlideslope ? 1.0 : 0.0);

            string text = null;
            bool locActive = false;
            if (Systems.AttachedLocalizer != null)
            {
                var ilsData = Systems.AttachedLocalizer.ILSData;
                text = ilsData.ICAO + " " + ilsData.Index + " (" + ilsData.Name + ")";
                locActive = Systems.Localizer.Active;

                FlightManager.Instance.SetValue("systems_loc_icao", ilsData.ICAO + Systems.AttachedLocalizer.ToString());
                FlightManager.Instance.SetValue("systems_loc_icao_2", ilsData.ICAO + Systems.AttachedLocalizer.ToString() + " (" + ilsData.Name + ")");
            }
            else
            {
                FlightManager.Instance.SetValue("systems_loc_icao", "");
                FlightManager.Instance.SetValue("systems_loc_icao_2", "");
            }

            Variables.LocalizerAttachmentError = text;
            Variables.LocalizerActive = locActive;

            FlightManager.Instance.SetValue("systems_loc_frequency", Systems.LocalizerFrequency);

            FlightManager.Instance.SetValue("systems_glideslope_distance", Systems.L2GD * Constants.M2M);
            FlightManager.Instance.SetValue("systems_glideslope_distance_nm", Systems.L2GD * Constants.M2NM);
            FlightManager.Instance.SetValue("systems_glideslope_angle", Systems.L2GA);
            FlightManager.Instance.SetValue("systems_vw2g", Systems.L2GA * Constants.M2NM * 60.0 / FlightManager.Instance.GetValueD("systems_gs"));

            FlightManager.Instance.SetValue("systems_kt", Systems.Speed.Knots);
            FlightManager.Instance.SetValue("systems_kt_ind", Systems.Airspeed.Indicated);
            FlightManager.Instance.SetValue("systems_kt_ind_counter", (long)(Systems.Airspeed.Indicated + 0.5));
            FlightManager.Instance.SetValue("systems_kt_true", Systems.Airspeed.True);
            FlightManager.Instance.SetValue("systems_kt_true_counter", (long)(Systems.Airspeed.True + 0.5));
            FlightManager.Instance.SetValue("systems_kt_ias_counter", (long)(Systems.Airspeed.Indicated * Constants.KNOTS2KPH + 0.5));
            FlightManager.Instance.SetValue("systems_kt_tas_counter", (long)(Systems.Airspeed.True * Constants.KNOTS2KPH + 0.5));
            FlightManager.Instance.SetValue("systems_vs", vs);
            FlightManager.Instance.SetValue("systems_vs_ft", vs_ft);
            FlightManager.Instance.SetValue("systems_vs_fpm", vsFpm);
            FlightManager.Instance.SetValue("systems_vs_counter", (long)(vsFpm + 0.5));

            FlightManager.Instance.SetValue("systems_auto_direction_adf2", Systems.AutomaticDirectionFinder.Secondary + Systems.Heading);
            FlightManager.Instance.SetValue("systems_auto_direction_adf1", Systems.AutomaticDirectionFinder.Primary + Systems.Heading);

            FlightManager.Instance.SetValue("systems_overstress_eng_start", Variables.OverstressEngineStart);
            FlightManager.Instance.SetValue("systems_overstress_eng_keepalive", Variables.OverstressEngineKeepAlive);
            FlightManager.Instance.SetValue("systems_overstress_reverser", Variables.OverstressReverser);
            FlightManager.Instance.SetValue("systems_overstress_reverser_diff", Variables.OverstressReverserDiff);

            FlightManager.Instance.SetValue("systems_overstress_2", Variables.Overstress2);
            FlightManager.Instance.SetValue("systems_overstress_3", Variables.Overstress3);
            FlightManager.Instance.SetValue("systems_overstress_4", Variables.Overstress4);
            FlightManager.Instance.SetValue("systems_overstress_5", Variables.Overstress5);
            FlightManager.Instance.SetValue("systems_overstress_6", Variables.Overstress6);
            FlightManager.Instance.SetValue("systems_overstress_7", Variables.Overstress7);
            FlightManager.Instance.SetValue("systems_overstress_10", Variables.Overstress10);
            FlightManager.Instance.SetValue("systems_overstress_11", Variables.Overstress11);
            FlightManager.Instance.SetValue("systems_overstress_12", Variables.Overstress12);
            FlightManager.Instance.SetValue("systems_overstress_13", Variables.Overstress13);
            FlightManager.Instance.SetValue("systems_overstress_14", Variables.Overstress14);

            FlightManager.Instance.SetValue("systems_overstress_airbrakes", Variables.OverstressAirbrakes);

            FlightManager.Instance.SetValue("systems_complete_on_ground", isOnGround ? 1.0 : 0.0);

            FlightManager.Instance.SetValue("systems_c_temp", Systems.HeatCapacity.Temperature);
            FlightManager.Instance.SetValue("systems_g_val", Systems.GForce);

            FlightManager.Instance.SetValue("systems_if_ground", isOnGround ? 1.0 : 0.0);

            FlightManager.Instance.SetValue("systems_ac", Systems.AlternatorCurrent);
            FlightManager.Instance.SetValue("systems_acs_state", this == userAircraft ? Systems.Alternator.State : 1.0);
            FlightManager.Instance.SetValue("systems_bs_state", this == userAircraft ? Systems.Battery.State : 1.0);

            FlightManager.Instance.SetValue("systems_bs_voltage", Systems.Battery.Voltage);
            FlightManager.Instance.SetValue("systems_ebs_state", Systems.EmergencyBattery.State);
            FlightManager.Instance.SetValue("systems_ebs_voltage", Systems.EmergencyBattery.Voltage);
            FlightManager.Instance.SetValue("systems_ebs_voltage_c", Systems.EmergencyBattery.Current);

            FlightManager.Instance.SetValue("systems_c172s_acfc_amps", Systems.ElectricalSystem.Acfc.Amps);
            FlightManager.Instance.SetValue("systems_c172s_acfc_volts", Systems.ElectricalSystem.Acfc.Volts);
            FlightManager.Instance.SetValue("systems_c172s_acfc_pwm", Systems.ElectricalSystem.Acfc.PWM);

            Systems.OnEngineShutdown();

            if (aircraft.ControlSurfaceManager.Flaps != null)
            {
                FlightManager.Instance.SetValue("systems_flaps_needle", aircraft.ControlSurfaceManager.Flaps.AngularMovement);
            }

            if (IsGearDown)
            {
                HideObjects(Runway.Player.CurrentCamera);
            }
            else
            {
                ShowObjects(Runway.Player.CurrentCamera);
            }

            if (shadowQuadBatch != null)
            {
                Vector3 groundPos;

                Vector3 minGround, maxGround;
                CurrentModel.GetAABB(this, out minGround, out maxGround);
                groundPos = new Vector3(-(maxGround.X + minGround.X) * 0.5f, -minGround.Y, -(maxGround.Z + minGround.Z) * 0.5f);
                groundPos += -Position;
                Ground.GroundManager.Instance.GetGroundHeight(terrainEffect, (double)groundPos.X, (double)groundPos.Y, (double)groundPos.Z, out groundPos.Y);

                float altitude = (Position.Y - groundPos.Y);

                if (!IsDisposing && State != AircraftState.Exterior && altitude >= -1f)
                {
                    if (altitude > 1f)
                        altitude = 1f - ((float)Math.Cos(((altitude - 1f) * Constants.PI) / (maxShadowAltitude - 1f)) * 0.5f + 0.5f);
                    else
                        altitude = 1f;

                    shadowQuadBatch.Position = new Vector3(Position.X, groundPos.Y + 0.075f, Position.Z);
                    shadowQuadBatch.Scale = new Vector3((minGround.X - maxGround.X) * 0.55f, (maxGround.Z - minGround.Z), 1f);
                    shadowQuadBatch.Transformation3 = Transformation;
                    shadowQuadBatch.Tint = new Vector4(0.25f, 0.25f, 0.25f,
                        (float)(Math.Max(0f, 0.75f * Math.Min(1f, 5f * FlightManager.Instance.GetValueD("systems_impact_v"))) *
                        Math.Max(0f, FlightManager.Instance.GetValueD("systems_glidepercentage")) * altitude));
                }
                else
                {
                    shadowQuadBatch.Tint = Vector4.Zero;
                }
            }

            TimeSpan elapsed = Runway.Player.FrameTime.Elapsed;

            if (CurrentModel.DataModel.WheelAnimation != null)
            {
                for (int i = 0; i < CurrentModel.DataModel.WheelAnimation.Length; i++)
                {
                    Wheel wheel = CurrentModel.DataModel.WheelAnimation[i].Wheel;
                    var wheelArray = wheel.WheelArray;
                    var tireContactOperator = wheel.TireContactOperator;
                    var rotationSpeed = FlightManager.Instance.GetValueD("systems_lcm_rotation_speed");

                    UpdateWheelAnimation(i, dt, (float)(wheelArray[tireContactOperator.WheelIndex].RotationSpeed * wheel.Radius * rotationSpeed));

                    UpdateWheelSuspension(i, dt, wheelArray[wheel.TireContactOperator.WheelIndex].SuspensionLength);
                }

                UpdateWheelSteering(State == AircraftState.Active ? FlightCommands.Rudder : 0f);
            }

            if (eyeballAnimation != null)
            {
                eyeballAnimation.Update(terrainEffect);

                if (eyeballAnimation.Animation.Speed > 50f)
                    eyeballAnimation.Animation.Speed = 50f;
                if (eyeballAnimation.Animation.Speed > 0f)
                    CurrentModel.Animations[eyeballAnimation.Animation.Index].CurrentTime += elapsed.Milliseconds;
            }

            if (IsUserAircraft)
            {
                foreach (StateHandle i in stateHandles)
                {
                    i.Update(dt);
                }

                if (State != AircraftState.Powerout && State != AircraftState.Parked)
                {
                    FlightManager.Instance.SetValue("systems_elevator_trim", elevatorTrimHandle.Value);
                    FlightManager.Instance.SetValue("systems_flaps_angle", leftFlapsAngleState.Value);
                    FlightManager.Instance.SetValue("systems_slats_angle", leftSlatsAngleState.Value);
                    if (CurrentModel.DataModel.ControlSurfaceNodes[10].AnimationIndex >= 0)
                        CurrentModel.Animations[CurrentModel.DataModel.ControlSurfaceNodes[10].AnimationIndex].CurrentTime = (-(float)FlightManager.Instance.GetValue("systems_spoilers_angle") * Constants.RAD2DEG) / CurrentModel.DataModel.ControlSurfaceNodes[10].ControlledBy[0].Ratio + 0.05f;
                    if (CurrentModel.DataModel.ControlSurfaceNodes[11].AnimationIndex >= 0)
                        CurrentModel.Animations[CurrentModel.DataModel.ControlSurfaceNodes[11].AnimationIndex].CurrentTime = (-(float)FlightManager.Instance.GetValue("systems_spoilers_angle") * Constants.RAD2DEG) / CurrentModel.DataModel.ControlSurfaceNodes[11].ControlledBy[0].Ratio + 0.05f;
                }
            }

            UpdateMagneticDeviation(dt);
            UpdateControlAnimations(dt);

            if (Variables.Gauges)
            {
                if (CameraUtility.IsRunwayCamera(Runway.Player.CurrentCamera) == false)
                {
                    UpdateRates(dt);
                    UpdateStates(dt);

                    foreach (var instrument in Instruments)
                        instrument.Handle.Update(dt);
                }
            }

            if (autoLOD && CameraUtility.IsRunwayCamera(CurrentCamera))
            {
                var shortDist = GeneralHelpers.TrimMicroseconds(Runway.Camera.Position - Position);
                shortDist.Y = 0;
                var LODDist = shortDist.Length;

                var LOD = Models.Length - 1;
                for (var i = 1; i < Models.Length; i++)
                {
                    if (LODDist < 200f * i)
                    {
                        LOD = i - 1;
                        break;
                    }
                }

                LOD = MathUtility.ClampInt(LOD, MinLOD, Models.Length - 1);

                if (LOD != currentLODIndex && LOD <= Math.Min(Models.Length, (int)Runway.PlayerPreferences.TextureQuality))
                {
                    SetLOD(LOD);
                }
            }

            var gearHandle = FlightManager.Instance.GetValue("props", "gear_down");
            Systems.Gear.Enabled = gearHandle != null && gearHandle.Value == 1.0;

            ResetWheelTransformations();
            UpdateWheels(dt);
            UpdateWheelCollider();
        }
        

        /// <summary>
        /// Called on aircraft startup as any controls need to come into effect
        /// </summary>
        internal void AutoStart(bool skipStartupSequence)
        {
            var handle = FlightManager.Instance.GetValue("props", "ignition");
            var startupState = (StartupType)FlightManager.Instance.GetValue("options", "startup").Value;

            if (startupState == StartupType.SafeStart)
            {
                Logger.Info($"Ignition value: {handle.Value}");
                Logger.Debug($"Initial user state: {State}");

                Logger.Debug($"Skip startup sequence: {skipStartupSequence}");

                if (skipStartupSequence)
                    State = AircraftState.Active;

                Logger.Info($"Skipped initial startup sequence with user state: {State}");
            }
            else
            {
                Logger.Info($"Startup type was not safe. Continuing with startup sequence. {startupState} not {StartupType.SafeStart}");
            }
        }

        partial void SetReverseSystem(bool value, bool force)
        {
            var previousState = Systems.Reverse.Enabled;
            var success = Systems.Reverse.SetState(value, force);

            if (success && previousState != Systems.Reverse.Enabled)
                EventHandlerEx.SafeInvoke(ReverseStateChanged, this, EventArgs.Empty);
        }

        internal void ForceFlapsPosition(int flapIndex)
        {
            FlapsIndex = flapIndex;
            Systems.Flaps.Index = flapIndex;

            FlightCommands.RaiseFlaps = flapIndex == 0;
            FlightCommands.LowerFlaps = flapIndex != 0;

            EventHandlerEx.SafeInvoke(FlapsIndexChanged, this, EventArgs.Empty);
        }

        internal void ResetFlaps()
        {
            SetFlapsIndex(0);
        }

        internal void LowerFlaps()
        {
            if (isDisposed == true || isDisposing == true)
                return;

            if (Systems.Flaps.Index < Configuration.Flaps.Length - 1)
                SetFlapsIndex(Systems.Flaps.Index + 1);
        }

        internal void RaiseFlaps()
        {
            if (isDisposed == true || isDisposing == true)
                return;

            if (Systems.Flaps.Index > 0)
                SetFlapsIndex(Systems.Flaps.Index - 1);
        }

        protected virtual void UpdateFlapsControlSurface()
        {
            if (Configuration.Flaps == null || ControlSurfaceManager.Flaps == null)
                return;

            var flapConfig = Configuration.Flaps[Systems.Flaps.Index];
            ControlSurfaceManager.Flaps.AngularMovement = flapConfig.Angle * Constants.DEG2RAD;

            // Don't update animations if we're disposing
            if (IsDisposed)
                return;

            CreateFlapsAngleStates();

            if (rightFlapsAngleState != null && rightFlapsAngleState.AssignedValue != null)
                rightFlapsAngleState.SetState(flapConfig.Angle * Constants.DEG2RAD);
            rightFlapsAngleState = FlightManager.Instance.CreateState(rightFlapsAngleState?.AssignedValue ?? "flaps_angle_right");
            rightFlapsAngleState.SetState(flapConfig.Angle * Constants.DEG2RAD);

            if (rightSlatsAngleState != null && rightSlatsAngleState.AssignedValue != null)
                rightSlatsAngleState.SetState(flapConfig.SlatsAngle * Constants.DEG2RAD);
            rightSlatsAngleState = FlightManager.Instance.CreateState(rightSlatsAngleState?.AssignedValue ?? "slats_angle_right");
            rightSlatsAngleState.SetState(flapConfig.SlatsAngle * Constants.DEG2RAD);
        }

        /// <summary>
        /// Sets the gear state.
        /// </summary>
        /// <param name="state">The gear state to move to</param>
        partial void SetGearSwitch(GearState state, bool force)
        {
            var property = FlightManager.Instance.GetProperties("props");
            var gearSwitch = property != null ? property.GetSwitch("gear") : null;

            if (gearSwitch == null)
                return;

            var value = state == GearState.Extended ? 1.0 : 0;

            // Update gear state for current physics frame
            Systems.Gear.Enabled = state == GearState.Extended;

            gearSwitch.Handle.SetData(value, true);
            gearSwitch.Handle.Save();

            FlightManager.Instance.SetValue("props_gear_down", value);

            var isDown = value == 1.0;

            var handle = FlightManager.Instance.GetValue("props", "gear_down");
            if (handle != null)
                handle.Handle.SetData(isDown);

            if (Systems.Speed.Knots <= Constants.GEAR_MAX_SPEED_KTS && Systems.OnGround == false)
            {
                EventHandlerEx.SafeInvoke(GearStateChanged, this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Reset all special positions of control surfaces on the aircraft
        /// This should only be performed at the start of a flight.
        /// </summary>
        public void ResetSpecialActionStates(bool force = false)
        {
            SetReverseState(false, true);

            // Ensure we update spoilers before updating with the spoiler state
            UpdateSpoilers(true);
            SetSpoilerState(SpoilerCommandState.None, force: true);

            SetGearState(GearState.Extended, force: force);

            // Ensure flaps are retracted
            SetFlapsIndex(0);
        }

        /// <summary>
        /// Cycle visibility of the current model with the specified camera.
        /// </summary>
        /// <param name="camera">The "in view" camera being used on the model.</param>
        public void HideObjects(CameraBase camera)
        {
            // If the camera is facing 1rad away it will not be visible, so we can ignore it
            if (Math.Abs(CameraUtility.Heading(camera,
                    (Runway.UserAircraft as AircraftBase).Position)) > Constants.PI * .3f)
                return;

            var v = Constants.VEC2_ZERO;

            for (var index = 0; index < Models.Length; index++)
            {
                // Grab based on current LOD
                var model = Models[index];

                // Calculate the visibility using the model
                v = model.Visibility;

                // If the number of objects hidden is 100% don't hide this model
                if (v.Y == 100)
                    continue;

                var currentModel = model.DataModel;

                // Computes bounding volume in local space
                if (UserTransformation.ContainmentType == ContainmentType.Contains)
                {
                    currentModel.BuildBoundingVolume();
                    UserTransformation = Matrix.CreateTranslation(camera.Position) * camera.Transformation;
                }

                // Set visibility on the elements for that model
                model.HideObjects(UserTransformation, currentModel.BoundingVolume.SceneOBB);
            }
        }

        /// <summary>
        /// Cycle visibility of the current model with the specified camera.
        /// </summary>
        /// <param name="camera">The "in view" camera being used on the model.</param>
        public void ShowObjects(CameraBase camera)
        {
            // If the camera is facing 1rad away it will not be visible, so we can ignore it
            if (Math.Abs(CameraUtility.Heading(camera, (Runway.UserAircraft as AircraftBase).Position)) > Constants.PI * .25f)
                return;

            UserTransformation = Constants.MATRIX_IDENTITY;

            foreach (var model in Models)
                model.ShowObjects();
        }

        protected void UpdateSpoilers(bool immediateUpdate)
        {
            if (Systems.Spoilers.Enabled)
            {
                Systems.Spoilers.SetSpoilerState(immediateUpdate, Systems.Spoilers.State, Systems.Speed.Mps);
            }
            else
            {
                Systems.Spoilers.SetSpoilerState(immediateUpdate, SpoilerState.Retracted, Systems.Speed.Mps);
            }
        }

        public void SetSpoilerPosition(bool immediateUpdate, SpoilersPosition newPosition)
        {
            if (IsDisposed)
                return;

            UpdateSpoilerSurface(ControlSurfaceManager.Spoilers1, immediateUpdate, newPosition);
            UpdateSpoilerSurface(ControlSurfaceManager.Spoilers2, immediateUpdate, newPosition);
            UpdateSpoilerSurface(ControlSurfaceManager.Spoilers3, immediateUpdate, newPosition);
            UpdateSpoilerSurface(ControlSurfaceManager.Spoilers4, immediateUpdate, newPosition);
            UpdateSpoilerSurface(ControlSurfaceManager.Spoilers6, immediateUpdate, newPosition);
            UpdateSpoilerSurface(ControlSurfaceManager.Spoilers7, immediateUpdate, newPosition);
        }

        private void UpdateSpoilerSurface(ControlSurface surface, bool immediateUpdate, SpoilersPosition newPosition)
        {
            if (surface != null)
            {
                // Non-abrupt systems need a target value updated rather than the instantaneous angle
                if (!immediateUpdate)
                {
                    surface.TargetValue = newPosition;
                }

                // At the moment, spoilers always go to their final position instantaneously.
                surface.AngularMovement = (float)newPosition * Constants.DEG2RAD;
            }
        }

        public void SetSpoilerState(SpoilerCommandState spoilerState, bool force)
        {
            UpdateSpoilers(true);
            EventHandlerEx.SafeInvoke(SpoilersStateChanged, this, EventArgs.Empty);
        }

        private Planet.ElevationQuery? elevationQuery;

        private void CreateFlapsAngleStates()
        {
            var i = 0;

            leftFlapsAngleState = FlightManager.Instance.CreateState(leftFlapsAngleState?.AssignedValue ?? "flaps_angle");
            if (leftFlapsAngleState.AssignedValue == null)
                leftFlapsAngleState.AbsoluteValue = "flaps_angle" + i++;

            leftSlatsAngleState = FlightManager.Instance.CreateState(leftSlatsAngleState?.AssignedValue ?? "slats_angle");
            if (leftSlatsAngleState.AssignedValue == null)
                leftSlatsAngleState.AbsoluteValue = "slats_angle" + i++;
        }

        private void ResetFlapsAngleStates()
        {
            leftFlapsAngleState.SetStateToDefault();
            rightFlapsAngleState.SetStateToDefault();
            leftSlatsAngleState.SetStateToDefault();
            rightSlatsAngleState.SetStateToDefault();
        }

        protected void BuildShadowQuad()
        {
            if (shadowTexture == null)
                return;

            shadowQuadBatch = new QuadBatch();
        }
    }
}
