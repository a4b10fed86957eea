/*
 * Holds one aircraft's definition as a data object that both the DataContract JSON serializer and
 * protobuf-net can read and write: identity, physics parts, drag, weights, cameras, lights,
 * cockpit items and speed limits. Most members are plain get/set pairs over private fields, tagged
 * for both serializers. A group near the end carries only DataMember, so it exists only in the
 * DataContract form. Weight, SteeringAngle and BrakesApplied are runtime state that neither
 * serializer touches and that changes through the base class's SetProperty, while
 * PhysicsDefinition and Info are created on first read and then reused. Identifier is derived from
 * FullName again on every read.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Alvatec.Framework;
using System.Runtime.CompilerServices;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using ProtoBuf;

namespace Alvatec.InfiniteRunway.Core
{
  /// <summary>
  /// DataContract serializes only members marked DataMember and creates instances without running
  /// the constructor. ProtoContract serializes only ProtoMember members, keyed by their tag
  /// numbers. Those tags must stay unique and unchanged for previously saved protobuf data to keep
  /// loading into the right members.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class AircraftConfiguration : NotifyPropertyChangedObject
  {
    /// <summary>
    /// Backing fields for the properties below. The serialization attributes sit on the properties,
    /// so both serializers reach these fields only through the property accessors.
    /// </summary>
    string fullName;
    string make;
    string model;
    int year;
    string author;
    string copyright;
    float boundingRadius;
    float finalApproachResetSpeed;
    float cruiseResetSpeed;
    float forceIgnorePoint;
    WingDefinition[] wingDefinitions;
    WeightPointDefinition[] weightPointDefinitions;
    WheelDefinition[] wheelDefinitions;
    ControlSurfaceDefinition[] controlSurfacesDefinitions;
    float[] flapsStates;
    int finalApproachFlapsIndex;
    double fuselageDragCoeficient;
    AutopilotDefinition autopilotDefinition;
    EngineDefinition[] engineDefinitions;
    bool hasRetractibleGear;
    float resetAltitudeOffset;
    float crashForce;
    bool hasAnimatedLandingGear;
    float shadowZOffset;
    float shadowSizeX;
    float shadowSizeZ;
    bool hasVirtualCockpit;
    bool hasAutopilot;
    DefaultSoundSet soundSet;
    Vector3 cockpitCameraOffset;
    string aircraftSystemsType;
    float lightsScale;
    AnimationDefinitions[] animationDefinitions;
    AircraftCameraDefinition[] aircraftCameras;
    float maxTakeoffWeight;
    float maxLandingWeight;
    float resetPitchOffset;
    float resetTrimSetting;
    float landingGearDragCoeficient;
    float waveDragCoefficient;
    FlapsConfiguration[] flapsConfiguration;
    SpoilerType spoilerType;
    bool hasStartupShutdownSequence;
    bool hasReverseThrust;
    SpecialActionGroup[] specialActions;
    SpecialActionAnimation[] specialActionsAnimations;
    bool unifiedModel;
    string[] modelFiles;
    bool unifiedWheelModel;
    LightDefinition[] lights;
    CockpitUIItem[] cockpitUIItems;
    InstrumentConfiguration[] instruments;
    StateConfiguration[] startupSequence;
    float maxAerialrefuelingQuantity;
    float cockpitCameraPitchOffset;
    float steeringDamperReferenceSpeed;
    bool isSingleSided;
    bool isInterpolated;
    float mmo;
    float vmo;
    float vs;
    float vs0;
    float vno;
    float bestGlide;
    float vfe;
    float vx;
    float vy;
    bool ignoreAlbedoColor;
    string[] lod0ManualHiddenObjects;
    float gpwsOffset;

    /// <summary>
    /// Identifier is recomputed from this value on every read. It removes spaces, turns hyphens
    /// into underscores, then runs a case-sensitive Enum.TryParse, so "boeing 737-800" in lower
    /// case yields Unknown.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public string FullName
    {
      get => fullName;
      // NoInlining on this and the other setters keeps each setter a separate call that the JIT
      // does not fold into its caller; getters stay inlinable.
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => fullName = value;
    }

    /// <summary>
    /// The aircraft the full name names ("Boeing 737-800" is Boeing737_800), Unknown for others.
    /// </summary>
    public AircraftIdentifier Identifier =>
      Enum.TryParse((fullName ?? "").Replace(" ", "").Replace('-', '_'), out AircraftIdentifier identifier) ? identifier : AircraftIdentifier.Unknown;

    [DataMember]
    [ProtoMember(2)]
    public string Make
    {
      get => make;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => make = value;
    }

    [DataMember]
    [ProtoMember(3)]
    public string Model
    {
      get => model;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => model = value;
    }

    [DataMember]
    [ProtoMember(4)]
    public int Year
    {
      get => year;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => year = value;
    }

    [DataMember]
    [ProtoMember(5)]
    public string Author
    {
      get => author;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => author = value;
    }

    [DataMember]
    [ProtoMember(6)]
    public string Copyright
    {
      get => copyright;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => copyright = value;
    }

    [DataMember]
    [ProtoMember(7)]
    public float BoundingRadius
    {
      get => boundingRadius;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => boundingRadius = value;
    }

    /// <summary>
    /// Auto-property with no named field among those above, like PhysicsModelOffset (tag 24).
    /// </summary>
    [DataMember]
    [ProtoMember(8)]
    public Guid ID
    {
      get;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set;
    }

    [DataMember]
    [ProtoMember(9)]
    public float FinalApproachResetSpeed
    {
      get => finalApproachResetSpeed;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => finalApproachResetSpeed = value;
    }

    [DataMember]
    [ProtoMember(10)]
    public float CruiseResetSpeed
    {
      get => cruiseResetSpeed;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => cruiseResetSpeed = value;
    }

    [DataMember]
    [ProtoMember(11)]
    public float ForceIgnorePoint
    {
      get => forceIgnorePoint;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => forceIgnorePoint = value;
    }

    [DataMember]
    [ProtoMember(12)]
    public WingDefinition[] WingDefinitions
    {
      get => wingDefinitions;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => wingDefinitions = value;
    }

    [DataMember]
    [ProtoMember(13)]
    public WeightPointDefinition[] WeightPointDefinitions
    {
      get => weightPointDefinitions;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => weightPointDefinitions = value;
    }

    [DataMember]
    [ProtoMember(14)]
    public WheelDefinition[] WheelDefinitions
    {
      get => wheelDefinitions;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => wheelDefinitions = value;
    }

    [DataMember]
    [ProtoMember(15)]
    public ControlSurfaceDefinition[] ControlSurfacesDefinitions
    {
      get => controlSurfacesDefinitions;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => controlSurfacesDefinitions = value;
    }

    [DataMember]
    [ProtoMember(16)]
    public float[] FlapsStates
    {
      get => flapsStates;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => flapsStates = value;
    }

    /// <summary>
    /// Stored as given; this class checks it against no array length.
    /// </summary>
    [DataMember]
    [ProtoMember(17)]
    public int FinalApproachFlapsIndex
    {
      get => finalApproachFlapsIndex;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => finalApproachFlapsIndex = value;
    }

    [DataMember]
    [ProtoMember(18)]
    public double FuselageDragCoeficient
    {
      get => fuselageDragCoeficient;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => fuselageDragCoeficient = value;
    }

    [DataMember]
    [ProtoMember(19)]
    public AutopilotDefinition AutopilotDefinition
    {
      get => autopilotDefinition;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => autopilotDefinition = value;
    }

    [DataMember]
    [ProtoMember(20)]
    public EngineDefinition[] EngineDefinitions
    {
      get => engineDefinitions;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => engineDefinitions = value;
    }

    /// <summary>
    /// protobuf-net normally skips writing a member whose value is the default. IsRequired makes it
    /// write false explicitly as well, so the value is always present in the data.
    /// </summary>
    [DataMember]
    [ProtoMember(21, IsRequired = true)]
    public bool HasRetractibleGear
    {
      get => hasRetractibleGear;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => hasRetractibleGear = value;
    }

    [DataMember]
    [ProtoMember(22)]
    public float ResetAltitudeOffset
    {
      get => resetAltitudeOffset;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => resetAltitudeOffset = value;
    }

    [DataMember]
    [ProtoMember(23)]
    public float CrashForce
    {
      get => crashForce;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => crashForce = value;
    }

    /// <summary>
    /// Auto-property; an XNA Vector3 struct, so it is copied on every get and set.
    /// </summary>
    [DataMember]
    [ProtoMember(24)]
    public Vector3 PhysicsModelOffset
    {
      get;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set;
    }

    [DataMember]
    [ProtoMember(25)]
    public bool HasAnimatedLandingGear
    {
      get => hasAnimatedLandingGear;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => hasAnimatedLandingGear = value;
    }

    [DataMember]
    [ProtoMember(26)]
    public float ShadowZOffset
    {
      get => shadowZOffset;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => shadowZOffset = value;
    }

    [DataMember]
    [ProtoMember(27)]
    public float ShadowSizeX
    {
      get => shadowSizeX;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => shadowSizeX = value;
    }

    [DataMember]
    [ProtoMember(28)]
    public float ShadowSizeZ
    {
      get => shadowSizeZ;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => shadowSizeZ = value;
    }

    [DataMember]
    [ProtoMember(29)]
    public bool HasVirtualCockpit
    {
      get => hasVirtualCockpit;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => hasVirtualCockpit = value;
    }

    [DataMember]
    [ProtoMember(30)]
    public bool HasAutopilot
    {
      get => hasAutopilot;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => hasAutopilot = value;
    }

    [DataMember]
    [ProtoMember(31)]
    public DefaultSoundSet SoundSet
    {
      get => soundSet;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => soundSet = value;
    }

    [DataMember]
    [ProtoMember(32)]
    public Vector3 CockpitCameraOffset
    {
      get => cockpitCameraOffset;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => cockpitCameraOffset = value;
    }

    [DataMember]
    [ProtoMember(33)]
    public string AircraftSystemsType
    {
      get => aircraftSystemsType;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => aircraftSystemsType = value;
    }

    [DataMember]
    [ProtoMember(34)]
    public float LightsScale
    {
      get => lightsScale;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => lightsScale = value;
    }

    [DataMember]
    [ProtoMember(35)]
    public AnimationDefinitions[] AnimationDefinitions
    {
      get => animationDefinitions;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => animationDefinitions = value;
    }

    [DataMember]
    [ProtoMember(36)]
    public AircraftCameraDefinition[] AircraftCameras
    {
      get => aircraftCameras;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => aircraftCameras = value;
    }

    [DataMember]
    [ProtoMember(37)]
    public float MaxTakeoffWeight
    {
      get => maxTakeoffWeight;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => maxTakeoffWeight = value;
    }

    [DataMember]
    [ProtoMember(38)]
    public float MaxLandingWeight
    {
      get => maxLandingWeight;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => maxLandingWeight = value;
    }

    [DataMember]
    [ProtoMember(39)]
    public float ResetPitchOffset
    {
      get => resetPitchOffset;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => resetPitchOffset = value;
    }

    [DataMember]
    [ProtoMember(40)]
    public float ResetTrimSetting
    {
      get => resetTrimSetting;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => resetTrimSetting = value;
    }

    [DataMember]
    [ProtoMember(41)]
    public float LandingGearDragCoeficient
    {
      get => landingGearDragCoeficient;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => landingGearDragCoeficient = value;
    }

    [DataMember]
    [ProtoMember(42)]
    public float WaveDragCoefficient
    {
      get => waveDragCoefficient;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => waveDragCoefficient = value;
    }

    /// <summary>
    /// The property shares its name with its element type, as AutopilotDefinition, SpoilerType and
    /// AnimationDefinitions do. C# resolves the type from context, but a bare FlapsConfiguration
    /// inside this class may mean either.
    /// </summary>
    [DataMember]
    [ProtoMember(43)]
    public FlapsConfiguration[] FlapsConfiguration
    {
      get => flapsConfiguration;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => flapsConfiguration = value;
    }

    [DataMember]
    [ProtoMember(44)]
    public SpoilerType SpoilerType
    {
      get => spoilerType;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => spoilerType = value;
    }

    /// <summary>
    /// Same IsRequired treatment as HasRetractibleGear, so false is written rather than omitted.
    /// </summary>
    [DataMember]
    [ProtoMember(45, IsRequired = true)]
    public bool HasStartupShutdownSequence
    {
      get => hasStartupShutdownSequence;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => hasStartupShutdownSequence = value;
    }

    /// <summary>
    /// protobuf-net calls this parameterless constructor by default when reading, but DataContract
    /// deserialization bypasses it. Anything added here will not run for objects loaded from JSON.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AircraftConfiguration()
    {

    }

    /// <summary>
    /// None of these four fields has a serialization attribute, so after any load they hold their
    /// defaults: null, 0, 0 and false. Once PhysicsDefinition has been read, replacing
    /// WheelDefinitions or WeightPointDefinitions does not rebuild it, because the cached instance
    /// is returned from then on.
    /// </summary>
    PhysicsDefinition physicsDefinition;
    float weight;
    float steeringAngle;
    bool brakesApplied;

    /// <summary>
    /// Built from WheelDefinitions and WeightPointDefinitions on first use and not stored; the
    /// physics adds to its lists.
    /// </summary>
    public PhysicsDefinition PhysicsDefinition => physicsDefinition ??= new PhysicsDefinition(wheelDefinitions, weightPointDefinitions);

    /// <summary>
    /// Null until Info is first read. From then on the same AircraftInfo is returned, built with no
    /// input from this configuration.
    /// </summary>
    AircraftInfo info;

    /// <summary>
    /// What kind of aircraft this is. Not stored.
    /// </summary>
    public AircraftInfo Info => info ??= new AircraftInfo();

    /// <summary>
    /// The weight points by kind; Filesystem holds those the package's files give, which here are
    /// the same WeightPointDefinitions. Not stored.
    /// </summary>
    public WeightPointGroups WeightPoints => new WeightPointGroups(weightPointDefinitions);

    /// <summary>
    /// Each read of Filesystem or WeightPoints builds a fresh WeightPointGroups over the current
    /// weightPointDefinitions array. Unlike PhysicsDefinition, it follows later changes to that
    /// array, and two reads return two distinct objects.
    /// </summary>
    public WeightPointGroups Filesystem => WeightPoints;

    /// <summary>
    /// Total mass in kg that the weight points share by their PercentageLoad. Not stored.
    /// </summary>
    public float Weight
    {
      get => weight;
      // Unlike the serialized setters, these three go through the base class's SetProperty,
      // passing the field by reference.
      set => SetProperty(ref weight, value);
    }

    /// <summary>
    /// Steering from -30 to 30, mapped onto each steering wheel's SteeringLimit. Not stored.
    /// </summary>
    public float SteeringAngle
    {
      get => steeringAngle;
      set => SetProperty(ref steeringAngle, value);
    }

    /// <summary>
    /// Whether the wheel brakes are held. Not stored.
    /// </summary>
    public bool BrakesApplied
    {
      get => brakesApplied;
      set => SetProperty(ref brakesApplied, value);
    }

    public bool HasEngines
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
    }

    /// <summary>
    /// Carries neither DataMember nor ProtoMember, so neither serializer writes or reads it. Its
    /// field keeps false after any load.
    /// </summary>
    public bool HasReverseThrust
    {
      get => hasReverseThrust;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => hasReverseThrust = value;
    }

    public bool HasConfigurableWeight
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
    }

    /// <summary>
    /// Tag numbers follow no declaration order: 58 here, 46 next, and 59, 60 and 54 to 57 further
    /// down. Tags 1 to 60 are all taken, so a new ProtoMember needs 61 or higher.
    /// </summary>
    [DataMember]
    [ProtoMember(58)]
    public SpecialActionGroup[] SpecialActions
    {
      get => specialActions;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => specialActions = value;
    }

    [DataMember]
    [ProtoMember(46)]
    public SpecialActionAnimation[] SpecialActionsAnimations
    {
      get => specialActionsAnimations;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => specialActionsAnimations = value;
    }

    [DataMember]
    [ProtoMember(47)]
    public bool UnifiedModel
    {
      get => unifiedModel;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => unifiedModel = value;
    }

    [DataMember]
    [ProtoMember(48)]
    public string[] ModelFiles
    {
      get => modelFiles;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => modelFiles = value;
    }

    [DataMember]
    [ProtoMember(49)]
    public bool UnifiedWheelModel
    {
      get => unifiedWheelModel;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => unifiedWheelModel = value;
    }

    [DataMember]
    [ProtoMember(50)]
    public LightDefinition[] Lights
    {
      get => lights;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => lights = value;
    }

    [DataMember]
    [ProtoMember(51)]
    public CockpitUIItem[] CockpitUIItems
    {
      get => cockpitUIItems;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => cockpitUIItems = value;
    }

    [DataMember]
    [ProtoMember(52)]
    public InstrumentConfiguration[] Instruments
    {
      get => instruments;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => instruments = value;
    }

    [DataMember]
    [ProtoMember(53)]
    public StateConfiguration[] StartupSequence
    {
      get => startupSequence;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => startupSequence = value;
    }

    /// <summary>
    /// Get-only auto-property with no serialization attributes. The similarly named
    /// maxAerialrefuelingQuantity field above is a separate storage slot that this property does
    /// not read.
    /// </summary>
    public float MaxAerialRefuelingQuantity
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
    }

    [DataMember]
    [ProtoMember(59)]
    public float CockpitCameraPitchOffset 
    {
      get => cockpitCameraPitchOffset;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => cockpitCameraPitchOffset = value;
    }

    [DataMember]
    [ProtoMember(60)]
    public float SteeringDamperReferenceSpeed
    {
      get => steeringDamperReferenceSpeed;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => steeringDamperReferenceSpeed = value;
    }

    [DataMember]
    [ProtoMember(54)]
    public bool IsSingleSided
    {
      get => isSingleSided;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => isSingleSided = value;
    }

    [DataMember]
    [ProtoMember(57)]
    public bool IsInterpolated
    {
      get => isInterpolated;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => isInterpolated = value;
    }

    [DataMember]
    [ProtoMember(55)]
    public float MMO
    {
      get => mmo;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => mmo = value;
    }

    [DataMember]
    [ProtoMember(56)]
    public float VMO
    {
      get => vmo;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => vmo = value;
    }

    /// <summary>
    /// From here to the end, members carry DataMember but no ProtoMember. They round-trip through
    /// the DataContract JSON form and are absent from protobuf data.
    /// </summary>
    [DataMember()]
    public float VS
    {
      get => vs;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => vs = value;
    }

    [DataMember()]
    public float VS0
    {
      get => vs0;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => vs0 = value;
    }

    [DataMember()]
    public float VNO
    {
      get => vno;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => vno = value;
    }

    [DataMember()]
    public float BestGlide
    {
      get => bestGlide;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => bestGlide = value;
    }

    [DataMember()]
    public float VFE
    {
      get => vfe;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => vfe = value;
    }

    [DataMember()]
    public float VX
    {
      get => vx;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => vx = value;
    }

    [DataMember()]
    public float VY
    {
      get => vy;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => vy = value;
    }

    [DataMember()]
    public bool IgnoreAlbedoColor
    {
      get => ignoreAlbedoColor;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => ignoreAlbedoColor = value;
    }

    [DataMember()]
    public string[] LOD0ManualHiddenObjects
    {
      get => lod0ManualHiddenObjects;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => lod0ManualHiddenObjects = value;
    }

    /// <summary>
    /// DataContract serializers order members alphabetically unless DataMember sets an Order, so
    /// the position of members in this file does not fix their order in the JSON.
    /// </summary>
    [DataMember()]
    public float GPWSOffset
    {
      get => gpwsOffset;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => gpwsOffset = value;
    }
  }
}
