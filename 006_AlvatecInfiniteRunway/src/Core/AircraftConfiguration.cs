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
  /// Both attributes are needed. DataContract covers the JSON and XML data contract form, and
  /// ProtoContract covers the compact binary form. Only members marked DataMember or ProtoMember
  /// are written to each form.
  /// </summary>
  [DataContract]
  [ProtoContract]
  public class AircraftConfiguration : NotifyPropertyChangedObject
  {
    /// <summary>
    /// The backing fields carry no serialization attributes, so neither serializer reads or writes
    /// them directly. Stored data goes through the attributed properties below.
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
    /// ProtoMember numbers are the field tags in the binary form. Renumbering a property means
    /// stored binary data no longer maps onto it, even if the name stays the same.
    /// </summary>
    [DataMember]
    [ProtoMember(1)]
    public string FullName
    {
      // NoInlining keeps each accessor as a real method call, so the JIT never folds it into the
      // caller.
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(2)]
    public string Make
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(3)]
    public string Model
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(4)]
    public int Year
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(5)]
    public string Author
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(6)]
    public string Copyright
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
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
    /// The Guid is part of both stored forms. It is written like the other members, not regenerated
    /// on load.
    /// </summary>
    [DataMember]
    [ProtoMember(8)]
    public Guid ID
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(9)]
    public float FinalApproachResetSpeed
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(10)]
    public float CruiseResetSpeed
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(11)]
    public float ForceIgnorePoint
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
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
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(17)]
    public int FinalApproachFlapsIndex
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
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
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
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
    /// IsRequired makes protobuf-net write this bool even when it is false. Without it, a false
    /// value, being the default, is left out of the binary form.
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
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(23)]
    public float CrashForce
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// Vector3 is a MonoGame struct, and this member is tagged for the binary form like the others.
    /// </summary>
    [DataMember]
    [ProtoMember(24)]
    public Vector3 PhysicsModelOffset
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(25)]
    public bool HasAnimatedLandingGear
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(26)]
    public float ShadowZOffset
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(27)]
    public float ShadowSizeX
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(28)]
    public float ShadowSizeZ
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(29)]
    public bool HasVirtualCockpit
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(30)]
    public bool HasAutopilot
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(31)]
    public DefaultSoundSet SoundSet
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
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
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(35)]
    public AnimationDefinitions[] AnimationDefinitions
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(36)]
    public AircraftCameraDefinition[] AircraftCameras
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(37)]
    public float MaxTakeoffWeight
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(38)]
    public float MaxLandingWeight
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(39)]
    public float ResetPitchOffset
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(40)]
    public float ResetTrimSetting
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(41)]
    public float LandingGearDragCoeficient
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(42)]
    public float WaveDragCoefficient
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// Tag numbers need not follow declaration order. The binary form matches fields by tag, not by
    /// position.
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
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// IsRequired keeps an explicit false in the binary form, as with HasRetractibleGear.
    /// </summary>
    [DataMember]
    [ProtoMember(45, IsRequired = true)]
    public bool HasStartupShutdownSequence
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// protobuf-net calls the parameterless constructor when it builds an instance from binary
    /// data. DataContractSerializer creates instances without running any constructor, so the two
    /// load paths can differ in initial state.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AircraftConfiguration()
    {

    }

    PhysicsDefinition physicsDefinition;
    float weight;
    float steeringAngle;
    bool brakesApplied;

    /// <summary>
    /// Built from WheelDefinitions and WeightPointDefinitions on first use and not stored; the
    /// physics adds to its lists.
    /// </summary>
    public PhysicsDefinition PhysicsDefinition => physicsDefinition ??= new PhysicsDefinition(wheelDefinitions, weightPointDefinitions);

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

    public WeightPointGroups Filesystem => WeightPoints;

    /// <summary>
    /// Total mass in kg that the weight points share by their PercentageLoad. Not stored.
    /// </summary>
    public float Weight
    {
      get => weight;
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

    /// <summary>
    /// This property has no DataMember or ProtoMember, so it is never stored in either form.
    /// </summary>
    public bool HasEngines
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
    }

    /// <summary>
    /// This property has no serialization attributes, so its value is not kept when the record is
    /// saved or loaded in either form.
    /// </summary>
    public bool HasReverseThrust
    {
      get => hasReverseThrust;
      [MethodImpl(MethodImplOptions.NoInlining)]
      set => hasReverseThrust = value;
    }

    /// <summary>
    /// This property is not serialized, so it holds no stored value across a save and load.
    /// </summary>
    public bool HasConfigurableWeight
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
    }

    [DataMember]
    [ProtoMember(58)]
    public SpecialActionGroup[] SpecialActions
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(46)]
    public SpecialActionAnimation[] SpecialActionsAnimations
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(47)]
    public bool UnifiedModel
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(48)]
    public string[] ModelFiles
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(49)]
    public bool UnifiedWheelModel
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(50)]
    public LightDefinition[] Lights
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(51)]
    public CockpitUIItem[] CockpitUIItems
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(52)]
    public InstrumentConfiguration[] Instruments
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(53)]
    public StateConfiguration[] StartupSequence
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// Without DataMember or ProtoMember, this value is left out of both the data contract and
    /// binary forms.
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
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(54)]
    public bool IsSingleSided
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// Tag 57 is declared before tags 55 and 56. Declaration order has no effect on the binary
    /// tags.
    /// </summary>
    [DataMember]
    [ProtoMember(57)]
    public bool IsInterpolated
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(55)]
    public float MMO
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember]
    [ProtoMember(56)]
    public float VMO
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// DataMember without ProtoMember means this speed is kept only in the data contract form. A
    /// binary round trip leaves it at its default value of zero. The same applies to every member
    /// from here to the end of the class.
    /// </summary>
    [DataMember()]
    public float VS
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember()]
    public float VS0
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember()]
    public float VNO
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember()]
    public float BestGlide
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember()]
    public float VFE
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember()]
    public float VX
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    [DataMember()]
    public float VY
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// This flag is stored only in the data contract form. It reads back as false after a binary
    /// round trip.
    /// </summary>
    [DataMember()]
    public bool IgnoreAlbedoColor
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// This array is stored only in the data contract form. After a binary load it comes back as
    /// whatever the constructor leaves, not as the saved list.
    /// </summary>
    [DataMember()]
    public string[] LOD0ManualHiddenObjects
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }

    /// <summary>
    /// This offset exists only in the data contract form. Binary data carries no tag for it.
    /// </summary>
    [DataMember()]
    public float GPWSOffset
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { }
    }
  }
}
