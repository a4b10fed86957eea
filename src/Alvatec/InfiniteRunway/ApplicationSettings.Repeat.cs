/*
 * Holds the application's persisted user settings as a single object that two serializers can
 * write. The data contract serializer picks the members marked DataMember, and protobuf-net picks
 * those marked ProtoMember by their numeric tags. Each setting pairs a private backing field with
 * a public property. That property's attributes decide which formats store it and, through
 * PropertyName and ValueConverter, what label, description and value conversion it is given. The
 * two member sets differ, so some values are kept in one format and not in the other.
 */
using Alvatec.InfiniteRunway.UI;
using MapControl;
using Microsoft.Xna.Framework;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Opting into both contracts lets the same object be stored with either serializer. Each
    /// serializer only looks at members carrying its own member attribute.
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class ApplicationSettings
    {
        /// <summary>
        /// Static, so there is one shared value for the whole type rather than one per settings
        /// object; it has no member attribute, so neither format stores it.
        /// </summary>
        static ApplicationSettings instance;

        /// <summary>
        /// Fields like this one hold each setting's value; none has a serializer attribute, so what
        /// gets stored is decided solely by the public properties below and their tags.
        /// </summary>
        FlightStatistics _stats;

        Situation _situation;

        string _username;

        ControlSensitivity _controlSensitivity;

        ControlsTimeout _controlsTimeout;

        bool _showAirportNames;

        bool _enableGlideSlopeHelpers;

        bool _enableArcade;

        bool _disableCrash;

        int _usageCount;

        bool _appReviewed;

        int _appReviewRequestCount;

        bool _invertVerticalCameraMotion;

        bool _invertCockpitCameraMotion;

        bool _autoSetStartAirport;

        bool _enableAutoCoordination;

        bool _hideStatusBar;

        bool _hideMultiplayerNames;

        bool _hideMultiplayerDots;

        bool _enableAirplaneDownloadsOverCellular;

        bool _graphicsSettingsChanged;

        RenderingQuality _renderingQuality;

        RenderingResolution _renderingResolution;

        TextureQuality _textureQuality;

        MultisamplingQuality _multisampling;

        LiveAirplaneDensity _liveAirplaneDensity;

        bool _isFullScreen;

        string _lastSplashScreenUrl;

        bool _enableForeFlightLink;

        float _textToSpeechVolume;

        float _generalVolume;

        bool _diagnosticMode;

        bool _enableAPIServer;

        PlayMode _lastPlayMode;

        bool _limitFrameRate;

        bool _enableVisualtouches;

        WeightUnits _weightUnits;

        bool _lowPowerModeAutoSwitch;

        bool _autoStartEngine;

        PerformanceMetricsVerbosity _showPerformanceMetrics;

        string _currentVoice;

        VoicePitchSteps _voicePitch;

        string _defaultVoice;

        string _clearCache;

        bool _showLegacyAircraft;

        bool _showProAircraft;

        ScreenshotResolutionScale _screenshotResolutionScale;

        bool _showUsernameInFlight;

        string _lastContentManifestETag;

        string[] _ttsVoiceOverrides;

        bool _enableTTS;

        /// <summary>
        /// Keyed by string; as a dictionary it keeps at most one entry per key, and a later
        /// assignment to the same key replaces the earlier one.
        /// </summary>
        Dictionary<string, MapSettingsEx> _mapSettings;

        /// <summary>
        /// Static and without member attributes, so it is outside both serialized contracts.
        /// </summary>
        public static ApplicationSettings Instance
        {
            set
            {
            }
        }

        /// <summary>
        /// Tag 1 identifies this field in the protobuf output. Renumbering or reusing a tag makes
        /// stored data load into the wrong property or be dropped. IsRequired = false is
        /// protobuf-net's default, so it behaves the same as the bare tag.
        /// </summary>
        [DataMember]
        [ProtoMember(1, IsRequired = false)]
        public FlightStatistics Statistics
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(2)]
        public Situation Situation
        {
            set
            {
            }
        }

        /// <summary>
        /// Tags jump from 3 to 5 here and skip 4; a number left out should stay unused so data
        /// written with it is never read into a different setting.
        /// </summary>
        [ProtoMember(3, IsRequired = false)]
        [DataMember]
        public Vector3 AccelerometerCalibration
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(5, IsRequired = false)]
        public string Username
        {
            set
            {
            }
        }

        /// <summary>
        /// Enum-typed settings name EnumNameConverter as their converter. PropertyName supplies a
        /// label, a description text and a number.
        /// </summary>
        [ValueConverter(typeof(EnumNameConverter))]
        [PropertyName("Control Sensitivity", "Sets the controls sensitivity", 3)]
        [DataMember]
        [ProtoMember(7)]
        public ControlSensitivity ControlSensitivity
        {
            set
            {
            }
        }

        [ValueConverter(typeof(EnumNameConverter))]
        [ProtoMember(8)]
        [PropertyName("Interface Timeout", "Controls how long the User Interface controls stay on screen.", 2)]
        [DataMember]
        public ControlsTimeout ControlsTimeout
        {
            set
            {
            }
        }

        /// <summary>
        /// IsRequired = true makes protobuf-net write the value even when it equals the default, so
        /// false is stored explicitly instead of being left out.
        /// </summary>
        [DataMember]
        [PropertyName("Airport Names", "Show names and distance of the airports while flying", 4)]
        [ProtoMember(9, IsRequired = true)]
        public bool ShowAirportNames
        {
            set
            {
            }
        }

        [PropertyName("Landing Aid", "Shows a set of rectangles around the landing path. Helps make stabilized landings.", 4)]
        [ProtoMember(10, IsRequired = true)]
        [DataMember]
        public bool EnableRunwayGlideSlopeHelpers
        {
            set
            {
            }
        }

        /// <summary>
        /// Obsolete makes the compiler warn at every use, but the tag and DataMember remain, so
        /// both formats still write and read this value.
        /// </summary>
        [Obsolete]
        [ProtoMember(12)]
        [DataMember]
        public bool EnableQuickCalibrate
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(13, IsRequired = true)]
        public bool DisableCrash
        {
            set
            {
            }
        }

        /// <summary>
        /// Without IsRequired, protobuf-net leaves a zero count out of its output entirely rather
        /// than writing it.
        /// </summary>
        [DataMember]
        [ProtoMember(15)]
        public int UsageCount
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(16, IsRequired = true)]
        public bool AppReviewed
        {
            set
            {
            }
        }

        [ProtoMember(17)]
        [DataMember]
        public int ReviewRequestCount
        {
            set
            {
            }
        }

        /// <summary>
        /// Tags 23, 25 and 24 are declared out of numeric order; only the number matters to
        /// protobuf, so declaration order can change freely but the numbers cannot.
        /// </summary>
        [ProtoMember(23)]
        [DataMember]
        [PropertyName("Invert External Cameras Vertical Motion", "Invert the vertical motion of the external cameras", 5)]
        public bool InvertVerticalCameraMotion
        {
            set
            {
            }
        }

        /// <summary>
        /// The third PropertyName argument here is 6, matching the next setting rather than the one
        /// above.
        /// </summary>
        [PropertyName("Invert Internal Cameras Vertical Motion", "Inverts the motion of internal camera (Tower, Onboard, Cockpit)", 6)]
        [DataMember]
        [ProtoMember(25)]
        public bool InvertCockpitCameraMotion
        {
            set
            {
            }
        }

        [ProtoMember(24)]
        [PropertyName("Automatically Set Start Airport", "Automatically set the start airport to where the last flight ended.", 6)]
        [DataMember]
        public bool AutoSetStartAirport
        {
            set
            {
            }
        }

        [DataMember]
        [PropertyName("Auto-Coordination", "Automatically couple the ailerons and rudder (on the ground only)", 8)]
        [ProtoMember(28)]
        public bool AutoCoordination
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(29)]
        [PropertyName("Hide Status Bar", "Hide the status when interface timeout occurs", 2)]
        public bool HideStatusBar
        {
            set
            {
            }
        }

        /// <summary>
        /// This longer PropertyName form adds three more string arguments. Here the first is
        /// "Live", which other multiplayer, voice and airplane-count settings also pass.
        /// </summary>
        [ProtoMember(31)]
        [DataMember]
        [PropertyName("Hide Airplane Names", "Hides the name of other players in RenleLix Live", 2, "Live", "", "")]
        public bool HideMultiplayerNames
        {
            set
            {
            }
        }

        [PropertyName("Hide Airplane Dots", "Hides the dots of other players in RenleLix Live", 2, "Live", "", "")]
        [DataMember]
        [ProtoMember(32)]
        public bool HideMultiplayerDots
        {
            set
            {
            }
        }

        /// <summary>
        /// Tag 41 sits among settings tagged in the 30s; it must not be reused by a setting added
        /// nearby.
        /// </summary>
        [PropertyName("Automatic Airplane Downloads Over Cellular Data", "Download airplanes automatically even when on a Cellular Network", 2, "Live", "", "")]
        [DataMember]
        [ProtoMember(41)]
        public bool EnableAirplaneDownloadsOverCellular
        {
            set
            {
            }
        }

        /// <summary>
        /// Carries no PropertyName, so unlike the graphics options that follow it has no label or
        /// description text of its own.
        /// </summary>
        [ProtoMember(33)]
        [DataMember]
        public bool GraphicsSettingsChanged
        {
            set
            {
            }
        }

        /// <summary>
        /// The category argument "Advanced" is shared by the rendering, texture, anti-aliasing and
        /// frame-rate settings.
        /// </summary>
        [ValueConverter(typeof(EnumNameConverter))]
        [PropertyName("Rendering Quality", "Controls the quality of the rendering", 2, "Advanced", "", "")]
        [ProtoMember(34)]
        [DataMember]
        public RenderingQuality RenderingQuality
        {
            set
            {
            }
        }

        [ProtoMember(35)]
        [DataMember]
        [ValueConverter(typeof(EnumNameConverter))]
        [PropertyName("Rendering Resolution", "Controls the rendering resolution of aircraft and scenery", 2, "Advanced", "", "")]
        public RenderingResolution RenderingResolution
        {
            set
            {
            }
        }

        [PropertyName("Texture Quality", "Controls the quality of textures", 2, "Advanced", "", "")]
        [ValueConverter(typeof(EnumNameConverter))]
        [DataMember]
        [ProtoMember(36)]
        public TextureQuality TextureQuality
        {
            set
            {
            }
        }

        /// <summary>
        /// The description text itself warns that this option can be slow or unsupported.
        /// </summary>
        [ProtoMember(37)]
        [PropertyName("Anti-Aliasing", "Not supported on all devices and can run very slow", 2, "Advanced", "", "")]
        [ValueConverter(typeof(EnumNameConverter))]
        [DataMember]
        public MultisamplingQuality MultisamplingQuality
        {
            set
            {
            }
        }

        [ValueConverter(typeof(EnumNameConverter))]
        [ProtoMember(40)]
        [PropertyName("Airplane Count", "Controls how many airplanes are shown in Live mode.", 2, "Live", "", "")]
        [DataMember]
        public LiveAirplaneDensity LiveAirplaneDensity
        {
            set
            {
            }
        }

        /// <summary>
        /// Tag 55 is declared between tags 40 and 42; tags need not follow declaration order, but
        /// 55 is now taken.
        /// </summary>
        [ProtoMember(55)]
        [DataMember]
        public bool IsFullScreen
        {
            set
            {
            }
        }

        /// <summary>
        /// Stored under tag 42 and as a DataMember, with no PropertyName text.
        /// </summary>
        [DataMember]
        [ProtoMember(42)]
        public Guid PreferredSession
        {
            set
            {
            }
        }

        [ProtoMember(44)]
        [DataMember]
        public string LastSplashScreenUrl
        {
            set
            {
            }
        }

        [ProtoMember(45)]
        [DataMember]
        [PropertyName("Enable ForeFlight Link", "Sends Position/Attitude/Traffic data to local devices running ForeFlight", 50)]
        public bool EnableForeFlightLink
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(46)]
        public float TextToSpeechVolume
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(47)]
        public float GeneralVolume
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(48)]
        public bool DiagnosticMode
        {
            set
            {
            }
        }

        /// <summary>
        /// Shares the third PropertyName argument 50 with the setting just above.
        /// </summary>
        [DataMember]
        [PropertyName("Enable RenleLix Connect", "Enable RenleLix Connect API System (Experimental)", 50)]
        [ProtoMember(52)]
        public bool EnableAPIServer
        {
            set
            {
            }
        }

        [ProtoMember(56)]
        [DataMember]
        public PlayMode LastPlayMode
        {
            set
            {
            }
        }

        /// <summary>
        /// The fifth PropertyName argument carries a longer warning text with an embedded newline;
        /// the sixth is empty.
        /// </summary>
        [ProtoMember(58)]
        [DataMember]
        [PropertyName("Limit Frame Rate", "Limit Frame Rate to optimize battery life", 40, "Advanced", "Disabling the Frame Rate Limiter can cause your device to overheat. To prevent damage, your device may slow down which can cause RenleLix to run slowly.\nWe recommend keeping this setting on.", "")]
        public bool LimitFrameRate
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(59)]
        [PropertyName("Show Touches", "Useful when recording videos/tutorials", 401)]
        public bool EnableVisualTouches
        {
            set
            {
            }
        }

        /// <summary>
        /// The description text names Kg and Lbs as the two unit choices.
        /// </summary>
        [DataMember]
        [ProtoMember(60)]
        [ValueConverter(typeof(EnumNameConverter))]
        [PropertyName("Weight Units", "Select weight units (Kg or Lbs)", 402)]
        public WeightUnits WeightUnits
        {
            set
            {
            }
        }

        [PropertyName("Enable Automatic Low Power", "Enter low power during long flights to save battery", 401)]
        [ProtoMember(61)]
        [DataMember]
        public bool LowPowerModeAutoSwitch
        {
            set
            {
            }
        }

        [PropertyName("Automatic Engine Start", "Always start with engine running", 401)]
        [ProtoMember(62)]
        [DataMember]
        public bool AutoStartEngine
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(63)]
        public PerformanceMetricsVerbosity ShowPerformanceMetrics
        {
            set
            {
            }
        }

        /// <summary>
        /// IsRequired = false is explicit here but matches protobuf-net's default.
        /// </summary>
        [DataMember]
        [ProtoMember(64, IsRequired = false)]
        [PropertyName("Pilot Voice", "Select voice for your ATC communications", 401, "Live", "", "")]
        public string CurrentVoice
        {
            set
            {
            }
        }

        [PropertyName("Voice Pitch", "Changes the pitch of your selected voice", 401, "Live", "", "")]
        [ProtoMember(65)]
        [DataMember]
        public VoicePitchSteps VoicePitch
        {
            // The setter is internal, so only code in the same assembly can assign this setting.
            internal set
            {
            }
        }

        [PropertyName("Default Voice", "Select the default voice for other pilots/ATC", 401, "Live", "", "")]
        [DataMember]
        [ProtoMember(66, IsRequired = false)]
        public string DefaultVoice
        {
            set
            {
            }
        }

        [DataMember]
        [ProtoMember(68)]
        [PropertyName("Clear Scenery Cache", "Clear scenery data cached on local storage", 410)]
        public string ClearCache
        {
            set
            {
            }
        }

        [ProtoMember(69)]
        [DataMember]
        public bool ShowLegacyAircraft
        {
            set
            {
            }
        }

        [ProtoMember(70)]
        [DataMember]
        public bool ShowProAircraft
        {
            set
            {
            }
        }

        /// <summary>
        /// Uses the enum converter like the other enum-valued settings; the third PropertyName
        /// argument is 410, the same as the cache setting above.
        /// </summary>
        [ProtoMember(71)]
        [ValueConverter(typeof(EnumNameConverter))]
        [DataMember]
        [PropertyName("Screenshot Resolution scale", "Resolution scale factor for screenshots", 410)]
        public ScreenshotResolutionScale ScreenshotResolutionScale
        {
            set
            {
            }
        }

        /// <summary>
        /// ProtoIgnore keeps this setting out of the protobuf output while DataMember keeps it in
        /// the data contract format, so its value survives only in the latter.
        /// </summary>
        [PropertyName("Show Username In-Flight", "Display your username in-flight. Uncheck to remain anonymous", 2, "Live", "", "")]
        [ProtoIgnore]
        [DataMember]
        public bool ShowUsernameInFlight
        {
            set
            {
            }
        }

        /// <summary>
        /// IsRequired = false matches protobuf-net's default.
        /// </summary>
        [DataMember]
        [ProtoMember(72, IsRequired = false)]
        public string LastContentManifestETag
        {
            set
            {
            }
        }

        /// <summary>
        /// DataMember only, with no ProtoMember, so protobuf-net skips this array; the same holds
        /// for the two properties below.
        /// </summary>
        [DataMember]
        public string[] TTSVoiceOverrides
        {
            set
            {
            }
        }

        /// <summary>
        /// A get-only auto-property with no attributes, so neither format stores it. It can be
        /// assigned only in a constructor or initializer.
        /// </summary>
        public bool OverrideCustomTTSVoiceSelection { get; }

        [DataMember]
        public bool EnableTTS
        {
            set
            {
            }
        }

        /// <summary>
        /// Only the data contract format stores these per-key map settings.
        /// </summary>
        [DataMember]
        public Dictionary<string, MapSettingsEx> MapSettings
        {
            set
            {
            }
        }

        /// <summary>
        /// The data contract serializer creates instances without calling this constructor, while
        /// protobuf-net calls it by default. As a result, any default assigned here reaches only
        /// objects built by code or by protobuf-net.
        /// </summary>
        public ApplicationSettings()
        {
        }

        /// <summary>
        /// Runs once, before the first use of the type or any of its static members.
        /// </summary>
        static ApplicationSettings()
        {
        }
    }
}
