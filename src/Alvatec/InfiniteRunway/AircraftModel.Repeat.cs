/*
 * Holds the state of the AircraftModel partial class, which draws and animates one aircraft. It
 * keeps an exterior model and a cockpit model, each with its own animation clip, player and
 * skeleton. Meshes are split into opaque, transparent, cockpit and removed lists, and effect
 * configurations are looked up per mesh part. It also holds control surfaces, propeller matrices,
 * lights and a set of hidden meshes for each camera. Its methods cover loading, applying liveries
 * and mesh groups, per-frame updates of animations, gauges, propellers and lights, and opaque,
 * alpha and light rendering.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Alvatec.Atc;
using Alvatec.Framework;
using Alvatec.Framework.Animation;
using Alvatec.Platform;
using Alvatec.Physics;
using Alvatec.InfiniteRunway.Core;
using System.Windows;

namespace Alvatec.InfiniteRunway
{
	public partial class AircraftModel
	{
		Model model;
		/// <summary>
		/// Write-only: an assigned model goes through SetModel instead of being stored straight
		/// into the model field.
		/// </summary>
		public Model Model { set { SetModel(value); } }

		protected Model cockpitModel;

		public AircraftAnimation[] exteriorAnimations;
		public AircraftAnimation[] cockpitAnimations;

		protected AircraftAnimation[] extraAnimations;
		protected AircraftAnimation[] gearAnimations;
		protected AircraftAnimation[] wheelAnimations;
		protected AircraftAnimation[] steeringAnimations;
		protected AircraftAnimation[] propellerAnimations;

		protected List<NodeWrapper> wheelNodes;
		/// <summary>
		/// As with Model, assignment is routed through SetModel's counterpart, SetWheelNodes.
		/// </summary>
		public List<NodeWrapper> WheelNodes { set { SetWheelNodes(value); } }

		protected List<NodeWrapper> staticWheelNodes;
		protected List<NodeWrapper> flapsNodes;
		protected List<NodeWrapper> landingGearNodes;
		protected List<NodeWrapper> linkedLandingGearNodes;

		RigidAnimationPlayer animationPlayer;
		Framework.ModelAnimationClip animationClip;

		RigidAnimationPlayer cockpitAnimationPlayer;
		Framework.ModelAnimationClip cockpitAnimationClip;

		Skeleton modelSkeleton;
		public Skeleton ModelSkeleton { get { return modelSkeleton; } }

		Skeleton cockpitSkeleton;
		public Skeleton CockpitSkeleton { get { return cockpitSkeleton; } }

		protected List<ModelMesh> transparentMeshes;
		/// <summary>
		/// Returns the list instance itself, so callers share it with this model, and any changes
		/// they make show up here too; the other mesh-list getters behave the same way.
		/// </summary>
		public List<ModelMesh> TransparentMeshes { get { return transparentMeshes; } }

		protected List<ModelMesh> opaqueMeshes;
		public List<ModelMesh> OpaqueMeshes { get { return opaqueMeshes; } }

		protected List<ModelMesh> cockpitOpaqueMeshes;
		public List<ModelMesh> CockpitOpaqueMeshes { get { return cockpitOpaqueMeshes; } }

		protected List<ModelMesh> cockpitTransparentMeshes;
		public List<ModelMesh> CockpitTransparentMeshes { get { return cockpitTransparentMeshes; } }

		/// <summary>
		/// These lists have the same type as ApplyMeshGroups' meshList and removedMeshesList
		/// parameters.
		/// </summary>
		protected List<ModelMesh> removedOpaqueMeshes;
		protected List<ModelMesh> removedTransparentMeshes;
		protected ModelMesh captainHeadMesh;
		protected ModelMesh captainBodyMesh;

		/// <summary>
		/// Maps each mesh part to its effect configuration, and a dictionary allows at most one
		/// entry per part. The list below holds configurations by position instead.
		/// </summary>
		Dictionary<ModelMeshPart, AircraftEffectConfiguration> uberConfigurations;
		List<AircraftEffectConfiguration> uberConfigurationsByIndex;

		public static RenleLixContentManager TexturesContentManager
		{
			set
			{
			}
		}

		AircraftBase aircraft;
		AircraftConfiguration Configuration;
		AircraftDataModel AircraftDataModel;
		LiveryDefinition CurrentLivery;

		TextureCube environmentTextureCube;

		List<ObjectScript> effects;

		ControlSurface leftFlapSurface;
		ControlSurface rudderSurface;
		ControlSurface spoilersSurface;
		ControlSurface leftAileronSurface;
		ControlSurface rightAileronSurface;
		ControlSurface elevatorSurface;

		object datamodel;

		float currentRightRatio;
		float currentLeftRatio;
		float turbulenceValue;

		float flexRatio;
		bool lastGroundState;

		/// <summary>
		/// A LibNoise Perlin generator, which gives smooth coherent noise rather than independent
		/// random values.
		/// </summary>
		LibNoise.Xna.Generator.Perlin turbulencePerlin;
		float spin;

		AircraftAnimation[] gaugeAnimations;
		NodeWrapper horizonBall;

		bool updateFlag;
		bool activeFlag;

		Matrix propellerRotation;
		Matrix propellerTransform;
		Matrix propellerPivot;

		TableInterpolator lowSpeedInterpolator;
		TableInterpolator highSpeedInterpolator;

		/// <summary>
		/// Each camera key maps to its own list of meshes. HideObjects and ShowObjects both take a
		/// camera, matching this keying.
		/// </summary>
		Dictionary<CameraBase, List<ModelMesh>> hiddenMeshesPerCamera;

		bool enableEmissive;
		Matrix tmpMatrixF;
		Matrix tmpWorldMatrixF;

		List<AircraftLight> aircraftLights;
		int lightCounter;

		Texture2D lightTexture;
		QuadBatch lightQuadBatch;
		/// <summary>
		/// Paired with lightComparer: an IComparer&lt;AircraftLight&gt; can order a
		/// List&lt;AircraftLight&gt; through List.Sort.
		/// </summary>
		List<AircraftLight> sortedLights;
		LightComparer lightComparer;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public AircraftModel(AircraftBase aircraft, AircraftConfiguration configuration, AircraftDataModel datamodel, LiveryDefinition livery, RenleLixContentManager contentManager)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Destroy()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void InitializeObjects()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void Load(AircraftBase aircraft, string filename)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RebuildHierarchy(Microsoft.Xna.Framework.Graphics.ModelBone parent, Microsoft.Xna.Framework.Matrix parentTransform)
		{
		}
		/// <summary>
		/// opaqueMeshes is passed by value and transparentMeshes by ref. The method can therefore
		/// replace the caller's transparent list variable outright, but can only change the
		/// contents of the opaque list it is given.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void InitializeMeshObjects(Model model, List<ModelMesh> opaqueMeshes, ref List<ModelMesh> transparentMeshes)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetupEffects(AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddAircraftLight(AircraftLightingType type, ModelMesh mesh, AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddWheelNode(WheelDefinition definition)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void ShowStaticWheels()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void ShowAnimatedWheels()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateLandingGear(AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateLandingGearAnimation(AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateEffectScripts(float dt)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void UpdateWheelAnimation(int animationIndex, float dt, float v)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void UpdateWheelSuspension(int animationIndex, float dt, float v)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void UpdateWheelSteering(float v)
		{
		}

		/// <summary>
		/// Clip, player, skeleton and animations are all ref parameters. The same routine can
		/// therefore assign into whichever field set the caller passes, such as the exterior set
		/// (animationClip, animationPlayer, modelSkeleton) or the cockpit one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void InitializeAnimations(Model model, ref Framework.ModelAnimationClip clip, ref RigidAnimationPlayer player, ref Skeleton skeleton, ref AircraftAnimation[] animations)
		{
		}

		/// <summary>
		/// Overload taking just dt and the aircraft. The five-argument overload further down takes
		/// the animation array, player and skeleton explicitly, so it can run against either the
		/// exterior or the cockpit set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateAnimations(float dt, AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateManualAnimations(float dt, AircraftBase aircraft)
		{
		}

		/// <summary>
		/// Explicit-set form of UpdateManualAnimations, taking the same parameters as the explicit
		/// UpdateAnimations overload.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateManualAnimations(float dt, AircraftAnimation[] animations, RigidAnimationPlayer player, Skeleton skeleton, AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateAnimations(float dt, AircraftAnimation[] animations, RigidAnimationPlayer player, Skeleton skeleton, AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void UpdateReplayAnimations(float dt, AircraftBase aircraftBase)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetReverseState(float v)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateFlapsNodes(float angle)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateSpecialActions(Framework.RigidAnimationPlayer player)
		{
		}

		/// <summary>
		/// Public parameterless entry point. A private overload of the same name takes the
		/// RigidAnimationPlayer to build against.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CreateCockpitAnimations()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateCockpitAnimations(Framework.RigidAnimationPlayer player)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateGauge(float dt, CockpitUIItem gauge)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void Activated()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateGauges(float dt)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateGearAnimations(Framework.RigidAnimationPlayer player)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PlayAnimation(SpecialActionItem item, bool force)
		{
		}

		public bool HasCustomAnimations { set { } }

		public bool HasAnimatedGearSuspensions { set { } }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void InitializeEngineNodes(AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ProcessPropellerNode(LiveryDefinition liveryInfo, EngineDefinition engine, List<EngineNodeWrapper> engineNodes, string name, EngineNodeType type, Model model, bool isCockpit)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdatePropeller(float dt, AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void UpdatePropellerConfiguration(ModelBone bone)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void UpdatePropellerItemTransparency(ModelBone bone, float transparency)
		{
		}

		/// <summary>
		/// Public form taking the data model, livery and aircraft. The protected overload also
		/// takes the model, its opaque and transparent mesh lists and a cockpit flag, so it can run
		/// separately for the exterior and the cockpit.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ApplyLivery(AircraftDataModel dataModel, LiveryDefinition livery, AircraftBase aircraft)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void ApplyLivery(AircraftDataModel dataModel, Model model, LiveryDefinition livery, List<ModelMesh> opaqueMeshes, List<ModelMesh> transparentMeshes, bool cockpit)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ShowGroup(string[] visibleGroups)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ApplyInstrumentTexture(InstrumentHandle handle, RenderTarget2D texture, string name)
		{
		}

		/// <summary>
		/// Takes group names, a mesh list and a removed-meshes list, matching the opaqueMeshes and
		/// removedOpaqueMeshes field pairs.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void ApplyMeshGroups(string[] groups, List<ModelMesh> meshList, List<ModelMesh> removedMeshesList)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadTextures(AircraftEffectConfiguration uberConfiguration, BasicEffect basicEffect, string pattern, AircraftDataModel dataModel, LiveryDefinition livery)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void HideObjects(CameraBase cameraBase)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ShowObjects(CameraBase camera)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Update(float dt)
		{
		}

		/// <summary>
		/// Takes two effects, one for the aircraft and one for lights, whereas RenderAlpha takes a
		/// single effect.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RenderOpaque(AircraftBase aircraft, Skeleton skeleton, List<ModelMesh> meshes, PartType type, ShadingProjection shadingProj, UberEffect aircraftEffect, UberEffect lightEffect, EffectFeature.Depth depth)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RenderAlpha(AircraftBase aircraft, Skeleton skeleton, List<ModelMesh> meshes, PartType type, ShadingProjection shadingProj, UberEffect effect, EffectFeature.Depth depth)
		{
		}

		/// <summary>
		/// Shared per-mesh draw that also receives a depth output, an atmosphere flag and an alpha
		/// flag, so one routine can serve both the opaque and the alpha paths.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UberDraw(AircraftBase aircraft, Skeleton skeleton, ModelMesh mesh, PartType type, ShadingProjection shadingProj, UberEffect effect, EffectFeature.DepthOutput depthOutput, bool boolInsideAtm, EffectFeature.Depth depth, bool alpha)
		{
		}

		/// <summary>
		/// Get-only auto-property: it can be assigned only in a constructor or initializer and is
		/// read-only afterwards.
		/// </summary>
		public RasterizerState RasterizerState
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateLights(float dt)
		{
		}

		/// <summary>
		/// Write-only: assigning replaces the aircraftLights reference with the caller's list,
		/// which is then shared rather than copied.
		/// </summary>
		public List<AircraftLight> AircraftLights
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				aircraftLights = value;
			}
		}

		/// <summary>
		/// Readable by anyone but settable only within the assembly, with the same access pattern
		/// as NodeWrapper.LODINdex.
		/// </summary>
		public int LODIndex
		{
			get;
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal set;
		}

		private partial class LightComparer : IComparer<AircraftLight>
		{
			/// <summary>
			/// LightComparer is private and nested, so only AircraftModel can create it. As an
			/// IComparer&lt;AircraftLight&gt;, it supplies the ordering used when sorting lights.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public LightComparer()
			{
			}
		}

		/// <summary>
		/// Takes a skeleton, projection, effect and depth mode like the other render methods, but
		/// no mesh list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void RenderLights(AircraftBase aircraft, Skeleton skeleton, ShadingProjection shadingProj, UberEffect effect, EffectFeature.Depth depth)
		{
		}
	}
}
