/*
 * Drives the aircraft's visible mesh through the SceneryModelManager and AircraftManager handles.
 * Load registers the scenery object and stores its object and model IDs. It then creates every
 * animation, applies the livery (which also builds the per-engine node lists and propeller
 * tables), registers placeholder lights and caches control surfaces. After that, per-frame callers
 * push values into those animations through Update, UpdateWingFlex, the gear, wheel, steering,
 * propeller and gauge methods, and RenderLights draws the lights. Almost every call passes
 * SceneryManagerModelID, so Load must run first. LODIndex picks quantization steps and which gauge
 * animation slot is used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using LibNoise.Xna.Generator;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Represents the visual model of the aircraft, presenting the visible aircraft
    /// using the data model
    /// </summary>
    public class AircraftModel
    {
        /// <summary>
        /// The owner of the model
        /// </summary>
        AircraftBase aircraft;

        /// <summary>
        /// The aircraft configuration
        /// </summary>
        public AircraftConfiguration Configuration;

        /// <summary>
        /// The datamodel of the aircraft
        /// </summary>
        AircraftDataModel AircraftDataModel;

        /// <summary>
        /// The livery of the model
        /// </summary>
        LiveryDefinition CurrentLivery;

        /// <summary>
        /// The index of the suspension model animation (per wheel)
        /// </summary>
        protected int[] suspensionModelAnimations;

        /// <summary>
        /// The index of the wheel model animation (per wheel)
        /// </summary>
        protected int[] wheelModelAnimations;

        /// <summary>
        /// The index of the steering model animation (per wheel)
        /// </summary>
        protected int[] steeringModelAnimations;

        /// <summary>
        /// Animation handle per engine, in the order of Configuration.EngineDefinitions.
        /// UpdatePropeller reads it through each engine's EngineIndex. Entries for engines without
        /// UseAnimations keep the default 0.
        /// </summary>
        protected int[] engineModelAnimations;

        /// <summary>
        /// The control surfaces of the aircraft
        /// </summary>
        ControlSurface leftFlapSurface;
        /// <summary>
        /// Looked up by eSections value from the aircraft's ControlSurfaceManager at the end of
        /// Load.
        /// </summary>
        ControlSurface rudderSurface;
        ControlSurface spoilersSurface;
        ControlSurface leftAileronSurface;
        ControlSurface rightAileronSurface;
        ControlSurface elevatorSurface;

        /// <summary>
        /// The scenery object ID
        /// </summary>
        public int SceneryManagerObjectID = -1;

        /// <summary>
        /// The scenery model ID
        /// </summary>
        public int SceneryManagerModelID = -1;

        /// <summary>
        /// Aircraft model animation definitions per animation type
        /// </summary>
        AircraftAnimationDefinition[] modelAnimations = new AircraftAnimationDefinition[15];

        /// <summary>
        /// The flex ratio cache
        /// </summary>
        private float flexRatio = -1;

        /// <summary>
        /// The last known ground state
        /// </summary>
        bool lastGroundState;

        /// <summary>
        /// Creates the animation set from the animation definitions
        /// </summary>
        private void CreateAnimations(int modelID)
        {
            //Construct the model animations
            foreach (var def in Configuration.AnimationDefinitions)
            {
                // The handle is written back into the shared definition object, and the slot built
                // below copies it. The slot index is the AnimationType's integer value, so the
                // 15-entry modelAnimations array bounds which types can be stored. A later
                // definition of the same type replaces the earlier slot.
                def.ID = SceneryModelManager.CreateAnimation(modelID, def.Nodes, def.TimeMultiplier, def.AnimationType.ToString());

                // Animation types with no case below have no section, so their slot gets an
                // AircraftAnimationDefinition with no surface.
                eSections? section = null;

                // Links each control-surface type to its section, so Update can drive the
                // animation from that surface. For example, an Elevator definition gets the
                // surface for eSections.Elevator, and Update then feeds its AileronAnglePercent
                // into the animation each frame.
                switch (def.AnimationType)
                {
                    case AnimationType.LeftAileron:
                        section = eSections.LeftAileron;
                        break;
                    case AnimationType.RightAileron:
                        section = eSections.RightAileron;
                        break;
                    case AnimationType.Elevator:
                        section = eSections.Elevator;
                        break;
                    case AnimationType.Rudder:
                        section = eSections.Rudder;
                        break;
                    case AnimationType.Spoilers:
                        section = eSections.Spoilers;
                        break;
                    case AnimationType.LeftFlap:
                        section = eSections.LeftFlap;
                        break;
                    case AnimationType.RightFlap:
                        section = eSections.RightFlap;
                        break;

                }

                //For gauge controlled surfaces (simple aircraft)
                modelAnimations[(int)def.AnimationType] = new AircraftAnimationDefinition()
                {
                    animationID = def.ID,
                    animationType = def.AnimationType,
                    surface = section.HasValue ? aircraft.ControlSurfaceManager.GetControlSurface(section.Value) : null
            };

            }

            //Special actions animations
            if (Configuration.SpecialActionsAnimations != null)
            {
                // Special actions are optional. Each gets an AnimationID that PlayAnimation finds
                // through the item's AnimationIndex.
                foreach (var def in Configuration.SpecialActionsAnimations)
                {
                    // PlayAnimation does nothing for an action whose stored ID is -1.
                    def.AnimationID = SceneryModelManager.CreateAnimation(modelID, def.NodeNames, def.TimeMultiplier, "SpecialAction");
                }
            }

            //Create node animations for gears
            if (Configuration.WheelDefinitions != null)
            {
                // Three parallel arrays, one entry per wheel definition. UpdateWheelAnimation and
                // UpdateWheelSuspension check their index against these lengths;
                // UpdateWheelSteering always uses entry 0. When WheelDefinitions is null the
                // arrays are not created.
                suspensionModelAnimations = new int[Configuration.WheelDefinitions.Length];
                steeringModelAnimations = new int[Configuration.WheelDefinitions.Length];
                wheelModelAnimations = new int[Configuration.WheelDefinitions.Length];

                for (var i = 0; i < suspensionModelAnimations.Length; i++)
                {
                    // Each wheel gets three animations, all with time multiplier 1: suspension
                    // travel over its suspension nodes, steering over its steering nodes, and spin
                    // of its single wheel node.
                    suspensionModelAnimations[i] = SceneryModelManager.CreateAnimation(modelID, Configuration.WheelDefinitions[i].SuspensionNodes, 1, "Suspension");
                    steeringModelAnimations[i] = SceneryModelManager.CreateAnimation(modelID, Configuration.WheelDefinitions[i].SteeringNodes, 1, "Steering");
                    wheelModelAnimations[i] = SceneryModelManager.CreateAnimation(modelID, new string[] { Configuration.WheelDefinitions[i].NodeName }, 1, "WheelSpin");
                }

                // True only when at least one wheel definition exists. When WheelDefinitions is
                // null the property keeps its previous value.
                HasAnimatedGearSuspensions = Configuration.WheelDefinitions.Length > 0;

             
            }

            // EngineDefinitions must be non-null here. The array gets one entry per engine,
            // whether or not that engine is animated.
            engineModelAnimations = new int[Configuration.EngineDefinitions.Length];

            for (int i = 0; i < Configuration.EngineDefinitions.Length; i++)
            {
                var engine = Configuration.EngineDefinitions[i];
                List<EngineNodeWrapper> engineNodes = new List<EngineNodeWrapper>();

                // Only engines with UseAnimations get a handle. UpdatePropeller reads the handle
                // only for those engines and rotates the nodes of the others directly.
                if (engine.UseAnimations )
                {
                    engineModelAnimations[i] = SceneryModelManager.CreateAnimation(modelID, engine.Nodes, 1, "Engine");
                }
            }


        }

        /// <summary>
        /// Plays a special action
        /// </summary>
        /// <param name="item"></param>
        public void PlayAnimation(SpecialActionItem item, bool force)
        {
            // AnimationIndex must be a valid index into SpecialActionsAnimations, and the ID read
            // here is the one assigned in CreateAnimations.
            var animDef = Configuration.SpecialActionsAnimations[item.AnimationIndex];

            //No resource, ok
            if(animDef.AnimationID==-1)
            {
                return;
            }

            // With force the animation jumps straight to item.Position. Otherwise it moves over
            // time: Play loops it when Repeat is set, and PlayTo runs it toward the item's
            // position.
            if (force)
            {
                SceneryModelManager.SetAnimationPercentage(
                    SceneryManagerModelID,
                    animDef.AnimationID,
                    item.Position,
                    false,
                    0.001f);
            }
            else
            {

                if (item.Repeat)
                {
                    SceneryModelManager.Play(SceneryManagerModelID, animDef.AnimationID);
                }
                else
                {
                    SceneryModelManager.PlayTo(SceneryManagerModelID, animDef.AnimationID, item.Position);
                }

            }

 
        }

        /// <summary>
        /// Running coordinate used to sample the Perlin noise for wing flex. UpdateWingFlex
        /// advances it by dt*35*turbFactor while airborne, so the noise moves faster in stronger
        /// turbulence and stands still at zero turbulence.
        /// </summary>
        float turbulenceValue;
        /// <summary>
        /// Updates the aircraft mesh animations
        /// </summary>
        public void Update(float dt)
        {
            //Update the general purpose animations
            for (int i = 0; i < modelAnimations.Length; i++)
            {
                // modelAnimations holds structs. Slots that CreateAnimations never filled have a
                // null surface and never reach the control-surface branch.
                var animation = modelAnimations[i];

                //For simple control surfaces
                if (animation.animationID != -1 && animation.surface != null)
                {
                    // Ailerons, elevator and rudder use the surface percentage unchanged.
                    float value = animation.surface.AileronAnglePercent;

                    //Flaps
                    if (animation.animationType == AnimationType.LeftFlap || animation.animationType == AnimationType.RightFlap)
                    {
                        // Flaps use only the upper half of the surface percentage: 0.5 gives 0 and
                        // 1.0 gives 1. For example, 0.75 gives (0.75-0.5)*2 = 0.5.
                        value =( animation.surface.AileronAnglePercent - 0.5f )* 2;
                    }
                    //Spoilers
                    else if (animation.animationType == AnimationType.Spoilers)
                    {
                        // Spoilers use the lower half, inverted: 0.5 gives 0 and 0 gives 1. For
                        // example, 0.25 gives (0.5-0.25)*2 = 0.5.
                        value = (0.5f - animation.surface.AileronAnglePercent) * 2;
                    }

                    SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, animation.animationID, value, false, 0.001f);
                }
                else if (animation.animationType == AnimationType.Throttle1)
                {
                    // The throttle lever follows only the first engine, and only on a
                    // user-controlled aircraft that has at least one engine.
                    if(aircraft.Systems.Engines != null && aircraft.Systems.Engines.Length > 0 && aircraft.UserControlled)
                    {
                        float value = aircraft.Systems.Engines[0].ThrottleLeverPosition;
                        SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, animation.animationID, value, false, 0.001f);
                    }
                }
            }

            //Update wing flex
            UpdateWingFlex(dt);
        }

        /// <summary>
        /// A list of objects that have been hidden for specific cameras
        /// </summary>
        Dictionary<CameraBase, List<ModelMesh>> hiddenMeshesPerCamera = new Dictionary<CameraBase, List<ModelMesh>>();

        /// <summary>
        /// A list of objects that have been hidden for specific cameras
        /// </summary>
        Dictionary<CameraBase, List<int>> hiddenBonesPerCameras = new Dictionary<CameraBase, List<int>>();

        /// <summary>
        /// Sets the transform of the aircraft model. 
        /// </summary>
        internal void SetTransform(ref MatrixD matrix)
        {
            // The matrix is passed by reference to AircraftManager, keyed by the scenery object ID
            // that Load assigned.
            AircraftManager.SetTransform(SceneryManagerObjectID, ref matrix);
        }

        internal void SetGroundElevation(double groundElevation)
        {
            // Until Load has run, SceneryManagerObjectID is still -1.
            AircraftManager.UpdateGroundElevation(SceneryManagerObjectID, groundElevation);
        }

        internal void SetVisibility(bool visibility)
        {
            // For the user aircraft, the requested visibility is forced to false while the current
            // camera has ShowAircraftModel off. Every other aircraft keeps the value passed in.
            if (aircraft.IsUserAircraft)
            {
                //Hide all user models when using an conventional external camera
                if (InfiniteRunwayCore.Instance.CurrentCamera != null && !InfiniteRunwayCore.Instance.CurrentCamera.ShowAircraftModel)
                    visibility = false;
            }

            AircraftManager.SetVisibility(SceneryManagerObjectID, visibility);
        }

        /// <summary>
        /// Applies the livery to the model
        /// </summary>
        private void ApplyLiveryToModel(AircraftDataModel dataModel, LiveryDefinition livery, AircraftBase aircraft)
        {
            // Two texture folders are searched, both under ContentRoot, the data model path and
            // Liveries: the livery's own prefix folder and a Shared folder.
            var paths = new string[]{
                Path.Combine(FileSystem.ContentRoot,dataModel.Path, "Liveries", livery.TexturePrefix),
                Path.Combine(FileSystem.ContentRoot,dataModel.Path, "Liveries", "Shared")
            };

            //Build an array of objects that are exempted from specific materials, this is used to control things such as shading and
            //visibility

            var exemptedObjects = new List<string>();

            // Collects the high and low speed spinning disk nodes of every engine, so LoadSkin
            // receives them as exempted objects separate from the livery materials.
            foreach (var def in Configuration.EngineDefinitions)
            {
                if (def.HighSpeedSpinningNodes != null) exemptedObjects.AddRange(def.HighSpeedSpinningNodes);
                if (def.LowSpeedSpinningNodes != null) exemptedObjects.AddRange(def.LowSpeedSpinningNodes);

            }

            // Passes the livery's visible groups and index through. The last argument is null.
            SceneryModelManager.LoadSkin(SceneryManagerModelID, paths, livery.VisibleGroups, exemptedObjects.ToArray(), livery.Index,null);
        }

        /// <summary>
        /// Set the livery
        /// </summary>
        public AircraftModel(AircraftBase aircraft, AircraftConfiguration configuration, string modelFile, AircraftDataModel datamodel, LiveryDefinition livery)
        {
            // Only stores references. No scenery object, animation or light exists until Load
            // runs.
            this.aircraft = aircraft;
            this.Configuration = configuration;
            this.AircraftDataModel = datamodel;
            CurrentLivery = livery;
        }

        /// <summary>
        /// Called when the aircraft is destroyed
        /// </summary>
        public void Destroy()
        {
            // Clears the cached per-camera bone lists before the scenery object is deleted, so
            // HideObjects would rebuild them from scratch.
            hiddenBonesPerCameras.Clear();

            //Destroy scenery manager entry
            AircraftManager.DeleteObject(SceneryManagerObjectID);

            // After this the light batch is gone, so RenderLights must not draw any more lights
            // for this model.
            lightQuadBatch = null;
        }

        /// <summary>
        /// Model wrapper objects to handle flight instrument views and animatable model subparts
        /// </summary>
        NodeWrapper horizonBall;

        /// <summary>
        /// Looks up the horizon ball bone once, while horizonBall is still null, and only for data
        /// models whose name contains a particular type marker. UpdateGauge then rotates that bone
        /// from pitch and bank.
        /// </summary>
        internal void InitializeObjects()
        {
            //Search for specific nodes to animate
            if (horizonBall == null)
            {
                if (AircraftDataModel.Name.Contains("A-10"))
                {
                    var boneIndex = SceneryModelManager.GetBoneIndex(SceneryManagerModelID, "horizon_ball");
                    if (boneIndex != -1)
                    {
                        // The parent-relative transform is kept as the rest pose. UpdateGauge
                        // rotates it about its own translation every gauge update.
                        var mat = SceneryModelManager.GetBoneTransformFromParent(SceneryManagerModelID, boneIndex);
                        horizonBall = new NodeWrapper() { NodeTransform = mat, NodeIndex = boneIndex };
                    }
                }
            }
        }

        /// <summary>
        /// Must run before any update method; it sets both scenery IDs, then creates animations,
        /// loads the light batch and texture, applies the livery and registers lights, in that
        /// order. The model path drops a leading "Content\" from the data model path and ".FBX"
        /// from the file name. For example, "Content\Planes\X" with "Body.FBX" becomes
        /// "Planes\X\Body". The shadow file is looked for beside it.
        /// </summary>
        internal void Load(AircraftBase aircraft, string modelFile)
        {
            //Path to file
            var file = Path.Combine(AircraftDataModel.Path.Replace("Content\\", string.Empty), modelFile.Replace(".FBX", string.Empty));

            //Where is the shadow file?
            ModelInfo model = new ModelInfo()
            {
                ModelPath = file,
                Name = AircraftDataModel.Name,
                Radius = 10.0f,

                ShadowFilePath = Path.Combine(Path.GetDirectoryName(file), "Shadow.xnb"),
                ShadowXSize = Configuration.ShadowSizeX,
                ShadowZSize = Configuration.ShadowSizeZ,
                ShadowZOffset = Configuration.ShadowZOffset
            };

            // AddSceneryObject returns the object ID. The model ID used by every
            // SceneryModelManager call is read from the object info below.
            SceneryManagerObjectID = AircraftManager.AddSceneryObject(model, AircraftDataModel);

            var objectInfo = AircraftManager.GetObjectInfo(SceneryManagerObjectID);
            var modelID = objectInfo.ModelID;
            SceneryManagerModelID = modelID;

            //Initialize animations
            CreateAnimations(objectInfo.ModelID);

            // The quad batch and flare texture are what RenderLights draws each light with.
            lightQuadBatch = new QuadBatch(InfiniteRunwayGame.Instance.GraphicsDevice);
            lightTexture = (Texture2D)InfiniteRunwayGame.Instance.Content.Load<Texture2D>(@"Scenery\1.0\Textures\Flare");

            //Construct the aircraft data
            ApplyLivery(AircraftDataModel, CurrentLivery, aircraft);

            //Setup the aircraft model effects
            SetupEffects(aircraft);

            //Setup animations
            leftFlapSurface = aircraft.ControlSurfaceManager.GetControlSurface(eSections.LeftFlap);
            // Each control surface is fetched once by its section and kept for the model's
            // lifetime.
            rudderSurface = aircraft.ControlSurfaceManager.GetControlSurface(eSections.Rudder);
            spoilersSurface = aircraft.ControlSurfaceManager.GetControlSurface(eSections.Spoilers);
            leftAileronSurface = aircraft.ControlSurfaceManager.GetControlSurface(eSections.LeftAileron);
            rightAileronSurface = aircraft.ControlSurfaceManager.GetControlSurface(eSections.RightAileron);
            elevatorSurface = aircraft.ControlSurfaceManager.GetControlSurface(eSections.Elevator);

        }

        /// <summary>
        /// Returns the text after the last '/': "group/mesh" gives "mesh", and a name without '/'
        /// is returned unchanged.
        /// </summary>
        protected string GetObjectName(string p)
        {
            int last = p.LastIndexOf("/");
            if (last != -1)
            {
                return p.Substring(last + 1);
            }

            return p;
        }

        /// <summary>
        /// Registers an AircraftLight for every placeholder mesh the livery does not hide. The
        /// light type comes from substrings of the mesh name and from markers in the
        /// configuration's full name. The list is then sorted by type and by lowercased name.
        /// </summary>
        private void SetupEffects(AircraftBase aircraft)
        {
            var meshNames = SceneryModelManager.GetMeshNames(SceneryManagerModelID);

            foreach (var mesh in meshNames)
            {
                // Null or empty mesh names are skipped.
                if (!string.IsNullOrEmpty(mesh))
                {
                    //Placeholder prefix is a special placeholder object
                    if (mesh.ToLower().Contains("placeholder"))
                    {
                        //Is this mesh hidden by livery?
                        bool hidden = false;
                        // Only names containing '/' can be hidden. Such a mesh stays visible if it
                        // starts with any visible group and is hidden otherwise. For example, with
                        // groups A and B, "B/placeholder_strobe" is kept and
                        // "C/placeholder_strobe" is hidden. Names without '/', or a livery with no
                        // groups, are never hidden.
                        if (CurrentLivery.VisibleGroups != null)
                        {
                            for (int i = 0; i < CurrentLivery.VisibleGroups.Length; i++)
                            {
                                var group = CurrentLivery.VisibleGroups[i];
                                if (mesh.Contains("/"))
                                {
                                    if (!mesh.StartsWith(group))
                                        hidden = true;
                                    else { hidden = false; break; }
                                }
                            }
                        }

                        if (!hidden)
                        {
                            //Process 
                            var index = SceneryModelManager.GetBoneIndex(SceneryManagerModelID, mesh);

                            // These substring tests are case-sensitive, unlike the lowercased
                            // placeholder test above. The order matters: "tailstrobe" is tested
                            // before "strobe" because every tail strobe name also contains
                            // "strobe".
                            if (mesh.Contains("beacon"))
                            {
                                // The first type marker found in FullName decides the beacon type.
                                // A name matching none of them gets FastBeacon.
                                if (Configuration.FullName.Contains("787"))
                                    AddAircraftLight(AircraftLightingType.LEDBeacon, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("737"))
                                    AddAircraftLight(AircraftLightingType.Boeing737NGBeacon, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("A350"))
                                    AddAircraftLight(AircraftLightingType.A350Beacon, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("A330"))
                                    AddAircraftLight(AircraftLightingType.A330Beacon, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("777"))
                                    AddAircraftLight(AircraftLightingType.Boeing777Beacon, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("757"))
                                    AddAircraftLight(AircraftLightingType.Boeing757Beacon, index, mesh, aircraft);
                                else AddAircraftLight(AircraftLightingType.FastBeacon, index, mesh, aircraft);
                            }
                            else if (mesh.Contains("tailstrobe"))
                            {
                                // A tail strobe whose FullName matches none of the markers reuses
                                // the type of the first branch.
                                if (Configuration.FullName.Contains("737"))
                                    AddAircraftLight(AircraftLightingType.Boeing737NGTailStrobe, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("A350"))
                                    AddAircraftLight(AircraftLightingType.A350TailStrobe, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("A330"))
                                    AddAircraftLight(AircraftLightingType.A330TailStrobe, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("777"))
                                    AddAircraftLight(AircraftLightingType.Boeing777Strobe, index, mesh, aircraft);
                                else AddAircraftLight(AircraftLightingType.Boeing737NGTailStrobe, index, mesh, aircraft);
                            }
                            else if (mesh.Contains("strobe"))
                            {
                                // Same marker order as the beacon chain. A name matching none of
                                // them gets the generic Strobe type.
                                if (Configuration.FullName.Contains("787"))
                                    AddAircraftLight(AircraftLightingType.LEDStrobe, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("737"))
                                    AddAircraftLight(AircraftLightingType.Boeing737NGStrobe, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("A350"))
                                    AddAircraftLight(AircraftLightingType.A350Strobe, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("A330"))
                                    AddAircraftLight(AircraftLightingType.A330Strobe, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("777"))
                                    AddAircraftLight(AircraftLightingType.Boeing777Strobe, index, mesh, aircraft);
                                else if (Configuration.FullName.Contains("757"))
                                    AddAircraftLight(AircraftLightingType.Boeing757Strobe, index, mesh, aircraft);
                                else AddAircraftLight(AircraftLightingType.Strobe, index, mesh, aircraft);
                            }
                            else if (mesh.Contains("landinglight"))
                            {
                                AddAircraftLight(AircraftLightingType.LandingLight, index, mesh, aircraft);
                            }
                            //This is kind of deprecated, but we have it there because some old aircraft code uses it. 
                            else if (mesh.Contains("navlight"))
                            {
                                // Navigation lights are sided by "left" or "right" in the mesh
                                // name. Any other navlight becomes the aft light.
                                if (mesh.Contains("left"))
                                    AddAircraftLight(AircraftLightingType.NavLightLeft, index, mesh, aircraft);
                                else if (mesh.Contains("right"))
                                    AddAircraftLight(AircraftLightingType.NavLightRight, index, mesh, aircraft);
                                else AddAircraftLight(AircraftLightingType.NavLightAft, index, mesh, aircraft);
                            }
                        }
                    }
                }
            }


            //Sort the lights
            aircraftLights = aircraftLights.OrderBy(x => x.Type).ThenBy(x => x.Name).ToList();

        }

        private void AddAircraftLight(AircraftLightingType type, int boneIndex, string name, AircraftBase aircraft)
        {
            // boneIndex comes straight from GetBoneIndex and is passed on as is, including -1 when
            // no bone has that name.
            var light = new AircraftLight(aircraft, type, SceneryManagerObjectID, SceneryManagerModelID, boneIndex);
            // Names are stored lowercased. The final sort in SetupEffects orders by this
            // lowercased name within each light type.
            light.Name = name.ToLower();
            aircraftLights.Add(light);
        }

        /// <summary>
        /// Smoothed flex ratios for the user aircraft's two wings, kept between frames.
        /// currentRightRatio comes from the first wing and drives slot 13; currentLeftRatio comes
        /// from the second wing and drives slot 14.
        /// </summary>
        float currentRightRatio = 0;
        float currentLeftRatio = 0;
        //Update turbulence
        Perlin turbulencePerlin = new Perlin();

        /// <summary>
        /// Updates the wing flex
        /// </summary>
        public void UpdateWingFlex(float dt)
        {
            // User aircraft flex from the actual lift of the first two wings. All other aircraft
            // fall through to a synthetic, turbulence-driven flex further down.
            if (aircraft is UserAircraft)
            {
                var userAircraft = aircraft as UserAircraft;
                // With fewer than two wings the flex animations are not touched at all.
                if (userAircraft.Wings.Length < 2)
                {
                    return;
                }

                //Get the lift. 
                var lift = userAircraft.Wings[0].TotalLift;
                var lift2 = userAircraft.Wings[1].TotalLift;

                // Target ratio = lift * 0.065 * WingFlexMultiplier / (MaxTakeoffWeight * 0.5). For
                // example, lift 500000, multiplier 1 and weight 100000 give 32500 / 50000 = 0.65.
                // This branch uses a local ratio and leaves the cached flexRatio field alone.
                float w = Configuration.MaxTakeoffWeight;
                float factor = 0.065f;
                float q = w;

                //Calculate flex ratio. 
                float flexRatio = (float)((lift * factor * userAircraft.Wings[0].WingDefinition.WingFlexMultiplier) / (q * 0.5f));

                // Moves a fixed share of the gap each frame: (target - current) * 0.99 * dt * 5.
                // At dt = 0.02 that is 9.9% of the gap, so from 0 toward 0.65 the value becomes
                // 0.0644. Above dt of about 0.2 the step is larger than the gap and overshoots.
                currentRightRatio += ((flexRatio - currentRightRatio) * (float)(0.99f) * dt) * 5;

                // A zero MaxTakeoffWeight with zero lift gives 0/0 = NaN. Resetting to 0 keeps the
                // animation input finite.
                if (float.IsNaN(currentRightRatio))
                {
                    currentRightRatio = 0;
                }
               
                int steps = 512;

                // Quantized to 1/512: 0.6435 * 512 = 329.47, which rounds to 329, giving 329/512 ≈
                // 0.6426.
                SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, modelAnimations[13].animationID, (float)Math.Round(currentRightRatio * steps) / steps, false, 0.001f);

                // The second wing uses the same 0.065 factor and the same weight, but its own lift
                // and multiplier.
                flexRatio = (float)((lift2 * factor * userAircraft.Wings[1].WingDefinition.WingFlexMultiplier) / (q * 0.5f));

                currentLeftRatio += ((flexRatio - currentLeftRatio) * (float)(0.99f) * dt) * 5;

                if (float.IsNaN(currentLeftRatio))
                {
                    currentLeftRatio = 0;
                }
               
                SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, modelAnimations[14].animationID, (float)Math.Round(currentLeftRatio * steps) / steps, false, 0.001f);

                return;
            }

            // -1 marks the first call, and the cache then starts at 1. An aircraft first seen in
            // the air therefore shows full flex at once, and one first seen on the ground decays
            // from 1.
            if (flexRatio == -1)
            {
                lastGroundState = aircraft.State.IsOnGround;
                flexRatio = 1;

            }


            //Animate the wings
            if (!aircraft.State.IsOnGround)
            {
                // In the air the flex ratio rises by 0.5 per second up to 1. On the ground it
                // falls by 0.2 per second down to 0.
                flexRatio += dt * 0.5f;
                if (flexRatio > 1)
                {
                    flexRatio = 1;
                }

                // The noise frequency and persistence are set again every frame before sampling.
                turbulencePerlin.Frequency = 0.015;
                turbulencePerlin.Persistence = 0.25;

                float turbFactor = InfiniteRunwayCore.Instance.CurrentSituation.Weather.TurbulenceFactor;

                // The weather TurbulenceFactor is scaled by 2.4. It sets both how fast the noise
                // coordinate advances and how strongly the noise moves the wings.
                turbFactor = turbFactor * 2.4f;

                turbulenceValue += (dt) * 35f * turbFactor;

                // Each wing value is 0.6 plus noise * 0.5 * turbFactor, times the flex ratio. For
                // example, noise 0.2 with TurbulenceFactor 0.5 (turbFactor 1.2) and flexRatio 1
                // gives 0.6 + 0.2*0.5*1.2 = 0.72. The second wing samples 5 units further along
                // the noise, so the two wings move differently.
                var v1 = (0.6 + turbulencePerlin.GetValue(turbulenceValue, turbulenceValue, turbulenceValue) * 0.5 * turbFactor) * flexRatio;
                var v2 = (0.6 + turbulencePerlin.GetValue(turbulenceValue + 5, turbulenceValue + 5, turbulenceValue + 5) * 0.5 * turbFactor) * flexRatio;

                // Both wings use the multiplier of the first wing definition.
                v1 *= aircraft.Configuration.WingDefinitions[0].WingFlexMultiplier;
                v2 *= aircraft.Configuration.WingDefinitions[0].WingFlexMultiplier;

                //Set the animation position 
                float steps = 25.0f;
                // Coarser steps at lower detail: LOD 0 uses 100, LOD 1 uses 50, others use 10, so
                // the starting 25 is always replaced. For example, 0.72 at LOD 2 becomes
                // round(7.2)/10 = 0.7.
                if (LODIndex == 0)
                {
                    steps = 100;
                }
                else if (LODIndex == 1)
                {
                    steps = 50;
                }
                else steps = 10.0f;

                //User is not effected by steps
                if (aircraft.IsUserAircraft)
                {
                    steps = 512;
                }

                // Slot 13 takes the first noise sample and slot 14 the second.
                SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, modelAnimations[13].animationID, (float)Math.Round((float)v1 * steps) / steps, false, 0.001f);
                SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, modelAnimations[14].animationID, (float)Math.Round((float)v2 * steps) / steps, false, 0.001f);
            }
            else
            {
                flexRatio -= dt * 0.2f;
                if (flexRatio < 0)
                {
                    flexRatio = 0;

                }

                // On the ground both wing animations run back to 0 over time instead of snapping.
                SceneryModelManager.PlayTo(SceneryManagerModelID, modelAnimations[13].animationID, 0);
                SceneryModelManager.PlayTo(SceneryManagerModelID, modelAnimations[14].animationID, 0);
            }

        }

        /// <summary>
        /// Updates the landing gear
        /// </summary>
        /// <param name="aircraft"></param>
        public void UpdateLandingGearAnimation(AircraftBase aircraft)
        {
            // Slot 5 targets by default: Down and MovingDown go to 1.0, Up and MovingUp go to 0.0.
            // With UnifiedWheelModel the two values swap.
            float extended = 0.0f;
            float retracted = 1.0f;

            if (aircraft.Configuration.UnifiedWheelModel)
            {
                retracted = 0.0f;
                extended = 1.0f;
            }

            //Update gear state
            if (aircraft.State.GearState == Core.GearState.Down && Configuration.HasAnimatedLandingGear)
            {
                // The steady Down state snaps to its end value, while MovingDown plays toward it
                // over time. Both need HasAnimatedLandingGear.
                SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, modelAnimations[5].animationID, retracted, false, 0.001f);
            }

            if (aircraft.State.GearState == Core.GearState.MovingDown && Configuration.HasAnimatedLandingGear)
            {
                SceneryModelManager.PlayTo(SceneryManagerModelID, modelAnimations[5].animationID, retracted);
            }

            // Up and MovingUp mirror the down case: MovingUp plays toward the value over time and
            // Up snaps to it.
            if (aircraft.State.GearState == Core.GearState.MovingUp || aircraft.State.GearState == Core.GearState.Up)
            {
                if (Configuration.HasAnimatedLandingGear)
                {
                    if (aircraft.State.GearState == Core.GearState.MovingUp)
                    {
                        SceneryModelManager.PlayTo(SceneryManagerModelID, modelAnimations[5].animationID, extended);
                    }
                    else
                    {
                        SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, modelAnimations[5].animationID, extended, false, 0.001f);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the wheel animation
        /// </summary>
        /// <param name="animationIndex"></param>
        /// <param name="v"></param>
        internal void UpdateWheelAnimation(int animationIndex, float dt, float v)
        {
            //Ignore animation if not visible
            if (aircraft.State.ScreenCoverageCm < 20 && aircraft.State.DistanceFromCamera > Configuration.BoundingRadius) return;

            // The visibility test above skips only when the aircraft is both under 20 cm of screen
            // coverage and farther than its bounding radius. An index beyond the wheel animations
            // is ignored.
            if (animationIndex < wheelModelAnimations.Length)
            {
                // Last argument passed to SetAnimationPercentage: 0.001 for the user aircraft,
                // 0.01 for others.
                var smooth = 0.001f;

                if (!aircraft.IsUserAircraft)
                {
                    smooth = 0.01f;
                }

                //These animations can change each frame and are not controlled by other events (such as lighting gauges, etc) on the model.
                //The shortest animation path scheme is safe to use here. 
                SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, wheelModelAnimations[animationIndex], v, false, smooth);
            }
        }

        /// <summary>
        /// Skipped under 3 cm of screen coverage, a lower cutoff than the wheel spin. An
        /// out-of-range index is ignored.
        /// </summary>
        internal void UpdateWheelSuspension(int animationIndex, float dt, float v)
        {
            //Ignore animation if not visible
            if (aircraft.State.ScreenCoverageCm < 3) return;

            // Only a user-controlled aircraft that is off the ground passes true for the
            // shortest-path flag. All other cases pass false.
            if (animationIndex < suspensionModelAnimations.Length)
            {
                //Do the suspensions support the shortest animation path scheme? 
                bool shortestCalc = false; 

                //Only for user aircraft that are flying
                if (aircraft.UserControlled && !aircraft.State.IsOnGround)
                {
                    shortestCalc = true; 
                }

                SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, suspensionModelAnimations[animationIndex], v,shortestCalc, 0.001f);
            }
        }

        /// <summary>
        /// Set the steering angle
        /// </summary>
        /// <param name="v"></param>
        internal void UpdateWheelSteering(float v)
        {
            // Maps steering input from -1..1 to 0..1, then quantizes. The user aircraft at LOD 0
            // or 1 gets 75 steps, everything else 20. For example, v = 0.3 gives 0.65, which is
            // round(48.75) = 49, so 49/75 ≈ 0.653; with 20 steps it is 13/20 = 0.65. Only the
            // first wheel's steering animation is driven, so steeringModelAnimations must have at
            // least one entry.
            float percent = 0;

            //We don't animate the wheel for other aircraft at close range
            if (LODIndex <= 1 && aircraft is UserAircraft)
            {
                percent = (float)Math.Round(((v + 1) / 2.0f) * 75) / 75.0f;
            }
            else
            {
                percent = (float)Math.Round(((v + 1) / 2.0f) * 20) / 20.0f;
            }

            SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, steeringModelAnimations[0], percent, false, 0.001f);
        }

        /// <summary>
        /// Builds a skeleton from the model, and a rigid player if the model tag has a clip named
        /// "Take 001". When a player exists, it fills the animation array indexed by AnimationType.
        /// Everything is returned through ref parameters, so values the caller already holds are
        /// kept when no clip is found.
        /// </summary>
        protected void InitializeAnimations(Microsoft.Xna.Framework.Graphics.Model model, ref ModelAnimationClip clip, ref RigidAnimationPlayer player, ref Skeleton skeleton, ref AircraftAnimation[] animations)
        {
            ModelData tag = model.Tag as ModelData;

            // The skeleton is always built. A model without ModelData as its tag gets a null bind
            // pose.
            skeleton = new Skeleton(model, tag?.BindPose, Skeleton.Flags.DefaultFlags | Skeleton.Flags.KeepFrameTransforms);

            //Search the animations for a default mode
            if (tag?.ModelAnimationClips != null && tag.ModelAnimationClips.ContainsKey("Take 001"))
            {
                clip = tag.ModelAnimationClips["Take 001"];
                // The player interpolates when the configuration is interpolated or uses a unified
                // model. It starts on the default clip straight away.
                player = new RigidAnimationPlayer(model, skeleton, Configuration.IsInterpolated || Configuration.UnifiedModel);
                player.StartClip(clip);
            }

            if (player != null)
            {
                // Length is one more than the largest AnimationType value used, or 0 with no
                // definitions. For example, types 2 and 7 give length 8, leaving every other slot
                // null.
                animations = new AircraftAnimation[Configuration.AnimationDefinitions.Select(d => (int)d.AnimationType + 1).DefaultIfEmpty(0).Max()];

                //Construct the model animations
                foreach (var def in Configuration.AnimationDefinitions)
                {
                    // The array is sized by the largest AnimationType value used and indexed by
                    // that value.
                    animations[(int)def.AnimationType] = new AircraftAnimation()
                    {
                        Animation = new Graphics.AnimationBundle(player, def.Nodes),
                        Definition = def
                    };

                    // Each bundle keeps the time multiplier of its own definition.
                    animations[(int)def.AnimationType].Animation.TimeMultiplier = def.TimeMultiplier;
                }
            }
        }
        /// <summary>
        /// Reads the current and next replay key frames. When the current frame has property 0, or
        /// property 1 on a model with a virtual cockpit, the next frame must also contain that key.
        /// In both frames the value must be a float array, or the cast fails.
        /// </summary>
        internal void UpdateReplayAnimations(float dt, AircraftBase aircraftBase)
        {
            var replayFrame = InfiniteRunwayCore.Instance.ReplayManager.CurrentKeyFrame;
            var nextFrame = InfiniteRunwayCore.Instance.ReplayManager.NextKeyFrame;

            //Update fuel values
            if (replayFrame.Properties.ContainsKey(0))
            {
                var currentvalues = (float[])replayFrame.Properties[0];
                var nextValues = (float[])nextFrame.Properties[0];
            }
      
            //Animate the virtual cockpit
            if (Configuration.HasVirtualCockpit)
            {
                if (replayFrame.Properties.ContainsKey(1))
                {
                    var frame = (float[])replayFrame.Properties[1];
                    var next = (float[])nextFrame.Properties[1];
                }

            }
        }
        /// <summary>
        /// Gets the animation progress of the given animation type
        /// </summary>
        /// <param name="animation"></param>
        /// <returns></returns>
        internal float GetAnimationProgress(AnimationType animation)
        {
            // Linear scan that returns the live percentage of the first slot whose type matches.
            // It returns 0 when no slot matches.
            for (int i = 0; i < modelAnimations.Length; i++)
            {
                var animationDef = modelAnimations[i];
                if (animationDef.animationType == animation)
                {
                    return SceneryModelManager.GetAnimationPercentage(SceneryManagerModelID, animationDef.animationID);
                }
            }
            return 0;
        }

        /// <summary>
        /// Applies the reverse thrust value
        /// </summary>
        /// <param name="v"></param>
        internal void SetReverseState(float v)
        {
            // Plays the Reverse slot toward v over time instead of snapping. The slot is found
            // directly by the type's integer value.
            SceneryModelManager.PlayTo(SceneryManagerModelID, modelAnimations[(int)AnimationType.Reverse].animationID, v);
        }

        /// <summary>
        /// Needs Load first, because it reads meshes and materials through the model ID. It
        /// collects every mesh with a valid emissive texture and makes sure some Lighting gauge
        /// covers those meshes. It then resolves state handles, binds lighting bones at LOD 0 and
        /// creates Animation gauges in the slot for the current LODIndex.
        /// </summary>
        public void CreateCockpitAnimations()
        {
            if (Configuration.CockpitUIItems != null)
            {
                var gauges = Configuration.CockpitUIItems.ToList();
                // Records whether the configuration already has any Lighting gauge. That decides
                // between creating a new gauge and extending the existing ones.
                bool hasLighting = false;

                if (Configuration.CockpitUIItems != null)
                {
                    foreach (var gauge in Configuration.CockpitUIItems)
                    {
                        if (gauge.BindingType == BindingType.Lighting)
                            hasLighting = true;
                    }
                }

                List<string> emissiveObjects = new List<string>();

                var meshNames = SceneryModelManager.GetMeshNames(SceneryManagerModelID);
                foreach (var mesh in meshNames)
                {
                    var index = SceneryModelManager.GetBoneIndex(SceneryManagerModelID, mesh);

                    int count = SceneryModelManager.GetPartsCount(SceneryManagerModelID, index);

                    // A mesh is added once for each of its parts that has a valid emissive handle.
                    for (int i = 0; i < count; i++)
                    {
                        var mat = SceneryModelManager.GetMaterial(SceneryManagerModelID, index, i);

                        if (GraphicsResource.IsValidResourceHandle(mat.Emissive))
                        {
                            emissiveObjects.Add(mesh);
                        }
                    }
                }


                //Do this only for legacy cockpits
                if (!hasLighting)
                {
                    // Without a Lighting gauge, one is created over all emissive meshes, bound to
                    // the master switch voltage with range 0 to 1. The configuration array is
                    // replaced so the setup loop below includes it.
                    gauges.Add(new CockpitUIItem()
                    {
                        BindingType = BindingType.Lighting,
                        MaxValue = 1.0f,
                        MinValue = 0.0f,
                        NodeNames = emissiveObjects.ToArray(),
                        BindingName = @"systems/electrical_switch/master_switch/voltage"
                    });

                    Configuration.CockpitUIItems = gauges.ToArray();
                }
                //Select nodes that match the submeshes 
                else
                {


                    // Each emissive mesh that no Lighting gauge lists yet is appended to a
                    // Lighting gauge. found stays true only when no Lighting gauge names it.
                    // Because NodeNames is written back before the next gauge is checked, a
                    // missing mesh goes to the first Lighting gauge only.
                    foreach (var gauge in gauges)
                    {
                        if (gauge.BindingType == BindingType.Lighting)
                        {
                            List<string> namesList = new List<string>(gauge.NodeNames ?? new string[0]);

                            //Check list for each mesh name for duplicates. Add if missing.
                            foreach (var name in emissiveObjects)
                            {
                                bool found = true;

                                foreach (var g in gauges)
                                {
                                    if (g.BindingType == BindingType.Lighting && g.NodeNames != null)
                                    {
                                        foreach (var v in g.NodeNames)
                                        {
                                            //Already added
                                            if (string.Compare(v, name) == 0)
                                            {
                                                found = false;
                                            }
                                        }
                                    }
                                }

                                if (found)
                                {
                                    namesList.Add(name);
                                }
                            }

                            gauge.NodeNames = namesList.ToArray();
                        }
                    }
                }

                //Create animations for gauges 
                foreach (var gauge in Configuration.CockpitUIItems)
                {
                    // State-handle gauges resolve their handle from the aircraft's state path plus
                    // the binding name. Without a state path the handle is left unchanged.
                    if (gauge.Binding == AnimationBinding.StateHandle)
                    {
                        if(aircraft.AircraftStatePath != null)
                        {
                            gauge.StateHandle = StateManager.GetHandle(aircraft.AircraftStatePath + gauge.BindingName);
                        }
                       
                    }

                    AircraftAnimation animation = new AircraftAnimation();

                    // A zero InterpolationSpeed becomes 5. Any other value, including a negative
                    // one, is kept.
                    if (gauge.InterpolationSpeed == 0)
                    {
                        gauge.InterpolationSpeed = 5f;
                    }



                    // Lighting gauges bind bones only at LOD 0, and each bone found is appended to
                    // BoneIndices. UpdateGauge later switches the emission of those bones'
                    // materials.
                    if ((gauge.BindingType == BindingType.Lighting) && LODIndex == 0)
                    {
                        foreach (var node in gauge.NodeNames)
                        {
                            int b = SceneryModelManager.GetBoneIndex(SceneryManagerModelID, node);

                            if (b != -1)
                            {
                                if (gauge.BoneIndices == null)
                                {
                                    gauge.BoneIndices = new List<int>();
                                }

                                gauge.BoneIndices.Add(b);

                                // GetMaterial returns a reference, so the write below changes the
                                // manager's stored material itself.
                                ref var _mat = ref SceneryModelManager.GetMaterial(SceneryManagerModelID, b);

                                //Initialize with manual emissive, dont allow emissive without voltage
                                _mat.ManualEmissive = 1;
                            }
                        }
                    }
                    else if (gauge.BindingType == BindingType.Animation)
                    {
                  
                        //Version 1 cockpit
                        if (gauge.NodeNames != null)
                        {
                            // AnimationIndex must already exist with room for the current
                            // LODIndex. The animation is named after the gauge.
                            gauge.AnimationIndex[LODIndex] = SceneryModelManager.CreateAnimation(SceneryManagerModelID, gauge.NodeNames, 1, gauge.Name);
                        }
                        else
                        {
                            // -1 tells UpdateGauge to skip moving this gauge's animation.
                            gauge.AnimationIndex[LODIndex] = -1;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Updates a specific gauge, based on current aircraft values
        /// </summary>
        /// <param name="gauge"></param>
        private void UpdateGauge(float dt, CockpitUIItem gauge)
        {
            //Get input value
            if (aircraft.UpdateGauges && aircraft.Systems != null)
            {
                // First phase: gauges bound to aircraft systems or state set TargetValue, but only
                // while the aircraft updates gauges and has systems. A binding without a case
                // keeps its previous TargetValue.
                switch (gauge.Binding)
                {
                    case AnimationBinding.Airspeed:
                        // Low speeds are damped: below 10 kt the reading is 0; from 10 to 20 kt it
                        // is kts*(kts/20)^4; from 20 kt up it is the raw speed. For example, 15 kt
                        // gives 15*0.75^4 ≈ 4.75, and the curve meets the raw value at 20.
                        if (aircraft.State.IndicatedAirspeedKts < 10)
                        {
                            gauge.TargetValue = 0;
                        }
                        else if (aircraft.State.IndicatedAirspeedKts < 20)
                        {
                            float factor = (float)aircraft.State.IndicatedAirspeedKts / 20.0f;
                            gauge.TargetValue = (float)aircraft.State.IndicatedAirspeedKts * factor * factor * factor * factor;
                        }
                        else gauge.TargetValue = (float)aircraft.State.IndicatedAirspeedKts;

                        break;
                    case AnimationBinding.FuelLevel:

                        // Reads the tank selected by SystemIndex. With no fuel tanks the previous
                        // value is kept.
                        if (aircraft.Systems.FuelTanks == null) break;
                        gauge.TargetValue = (float)aircraft.Systems.FuelTanks[(int)gauge.SystemIndex].Remaining;
                        break;
                    case AnimationBinding.Eng1N1:
                        // The first engine must be a GenericJetEngine. The Eng2 bindings need at
                        // least two engines.
                        gauge.TargetValue = (float)((GenericJetEngine)(aircraft.Systems.Engines[0])).N1;
                        break;
                    case AnimationBinding.Eng2N1:
                        gauge.TargetValue = (float)((GenericJetEngine)(aircraft.Systems.Engines[1])).N1;
                        break;
                    case AnimationBinding.GForces:
                        gauge.TargetValue = (float)aircraft.State.GForce;
                        break;
                    case AnimationBinding.MagHeading:
                        // Reversed fraction of a full circle: 90 degrees gives 1 - 0.25 = 0.75.
                        gauge.TargetValue = 1.0f - (float)(aircraft.State.HeadingMagnetic / 360.0f);
                        break;
                    case AnimationBinding.Eng1FuelFlow:
                        gauge.TargetValue = aircraft.Systems.Engines[0].FuelFlow;
                        break;
                    case AnimationBinding.Eng2FuelFlow:
                        gauge.TargetValue = aircraft.Systems.Engines[1].FuelFlow;
                        break;
                    case AnimationBinding.Eng1OilPressure:
                        gauge.TargetValue = (float)aircraft.Systems.Engines[0].OilPressure;
                        break;
                    case AnimationBinding.Eng2OilPressure:
                        gauge.TargetValue = (float)aircraft.Systems.Engines[1].OilPressure;
                        break;
                    case AnimationBinding.Eng1OilTemperature:
                        gauge.TargetValue = (float)aircraft.Systems.Engines[0].OilTemperature;
                        break;
                    case AnimationBinding.Eng2OilTemperature:
                        gauge.TargetValue = (float)aircraft.Systems.Engines[1].OilTemperature;
                        break;
                    case AnimationBinding.VerticalSpeed:
                        // Vertical speed is converted from meters per second to feet per minute.
                        gauge.TargetValue = (float)FlightSimUtils.ConvertMetersPerSecToFeetPerMinutes(aircraft.State.VerticalSpeed);
                        break;
                    case AnimationBinding.AltitudeMSL:
                        gauge.TargetValue = (float)aircraft.State.AltitudeMSL;
                        break;
                    case AnimationBinding.MaxGForces:
                        gauge.TargetValue = (float)aircraft.State.MaxGForce;
                        break;
                    case AnimationBinding.MinGForces:
                        gauge.TargetValue = (float)aircraft.State.MinGForce;
                        break;
                    case AnimationBinding.Pitch:
                        gauge.TargetValue = (float)aircraft.State.Pitch;
                        break;
                    case AnimationBinding.Bank:
                        gauge.TargetValue = (float)aircraft.State.Bank;
                        break;
                    case AnimationBinding.TotalFuelQuantity:
                        gauge.TargetValue = (float)aircraft.State.FuelRemaining;
                        break;
                    case AnimationBinding.FlapsAngle:
                        // FlapsIndex must be a valid index into FlapsConfiguration.
                        gauge.TargetValue = (float)aircraft.Configuration.FlapsConfiguration[aircraft.FlapsIndex].FlapsAngle;
                        break;
                    case AnimationBinding.ILSLocalizer:

                        // Every update forces interpolation at speed 5 for this gauge, overriding
                        // its configuration. Without a glide path the needle goes to 90.
                        gauge.Interpolate = true;
                        gauge.InterpolationSpeed = 5;

                        var gp = AirportManager.CurrentGlidePath;
                        if (gp != null)
                        {
                            gauge.TargetValue = (float)gp.HorizontalAngle;
                        }
                        else gauge.TargetValue = 90.0f;

                        break;
                    case AnimationBinding.ILSGlideslope:
                        // Without a glide path the target is 90, as for the localizer.
                        var gp2 = AirportManager.CurrentGlidePath;
                        if (gp2 != null)
                        {
                            gauge.TargetValue = (float)gp2.VerticalAngle;
                        }
                        else gauge.TargetValue = 90.0f;

                        break;
                    case AnimationBinding.Nav1Distance:
                        // Without a glide path, distance and course fall back to 0.
                        var gp3 = AirportManager.CurrentGlidePath;
                        if (gp3 != null)
                        {
                            gauge.TargetValue = (float)gp3.Distance;
                        }
                        else gauge.TargetValue = 0;
                        break;
                    case AnimationBinding.Nav1Course:
                        var gp4 = AirportManager.CurrentGlidePath;
                        if (gp4 != null)
                        {
                            // The glide path heading is converted from true to magnetic.
                            gauge.TargetValue = (float)FlightSimUtils.ConvertTrueToMagneticHeading(gp4.Heading);
                        }
                        else gauge.TargetValue = 0;

                        break;

                    case AnimationBinding.MaxAirspeed:
                        gauge.TargetValue = (float)aircraft.State.MaxIndicatedAirspeedKts;
                        break;
                    case AnimationBinding.SlipAngle:
                        gauge.TargetValue = (float)aircraft.State.SideForce;
                        break;
                    case AnimationBinding.StateHandle:

                        // An invalid handle, or an unknown value type, leaves TargetValue
                        // unchanged. bool gives 1 or 0, and double, float, int and long are
                        // converted to float.
                        if (gauge.StateHandle != StateHandle.Invalid)
                        {
                            var value_type = StateManager.GetValueType(gauge.StateHandle);

                            //Use exposure is determined by day/night weather conditions
                            byte use_exposure = (byte)(InfiniteRunwayCore.Instance.Atmosphere.DayLight ? 0 : 1);

                            // use_exposure above is 1 only when it is not daylight. It decides
                            // whether lit panels glow.
                            if (value_type != null)
                            {
                                if(value_type == typeof(bool))
                                {
                                    StateManager.GetValue(gauge.StateHandle, out bool value);
                                    gauge.TargetValue = value ? 1 : 0;
                                }
                                else if (value_type == typeof(double))
                                {
                                    StateManager.GetValue(gauge.StateHandle, out double value);
                                    gauge.TargetValue = (float)value;
                                }
                                else if (value_type == typeof(float))
                                {
                                    StateManager.GetValue(gauge.StateHandle, out float value);
                                    gauge.TargetValue = value;

                                    // Only float and int values drive material emission, and only
                                    // at LOD 0 with bound bones. Instrument parts always glow. A
                                    // value of 0 turns other parts off. Any other value lets them
                                    // glow only at night.
                                    if (gauge.BindingType == BindingType.Lighting && gauge.BoneIndices != null && LODIndex == 0)
                                    {
                                        foreach (var boneIndex in gauge.BoneIndices)
                                        {
                                            int partsCount = SceneryModelManager.GetPartsCount(SceneryManagerModelID, boneIndex);

                                            //Part count
                                            for (int i = 0; i < partsCount; i++) {
                                                ref var mat = ref SceneryModelManager.GetMaterial(SceneryManagerModelID, boneIndex, i);

                                                //Exclude aircraft that have instruments as part of the PBR glow map
                                                if (mat.Type == PartType.Instruments)
                                                {
                                                    mat.EnableEmissive = 1;
                                                    mat.ManualEmissive = 1;
                                                }
                                                //Based on day or night
                                                else if (value == 0)
                                                {
                                                    mat.EnableEmissive = 0;
                                                    mat.ManualEmissive = 1;
                                                }
                                                else
                                                {
                                                    mat.EnableEmissive = use_exposure;
                                                    mat.ManualEmissive = 1;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (value_type == typeof(int))
                                {
                                    StateManager.GetValue(gauge.StateHandle, out int value);
                                    gauge.TargetValue = value;

                                    if (gauge.BindingType == BindingType.Lighting && gauge.BoneIndices != null && LODIndex == 0)
                                    {
                                        foreach (var boneIndex in gauge.BoneIndices)
                                        {

                                            int partsCount = SceneryModelManager.GetPartsCount(SceneryManagerModelID, boneIndex);

                                            for (int i = 0; i < partsCount; i++)
                                            {


                                                ref var mat = ref SceneryModelManager.GetMaterial(SceneryManagerModelID, boneIndex, i);

                                                //Exclude aircraft that have instruments as part of the PBR glow map
                                                if (mat.Type == PartType.Instruments)
                                                {
                                                    mat.EnableEmissive = 1;
                                                    mat.ManualEmissive = 1;
                                                }
                                                //Based on day or night
                                                else if (value == 0)
                                                {
                                                    mat.EnableEmissive = 0;
                                                    mat.ManualEmissive = 1;
                                                }
                                                else
                                                {
                                                    mat.EnableEmissive = use_exposure;
                                                    mat.ManualEmissive = 1;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (value_type == typeof(long))
                                {
                                    StateManager.GetValue(gauge.StateHandle, out long value);
                                    gauge.TargetValue = value;
                                }
                                else if (value_type == typeof(string))
                                {
                                    //Not tested
                                    StateManager.GetValue(gauge.StateHandle, out string value);

                                    // The string is parsed as a decimal. Text that does not parse
                                    // leaves the previous TargetValue.
                                    if (decimal.TryParse(value, out decimal result))
                                    {
                                        gauge.TargetValue = (float)result;
                                    }
                                }
                            }
                        }

                       

                        break;
                }
            }


            // Second phase: these bindings read gear state, input axes, flaps and spoilers even
            // when the first phase was skipped.
            switch (gauge.Binding)
            {
                case AnimationBinding.LandingGear:

                    // 0 when the gear is down or moving down, 1 when up or moving up. Any other
                    // gear state keeps the previous value.
                    if (aircraft.State.GearState == GearState.Down || aircraft.State.GearState == GearState.MovingDown)
                    {
                        gauge.TargetValue = 0;
                    }
                    else if (aircraft.State.GearState == GearState.Up || aircraft.State.GearState == GearState.MovingUp)
                    {
                        gauge.TargetValue = 1;
                    }

                    break;

                case AnimationBinding.ElevatorAxisControl:

                    float ec = InputService.Instance.FlightCommands.PitchAxis.Value;

                    gauge.TargetValue = (float)ec;

                    break;

                case AnimationBinding.RollAxisControl:
                    float rc = InputService.Instance.FlightCommands.RollAxis.Value;
                    gauge.TargetValue = (float)rc;
                    break;

                case AnimationBinding.RudderAxisControl:
                    float rdc = InputService.Instance.FlightCommands.YawAxis.Value;
                    gauge.TargetValue = (float)rdc;
                    break;

                case AnimationBinding.Throttle:
                    float throttle = InputService.Instance.FlightCommands.ThrottleAxis.Value;
                    gauge.TargetValue = (float)throttle;
                    break;


                case AnimationBinding.Flaps:

                    //Sanitize index
                    if (aircraft.FlapsIndex < aircraft.Configuration.FlapsConfiguration.Length)
                    {

                        float t = aircraft.Configuration.FlapsConfiguration[aircraft.FlapsIndex].FlapsAngle;
                        gauge.TargetValue = (float)t;
                    }

                    break;
                case AnimationBinding.Spoilers:
                    // Spoiler command state becomes 0.5 for Flight, 1 for Auto and 0 otherwise.
                    float vt = 0;

                    //Lift dumping
                    if (aircraft.State.SpoilersCommandState == SpoilerCommandState.Flight)
                    {
                        vt = 0.5f;
                    }
                    else if (aircraft.State.SpoilersCommandState == SpoilerCommandState.Auto)
                    {
                        vt = 1f;
                    }

                    gauge.TargetValue = (float)vt;
                    break;
                case AnimationBinding.LeftSpoiler:
                    // Uses the surface's absolute angle. A missing surface leaves the previous
                    // value.
                    var spoilerSurface = aircraft.ControlSurfaceManager.GetControlSurface(eSections.LeftSpoilers);
                    if (spoilerSurface != null)
                    {
                        gauge.TargetValue = (float)spoilerSurface.AileronAngle;
                    }
                    break;
                case AnimationBinding.RightSpoiler:
                    spoilerSurface = aircraft.ControlSurfaceManager.GetControlSurface(eSections.RightSpoilers);
                    if (spoilerSurface != null)
                    {
                        gauge.TargetValue = (float)spoilerSurface.AileronAngle;
                    }
                    break;

                case AnimationBinding.RightSlats:
                    {
                        // Both slat bindings read the same slats angle. FlapsIndex is not
                        // range-checked here.
                        float value = Configuration.FlapsConfiguration[aircraft.FlapsIndex].SlatsAngle;
                        gauge.TargetValue = (float)value;
                        break;
                    }

                case AnimationBinding.LeftSlats:
                    {
                        float value = Configuration.FlapsConfiguration[aircraft.FlapsIndex].SlatsAngle;
                        gauge.TargetValue = (float)value;
                        break;
                    }
            }



            // TargetValue keeps the raw reading. The unit conversion and operation below change
            // only this copy, which feeds the animation.
            var valueInTable = gauge.TargetValue;

            // Miles, nautical miles and pounds are converted from meter and kilogram sources.
            // Direct, meters and feet pass through unchanged.
            switch (gauge.Units)
            {

                case DisplayUnits.Miles:

                    valueInTable = FlightSimUtils.ConvertMetersToMiles(valueInTable);
                    break;


                case DisplayUnits.NauticalMiles:
                    valueInTable = FlightSimUtils.ConvertMetersToNauticalMiles(valueInTable);
                    break;

                case DisplayUnits.Pounds:
                    valueInTable = (float)FlightSimUtils.ConvertKgsToLbs(valueInTable);
                    break;

                case DisplayUnits.Direct:
                    break;

                case DisplayUnits.Meters:
                    break;

                case DisplayUnits.Feet:
                    break;


            }

            //Apply operations
            if (gauge.BindingOperation == BindingOperation.Modulo)
            {
                // Operations use OperationValue. For example, Modulo 1000 on 12345 gives 345.
                // Dividing by 0 gives infinity or NaN in float rather than an exception.
                valueInTable %= gauge.OperationValue;
            }

            else if (gauge.BindingOperation == BindingOperation.Divide)
            {
                valueInTable /= gauge.OperationValue;
            }
            else if (gauge.BindingOperation == BindingOperation.Multiply)
            {
                valueInTable *= gauge.OperationValue;
            }
            else if (gauge.BindingOperation == BindingOperation.Add)
            {
                valueInTable += gauge.OperationValue;
            }

            //Update gauge
            if (gauge.BindingType == BindingType.Animation)
            {
                // Created on demand with 6 entries, one per LOD index.
                if (gauge.AnimationIndex == null)
                {
                    gauge.AnimationIndex = new int[6];
                }

                if (gauge.AnimationIndex[LODIndex] != -1)
                {
                    //Use shortest animation path method for faster convergence
                    bool shortest = false;
                    float result = 0;

                    // The animation's current percentage is the starting point for the
                    // interpolation below.
                    var currentValue = SceneryModelManager.GetAnimationPercentage(SceneryManagerModelID, gauge.AnimationIndex[LODIndex]);

                    if (gauge.AnimValues != null)
                    {
                        // A gauge with AnimValues maps its value through the lookup table instead
                        // of the min-max range.
                        result = GetValue(gauge, valueInTable);
                    }
                    else
                    {
                        //Direct in range mapping, remapping from minvalue maxvalue, to 0-1
                        float range = gauge.MaxValue - gauge.MinValue;
                        // Linear mapping into 0..1. For example, Min 0, Max 200 and value 150 give
                        // 0.75. Values outside the range give results below 0 or above 1, and
                        // equal Min and Max divide by zero.
                        result = (valueInTable - gauge.MinValue) / range;

                        if (gauge.IsReel)
                        {
                            //Use shortest animation path method for faster convergence
                            if (Math.Abs(result - currentValue) > 0.5f)
                            {
                                // A reel whose target and current percentages differ by more than
                                // half a turn is shifted up one turn. For example, current 0.9
                                // with target 0.1 becomes 1.9 before interpolation.
                                currentValue = 1 + currentValue;
                            }
                        }

                    }

                    //Interpolate the result
                    if (gauge.Interpolate && dt > 0)
                    {
                        // A zero target within 0.01 snaps straight to 0, so the needle does not
                        // crawl there.
                        if (Math.Abs(result - currentValue) < 0.01f && result == 0)
                        {
                            currentValue = Math.Min(1, result);
                        }
                        else
                        {
                            // A very low interpolation speed, 0.1 or less, also switches on the
                            // shortest-path flag.
                            if (gauge.InterpolationSpeed <= 0.1f)
                            {
                                shortest = true;
                            }

                            //We enable this behavior only when interpolation is specified
                            if (currentValue < result)
                            {
                                // Rising: moves by (target - current)*dt*speed, never past the
                                // target and never below 0. For example, 0.2 toward 0.6 with dt
                                // 0.02 and speed 5 gives 0.24.
                                currentValue = Math.Min(result, Math.Max(0, currentValue + (result - currentValue) * dt * gauge.InterpolationSpeed));
                            }
                            else
                            {
                                // Falling: the same step, never below the target and never above
                                // 1.
                                currentValue = Math.Min(1, Math.Max(result, currentValue + (result - currentValue) * dt * gauge.InterpolationSpeed));
                            }
                        }
                    }
                    else
                    {
                        // With interpolation off, or dt of 0 or less as Activated passes, the
                        // value jumps to the result, capped at 1 but not floored.
                        currentValue = Math.Min(1, result);
                    }

                    // 100 steps by default, 50 at LOD 2 and above. The user's aircraft at LOD 0 is
                    // not quantized at all. For example, 0.2437 with 100 steps becomes
                    // round(24.37)/100 = 0.24.
                    float steps = 100;

                    if (LODIndex == 0 && aircraft.Equals(SimInterface.Instance.Aircraft))
                    {
                        //Disable animation interpolation for user aircraft at LOD 0, cockpit
                        steps = -1;
                    }
                    else if (LODIndex >= 2)
                    {
                        steps = 50.0f;
                    }

                    //Snap to steps that are multiple of whole numbers to avoid stuttering
                    var v = (double)currentValue;

                    if (steps > 0)
                    {
                        v = (double)(Math.Round((double)(currentValue * steps)) / steps);
                    }

                    SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, gauge.AnimationIndex[LODIndex], (float)v, shortest, 0.001f);
                }

                //And now hack for this horizon ball
                if (horizonBall != null)
                {
                    // The horizon ball update sits inside the Animation branch, so it runs for
                    // every Animation gauge on each update.
                    float pitch = MathHelper.ToRadians((float)aircraft.State.Pitch);
                    float roll = MathHelper.ToRadians((float)aircraft.State.Bank);

                    // Roll turns about the Z axis tilted by a fixed -13 degrees about X. Pitch is
                    // a plain X rotation.
                    var inverseDepression = Matrix.CreateFromAxisAngle(Vector3.TransformNormal(Vector3.UnitZ, Matrix.CreateRotationX(MathHelper.ToRadians(-13.0f))), roll);
                    var pitchMatrix = Matrix.CreateRotationX(pitch);

                    // Moves the rest pose to the origin, applies pitch and then roll, and moves it
                    // back, so the ball spins in place.
                    var mat = horizonBall.NodeTransform * Matrix.CreateTranslation(-horizonBall.NodeTransform.Translation) * pitchMatrix * inverseDepression * Matrix.CreateTranslation(horizonBall.NodeTransform.Translation);

                    SceneryModelManager.SetNodeTransform(SceneryManagerModelID, horizonBall.NodeIndex, ref mat);
                }
            }

        }

        /// <summary>
        /// Piecewise-linear lookup. InputValues must be ascending and the same length as
        /// AnimValues. Values at or above the last input return the last output, and values below
        /// the first return the first. For example, inputs 0, 100, 200 with outputs 0, 0.4, 1 turn
        /// 150 into 0.7.
        /// </summary>
        private float GetValue(CockpitUIItem gauge, float valueInTable1)
        {
            if (valueInTable1 >= gauge.InputValues[gauge.InputValues.Length - 1])
            {
                return gauge.AnimValues[gauge.AnimValues.Length - 1];
            }

            else if (valueInTable1 < gauge.InputValues[0])
            {
                return gauge.AnimValues[0];
            }

            // On an exact match BinarySearch gives that index. Otherwise ~index - 1 is the entry
            // just below the value. In the example, 150 gives ~2, so index 1, and the lerp from
            // 0.4 to 1 at fraction 0.5.
            int index = Array.BinarySearch(gauge.InputValues, valueInTable1);
            if (index < 0)
                index = ~index - 1;

            index = index < 0 ? 0 : index;

            //Get fractional interpolant. 
            var valueInTable2 = LerpUtils.Lerp((float)gauge.AnimValues[index], (float)gauge.AnimValues[index + 1], (float)((valueInTable1 - gauge.InputValues[index]) / (gauge.InputValues[index + 1] - gauge.InputValues[index])));

            return (float)valueInTable2;
        }

        internal void Activated()
        {
            // The negative dt turns off interpolation in UpdateGauge, so every gauge snaps to its
            // current value.
            UpdateGauges(-1f);
        }

        /// <summary>
        /// Update the gauges
        /// </summary>
        /// <param name="dt"></param>
        public void UpdateGauges(float dt)
        {
            // A configuration with no cockpit items updates nothing.
            if (Configuration.CockpitUIItems != null)
            {
                foreach (var gauge in Configuration.CockpitUIItems)
                {
                    UpdateGauge(dt, gauge);
                }
            }
        }

        /// <summary>
        /// Indicates whether this aircraft model uses custom animation definitions
        /// </summary>
        public bool HasCustomAnimations
        {
            get;
            set;
        }


        /// <summary>
        /// Set in CreateAnimations from the wheel definition count.
        /// </summary>
        public bool HasAnimatedGearSuspensions
        {
            get;set;
        }


        /// <summary>
        /// One node array per engine, in EngineDefinitions order. UpdatePropeller indexes it by
        /// each engine's EngineIndex, so the two orders must agree.
        /// </summary>
        List<EngineNodeWrapper[]> nodesPerEngines;

        /// <summary>
        /// Interpolators for the propeller disk visibility
        /// </summary>
        TableInterpolator lowSpeedInterpolator;
        /// <summary>
        /// Chosen by aircraft class in InitializeEngineNodes. Both map normalized RPM to the
        /// transparency value of the matching disk nodes.
        /// </summary>
        TableInterpolator highSpeedInterpolator;

        /// <summary>
        /// Rebuilt on every ApplyLivery, since node lookup depends on the livery's visible groups.
        /// Rotating nodes, both spinning disks and both cones are all collected. The interpolator
        /// tables are picked afterwards, because the jet case reads the HasHighSpeedNodes and
        /// HasLowSpeedNodes flags set while the nodes are resolved.
        /// </summary>
        internal void InitializeEngineNodes(AircraftBase aircraft)
        {
            int index = 0;
            var propAnimations = new List<AircraftAnimation>();
            nodesPerEngines = new List<EngineNodeWrapper[]>();

            //Initialize the model visuals for the propellers. We can simulate
            //the various speed rotation by using two separate disks (high speed)
            //and (low speed)

            //Initialize the fan processing
            foreach (var engine in Configuration.EngineDefinitions)
            {
                index++;

                List<EngineNodeWrapper> engineNodes = new List<EngineNodeWrapper>();

                // engine.Nodes must be non-null. The other node lists are optional.
                foreach (var name in engine.Nodes)
                {
                    ProcessPropellerNode(CurrentLivery, engine, engineNodes, name, EngineNodeType.RotatingPart);
                }

                if (engine.HighSpeedSpinningNodes != null)
                {
                    foreach (var name in engine.HighSpeedSpinningNodes)
                    {
                        ProcessPropellerNode(CurrentLivery, engine, engineNodes, name, EngineNodeType.HighSpeedSpinningPart);
                    }
                }

                if (engine.LowSpeedSpinningNodes != null)
                {
                    foreach (var name in engine.LowSpeedSpinningNodes)
                    {
                        ProcessPropellerNode(CurrentLivery, engine, engineNodes, name, EngineNodeType.LowSpeedSpinningPart);

                    }
                }

                if (engine.LowSpeedConeNodes != null)
                {
                    foreach (var name in engine.LowSpeedConeNodes)
                    {
                        ProcessPropellerNode(CurrentLivery, engine, engineNodes, name, EngineNodeType.LowSpeedConePart);
                    }
                }

                if (engine.HighSpeedConeNodes != null)
                {
                    foreach (var name in engine.HighSpeedConeNodes)
                    {
                        ProcessPropellerNode(CurrentLivery, engine, engineNodes, name, EngineNodeType.HighSpeedConePart);
                    }
                }

                // Nodes that were not found are still stored, so each engine's array keeps one
                // entry per listed name.
                nodesPerEngines.Add(engineNodes.ToArray());
            }

            // Without any engine no interpolators are created.
            var firstEngine = Configuration.EngineDefinitions.FirstOrDefault();

            if (firstEngine != null)
            {
                if (AircraftDataModel.Class == AircraftClass.MultiEngineTurboProp || AircraftDataModel.Class == AircraftClass.MultiEngineMilitaryTurboProp)
                {
                    // Multi-engine turboprops fade the slow disk from 1 at rest to 0 by 0.1 of max
                    // RPM. The fast disk rises to 1 at 0.17 and settles to 0.3 at full RPM.
                    lowSpeedInterpolator = new TableInterpolator(
                      new[] { 0.0, 0.07, 0.1, 0.5, 1.0 },
                      new[] { 1.0, 0.15, 0.0, 0.0, 0.00 });

                    highSpeedInterpolator = new TableInterpolator(
                     new[] { 0.0, 0.015, 0.030, 0.07, 0.17, 0.50, 1.0 },
                     new[] { 0.0, 0.20, 0.8, 0.95, 1.0, 0.40, 0.3 });
                }
                else if (AircraftDataModel.Class == AircraftClass.SingleEngineTurboProp)
                {
                    // Single-engine turboprops drop the slow disk to 0 by 0.15. The fast disk
                    // peaks at 0.4 around half RPM.
                    lowSpeedInterpolator = new TableInterpolator(
                      new[] { 0.0, 0.15, 0.5, 1.0 },
                      new[] { 1.0, 0.0, 0.0, 0.00 });

                    highSpeedInterpolator = new TableInterpolator(
                     new[] { 0.0, 0.12, 0.50, 1.0 },
                     new[] { 0.0, 0.30, 0.4, 0.3 });
                }
                else if (AircraftDataModel.Class == AircraftClass.MultiEnginePiston || AircraftDataModel.Class == AircraftClass.Unknown || AircraftDataModel.Class == AircraftClass.Warbird)
                {
                    // Pistons, warbirds and unknown classes keep the fast disk at 0 until 0.05. It
                    // reaches 0.6 at 0.2 and ends at 0.3.
                    lowSpeedInterpolator = new TableInterpolator(
                      new[] { 0.0, 0.12, 0.50, 1.0 },
                      new[] { 1.0, 0.0, 0.0, 0.00 });

                    highSpeedInterpolator = new TableInterpolator(
                     new[] { 0.0, 0.05, 0.1, 0.2, 0.50, 1.0 },
                     new[] { 0.0, 0.0, 0.5, 0.6, 0.4, 0.3 });
                }
                else
                {
                    // Every other class, which includes the jets, uses this table. The slow disk
                    // falls to 0.02 by 0.1 and to 0 by 0.2.
                    lowSpeedInterpolator = new TableInterpolator(
                   new double[] { 0.0, 0.1, 0.2, 1.0 },
                   new double[] { 1.0, 0.02, 0.00, 0.00 });

                    // With both disk kinds present, the fast disk ramps from 0 to 1 by 0.05.
                    // Otherwise it is a constant 1.
                    if (firstEngine.HasHighSpeedNodes && firstEngine.HasLowSpeedNodes)
                    {
                        highSpeedInterpolator = new TableInterpolator(
                       new double[] { 0.0, 0.05, 0.2, 1.0 },
                       new double[] { 0.00, 1.0, 1.0, 1.0 });
                    }
                    else highSpeedInterpolator = new TableInterpolator(new double[] { 0.0, 1.0 }, new double[] { 1.0, 1.0 });

                }
            }

        }

        /// <summary>
        /// Looks the bone up by its plain name first. If that fails and the livery has visible
        /// groups, it tries "group/name" for each group in order, and the first hit wins. The node
        /// is added to the list whether or not it was found.
        /// </summary>
        private void ProcessPropellerNode(LiveryDefinition liveryInfo, EngineDefinition engine, List<EngineNodeWrapper> engineNodes, string name, EngineNodeType type)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // The LOD at creation time is recorded. UpdatePropeller moves a rotating node only
                // while the model is still at that LOD.
                var propNode = new EngineNodeWrapper() { LODIndex = LODIndex };

                int LookupError = -1;
                int index = SceneryModelManager.GetBoneIndex(SceneryManagerModelID, name);

                //If we don't find the node, we'll have to search with a prefix.
                if (LookupError == index && liveryInfo.VisibleGroups != null)
                {
                    //Check through visible groups

                    for (int gc = 0; gc < liveryInfo.VisibleGroups.Length; gc++)
                    {
                        index = SceneryModelManager.GetBoneIndex(SceneryManagerModelID, liveryInfo.VisibleGroups[gc] + "/" + name);
                        if (index != LookupError) break;
                    }
                }

                if (index != LookupError)
                {
                    propNode.NodeIndex = index;
                    // The parent-relative transform found here is the rest pose that rotating
                    // parts turn about.
                    propNode.NodeTransform = SceneryModelManager.GetBoneTransformFromParent(SceneryManagerModelID, index);

                    //Communicate to the aircraft controller
                    if (type == EngineNodeType.LowSpeedSpinningPart)
                    {
                        // Flags are set on the shared EngineDefinition and only ever become true.
                        // InitializeEngineNodes and UpdatePropeller read them.
                        engine.HasLowSpeedNodes = true;
                    }
                    else if (type == EngineNodeType.HighSpeedSpinningPart)
                    {
                        engine.HasHighSpeedNodes = true;
                    }
                }

                propNode.NodeType = type;
                engineNodes.Add(propNode);
            }
        }

        /// <summary>
        /// Updates the propeller rotation and disk visibility
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="aircraft"></param>
        public void UpdatePropeller(float dt, AircraftBase aircraft)
        {
            // During replay, time is scaled by the replay speed. A paused live replay freezes the
            // propellers by setting dt to 0.
            if (InfiniteRunwayCore.Instance.ReplayManager.PlayState == PlayState.Replay)
            {
                dt *= InfiniteRunwayCore.Instance.ReplayManager.FinalReplaySpeed;
            }

            if (LiveReplaySystem.Mode == LiveReplaySystem.LiveReplayMode.Replaying && LiveReplaySystem.Paused)
            {
                dt = 0;
            }
            foreach (var propeller in aircraft.Systems.Engines)
            {
                float rpm = propeller.RPM;

                // RPM as a fraction of MaxRPM, used to look up the interpolator tables. A zero
                // MaxRPM gives infinity or NaN.
                var normalized = propeller.RPM / propeller.MaxRPM;

                for (int i = 0; i < nodesPerEngines[propeller.EngineIndex].Length; i++)
                {
                    var prop = nodesPerEngines[propeller.EngineIndex][i];

                    // Disk nodes get their transparency from the tables, and cone nodes are not
                    // touched here. Rotating parts are set to 1 only when the engine has neither
                    // disk kind.
                    if (prop.NodeType == EngineNodeType.HighSpeedSpinningPart)
                    {
                        UpdatePropellerItemTransparency(prop, (float)highSpeedInterpolator.GetValue(normalized));
                    }
                    else if (prop.NodeType == EngineNodeType.LowSpeedSpinningPart)
                    {
                        UpdatePropellerItemTransparency(prop, (float)lowSpeedInterpolator.GetValue(normalized));
                    }
                    else if (prop.NodeType == EngineNodeType.LowSpeedConePart)
                    {
                    }
                    else if (prop.NodeType == EngineNodeType.HighSpeedConePart)
                    {
                    }
                    else if (!propeller.Definition.HasHighSpeedNodes && !propeller.Definition.HasLowSpeedNodes)
                    {
                        UpdatePropellerItemTransparency(prop, 1f);
                    }
                }

                if (propeller.Definition.UseAnimations)
                {
                    // Maps the angle from -π..π to 0..1. An angle of 0 gives 0.5 and -π/2 gives
                    // 0.25. The value comes from the angle before this frame's advance below.
                    float v = Math.Abs((propeller.PropellerAngle + MathHelper.Pi) / (MathHelper.Pi * 2));

                    //Only update animations if needed
                    if (this.aircraft.State.ScreenCoverageCm > 10 || this.aircraft.IsUserAircraft)
                    {
                        SceneryModelManager.SetAnimationPercentage(SceneryManagerModelID, engineModelAnimations[propeller.EngineIndex], v, false, 0.0007f);
                    }
                }

                // The -1 factor reverses the spin direction for propeller classes; jet classes
                // spin the other way. The advance is rpm * dt * 0.06 radians, so 2000 RPM at dt
                // 0.02 gives 2.4 rad per frame. Unlisted classes use 0.02.
                var propHack = -1.0f;

                if (AircraftDataModel.Class == AircraftClass.MultiEnginePiston || AircraftDataModel.Class == AircraftClass.Warbird || AircraftDataModel.Class == AircraftClass.Unknown)
                {
                    propeller.PropellerAngle += rpm * dt * 0.06f * propHack;
                }
                else if (AircraftDataModel.Class == AircraftClass.SingleEngineTurboProp)
                {
                    propeller.PropellerAngle += rpm * dt * 0.06f * propHack;
                }
                else if (AircraftDataModel.Class == AircraftClass.RegionalJet || AircraftDataModel.Class == AircraftClass.LightJet || AircraftDataModel.Class == AircraftClass.MediumJet || AircraftDataModel.Class == AircraftClass.HeavyJet || AircraftDataModel.Class == AircraftClass.JumboJet)
                {
                    propeller.PropellerAngle += rpm * dt * 0.06f;
                }
                else
                {
                    propeller.PropellerAngle += rpm * dt * 0.02f * propHack;
                }

                // The accumulated angle is wrapped every frame, so it stays bounded however long
                // the engine runs.
                propeller.PropellerAngle = (float)MathHelperD.WrapAngle(propeller.PropellerAngle);

                for (int i = 0; i < nodesPerEngines[propeller.EngineIndex].Length; i++)
                {
                    var prop = nodesPerEngines[propeller.EngineIndex][i];

                    // Non-animated engines rotate their nodes directly about local Z. The rest
                    // pose is moved to the origin, rotated and moved back to its own translation.
                    if (prop.NodeType == EngineNodeType.RotatingPart && !propeller.Definition.UseAnimations)
                    {
                        var mat = Matrix.CreateRotationZ(propeller.PropellerAngle);

                        mat = (prop.NodeTransform * Matrix.CreateTranslation(-prop.NodeTransform.Translation)) * mat * Matrix.CreateTranslation(prop.NodeTransform.Translation);

                        if (LODIndex == prop.LODIndex && prop.NodeIndex != -1)
                        {
                            SceneryModelManager.SetNodeTransform(SceneryManagerModelID, prop.NodeIndex, ref mat);
                        }
                    }
                }
            }
        }

        protected void UpdatePropellerItemTransparency(EngineNodeWrapper node, float transparency)
        {
            // Nodes that were not found (index -1) are skipped.
            if (node.NodeIndex != -1)
            {
                SceneryModelManager.SetMeshTransparency(SceneryManagerModelID, node.NodeIndex, transparency);
            }
        }

        /// <summary>
        /// Reapplies the livery
        /// </summary>
        public void ApplyLivery(AircraftDataModel dataModel, LiveryDefinition livery, AircraftBase aircraft)
        {
            // The skin is applied before the engine nodes are rebuilt, and node lookup uses the
            // livery's visible groups. A repeated call replaces nodesPerEngines and the
            // interpolators.
            ApplyLiveryToModel(dataModel, livery, aircraft);

            InitializeEngineNodes(aircraft);
        }

        /// <summary>
        /// Applies an instrument texture to a single instrument mesh
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="texture"></param>
        /// <param name="name"></param>
        public void ApplyInstrumentTexture(InstrumentHandle handle, RenderTarget2D texture, string name)
        {
            var index = SceneryModelManager.GetBoneIndex(SceneryManagerModelID, name);
            // A name that matches no bone is ignored.
            if (index != -1)
            {
                SceneryModelManager.SetInstrumentMaterial(SceneryManagerModelID, index, texture,handle);
            }
        }

        private static string GetTexturePath(string path, LiveryDefinition livery, string name, string postfix)
        {
            // The folder is the livery's TexturePrefix, or its ID when the prefix is empty, or
            // "Shared" for a null livery. For example, ID 3 with no prefix gives
            // path/Liveries/3/name+postfix.xnb.
            string pfix = (livery == null ? "Shared" : (string.IsNullOrEmpty(livery.TexturePrefix) ? livery.ID.ToString() : livery.TexturePrefix));
            return FileSystem.FixPathForPlatform(Path.Combine(path, "Liveries", pfix, name + postfix + ".xnb"));
        }

        /// <summary>
        /// Hide instrument objects
        /// </summary>
        public void HideObjects(CameraBase cameraBase)
        {
            // Onboard sub-cameras hide only the objects listed in their own camera definition. Any
            // other camera hides the configuration's LOD0 manual list.
            string[] hideObjects = null;

            if (cameraBase is OnboardSubCamera)
            {
                OnboardSubCamera osc = (cameraBase as OnboardSubCamera);
                if (osc.CameraDefinition != null && osc.CameraDefinition.HideObjects != null && osc.CameraDefinition.HideObjects.Length > 0)
                {
                    hideObjects = osc.CameraDefinition.HideObjects;
                }
            }
            else hideObjects = aircraft.Configuration.LOD0ManualHiddenObjects;

            if (hideObjects != null && hideObjects.Length > 0)
            {
                // Bone indices are resolved once per camera and cached. Later changes to the name
                // lists are not seen until Destroy clears the cache. Unknown names are stored as
                // whatever GetBoneIndex returns.
                List<int> offs = null;

                //Construct the names to get the offsets, check if they are there already?
                if (!hiddenBonesPerCameras.TryGetValue(cameraBase, out offs))
                {
                    //Build list
                    offs = new List<int>();

                    foreach (var hideObject in hideObjects)
                    {
                        //Searching the name in the common code
                        var index = SceneryModelManager.GetBoneIndex(SceneryManagerModelID, hideObject);
                        offs.Add(index);
                    }

                    //Save it back
                    hiddenBonesPerCameras[cameraBase] = offs;
                }

                SceneryModelManager.HideMeshes(SceneryManagerModelID, offs);
            }
        }

        /// <summary>
        /// Unhide all previously hidden objects
        /// </summary>
        /// <param name="camera"></param>
        public void ShowObjects(CameraBase camera)
        {
            // Shows every mesh again, whichever camera is passed.
            SceneryModelManager.ShowMeshes(SceneryManagerModelID);
        }

        /// <summary>
        /// Read by the quantization, gauge, steering and propeller code to choose detail. Only this
        /// assembly can set it.
        /// </summary>
        public int LODIndex { get; internal set; }

        /// <summary>
        /// Updates the lighting of the aircraft models
        /// </summary>
        /// <param name="dt"></param>
        public void UpdateLights(float dt)
        {
            // Light animations run at replay speed during replays, like the propellers.
            if (InfiniteRunwayCore.Instance.ReplayManager.PlayState == PlayState.Replay)
            {
                dt *= InfiniteRunwayCore.Instance.ReplayManager.FinalReplaySpeed;
            }
            for (int i = 0; i < aircraftLights.Count; i++)
            {
                aircraftLights[i].Update(dt);
            }
        }


        private List<AircraftLight> aircraftLights = new List<AircraftLight>();

        public List<AircraftLight> AircraftLights
        {
            get { return aircraftLights; }
            set { aircraftLights = value; }
        }

        /// <summary>
        /// Up vector passed to the quad batch for every light.
        /// </summary>
        Vector3 up = Vector3.UnitY;
        Vector3 right = Vector3.Right;
        Vector3 zero = Vector3.Zero;

        /// <summary>
        /// Reused each frame: RenderLights clears it, fills it with lights that are on and visible,
        /// and sorts it.
        /// </summary>
        List<AircraftLight> sortedLights = new List<AircraftLight>();

        /// <summary>
        /// Orders by descending eye-space distance, so the farthest lights come first and the
        /// nearest flares are drawn last.
        /// </summary>
        class LightComparer : IComparer<AircraftLight> {

            public int Compare(AircraftLight x, AircraftLight y)
            {
                if (x.Distance > y.Distance)
                {
                    return -1;
                }
                else if(x.Distance < y.Distance)
                {
                    return 1;
                }
                return 0;
            }
        }

        LightComparer lightComparer = new LightComparer();

        /// <summary>
        /// Skips aircraft with almost no screen coverage. Each light that is on, and larger than
        /// its minimum render size, is moved into eye space and sorted far to near. All are then
        /// drawn as textured quads in one batch with the shared effect.
        /// </summary>
        public void RenderLights(AircraftBase aircraft, ShadingProjection shadingProj)
        {
            if (aircraft.State.ScreenCoverageCm < 0.01) {
                return;
            }

            sortedLights.Clear();

            for (int i = 0; i < aircraftLights.Count; i++)
            {
                AircraftLight light = aircraftLights[i];
                if (aircraft.State.ScreenCoverageCm > light.MinimumRenderSize)
                {
                    if (light.IsOn)
                    {
                        // transform position and direction to eye space
                        light.UpdatePosition();
                        // The position is transformed by the aircraft's world-view matrix. Its
                        // length is the distance used by the sort.
                        Vector3.Transform(ref light.Position, ref aircraft.WorldViewF, out light.PositionEye);
                        light.Distance = light.PositionEye.Length();
                        sortedLights.Add(light);
                    }
                }
            }


            if (sortedLights.Count > 0)
            {
                sortedLights.Sort(lightComparer);

                GraphicsDevice device = InfiniteRunwayGame.Instance.GraphicsDevice;
                ShadingData shadingData = InfiniteRunwayCore.Instance.ShadingData;
                var atmosphere = InfiniteRunwayCore.Instance.Atmosphere;


                var effect = Renderer.UberEffect;
                // Alpha output with depth testing, linear depth and a manual emissive color of 10,
                // 10, 10, for bright flares.
                effect.Features.Output = EffectFeature.Output.Alpha_DepthTest;

                effect.Features.Depth = EffectFeature.Depth.Linear;
                effect.Features.Emissive = UberEffectFeature.Emissive.Manual;
                effect.Features.Up = UberEffectFeature.Up.Plane;

                atmosphere.Apply(shadingProj, effect, effect.Features.Key.Data);
                effect.emissiveColor.SetF(10, 10, 10, 1);

                // no world rotation for lights

                Matrix worldMatrix = Matrix.Identity;

                // World is identity and only the projection matrix is set, because light positions
                // are already in eye space.
                effect.world.SetF(ref worldMatrix);
                effect.viewProjection.SetF(ref shadingProj.projectionF);
                //Update the ground geometry datas
                effect.up_Height.SetD(aircraft.aircraftUp.X, aircraft.aircraftUp.Y, aircraft.aircraftUp.Z, aircraft.aircraftHeight);
                effect.ground.SetD(ref aircraft.aircraftGround);
                effect.normal.SetD(ref aircraft.aircraftUp);

                effect.textureScale.SetF(1.0f, 1.0f);
                effect.textureOffset.SetF(0, 0);
                // The depth texture is sampled with nearest, clamped, no-mipmap filtering. Sampler
                // 1 is then set to bilinear clamp after Apply.
                effect.depthTexture.Set(InfiniteRunwayGame.Instance.CurrentDepthTexture, Renderer.NearestClampNoMipmap);

                effect.Apply(device);

                device.SamplerStates[1] = Renderer.BilinearClamp;

                lightQuadBatch.Begin();

                foreach (var light in sortedLights)
                {
                    // draw a single quad
                    if (light.Directional)
                    {
                        // transform direction to eye space
                        Vector3.TransformNormal(ref light.Direction, ref aircraft.WorldViewF, out lightDirectionEye);
                    }
                    else
                    {
                        // Non-directional lights face +Z in eye space. Directional ones use their
                        // direction transformed into eye space.
                        lightDirectionEye = Vector3.UnitZ;
                    }
                    // Quad size is the light's scale times the configuration's LightsScale times
                    // 0.2, tinted by the light's HDR color.
                    lightQuadBatch.Draw(lightTexture, null, ref light.PositionEye, ref lightDirectionEye, ref up, light.Scale * Configuration.LightsScale * 0.2f, light.HdrColor);
                }

                lightQuadBatch.End(1);
            }
        }


        /// <summary>
        /// Scratch direction, reused for each light while drawing.
        /// </summary>
        Vector3 lightDirectionEye;


        /// <summary>
        /// A batch for drawing model lighting effects. 
        /// </summary>
        QuadBatch lightQuadBatch;

        Texture2D lightTexture;

        /// <summary>
        /// One slot of modelAnimations. surface is set only for control-surface types, and Update
        /// drives the animation from it.
        /// </summary>
        struct AircraftAnimationDefinition
        {
            public ControlSurface surface;
            public int animationID;
            internal AnimationType animationType;
        }
    }
}
