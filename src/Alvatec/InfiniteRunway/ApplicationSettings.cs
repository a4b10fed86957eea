/*
 * Holds the game's saved user settings in one shared object whose members are marked for both
 * DataContract and protobuf serialization, with PropertyName and ValueConverter attributes on the
 * ones offered as settings entries. The static Instance holds the current object. Field
 * initializers and the constructor supply the defaults. Several setters act on the running game:
 * while the settings page is current, some changes first show a ModalAlert and store the value, or
 * another one, from its callback; other setters push the new value to the game or the sign-in
 * manager at once. EnumNameConverter turns an enum value into the localized text named by the
 * PropertyName attribute on its enum member.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Alvatec.Framework.Utils;
using Alvatec.InfiniteRunway.Resources;
using System.Globalization;

namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Each ProtoMember tag identifies its member in protobuf data, so a tag must stay unique and
	/// keep its member for saved data to load. Tags need not follow declaration order, as with 24
	/// and 25 or 72 here. Members lacking DataMember or ProtoMember are left out of the matching
	/// format.
	/// </summary>
	[DataContract]
	[ProtoBuf.ProtoContract]
	public class ApplicationSettings
	{
		/// <summary>
		/// Nothing here creates an instance lazily; Instance stays null until something assigns it,
		/// so reading it earlier yields null.
		/// </summary>
		private static ApplicationSettings instance;

		public static ApplicationSettings Instance {
			get { return instance; }
			set { instance = value; }
		}

		#region generic settings

		[DataMember]
		[ProtoBuf.ProtoMember(1)]
		public FlightStatistics Statistics { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(2)]
		public Situation Situation { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(3)]
		public Vector3 AccelerometerCalibration { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(5)]
		public string Username {
			get { return this.username; }
			set {
				this.username = value;
			}
		}

		/// <summary>
		/// EnumNameConverter makes the entry display the localized name of the chosen enum member
		/// rather than its identifier.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(7)]
		[PropertyName("Settings.General.ControlSensitivity.Title", "Settings.General.ControlSensitivity.Subtitle", 3)]
		[ValueConverter(typeof(EnumNameConverter))]
		public ControlSensitivity ControlSensitivity { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(8)]
		[PropertyName("Settings.General.InterfaceTimeout.Title", "Settings.General.InterfaceTimeout.Subtitle", 2)]
		[ValueConverter(typeof(EnumNameConverter))]
		public ControlsTimeout ControlsTimeout { get; set; }

		/// <summary>
		/// IsRequired makes protobuf-net write the value even when it equals the default, so a
		/// saved false is still present in the data.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(9, IsRequired = true)]
		[PropertyName("Settings.General.ShowAirportNames.Title", "Settings.General.ShowAirportNames.Subtitle", 4)]
		public bool ShowAirportNames { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(10, IsRequired = true)]
		[PropertyName("Settings.General.LandingAid.Title", "Settings.General.LandingAid.Subtitle", 4)]
		public bool EnableRunwayGlideSlopeHelpers { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(12)]
		[Obsolete]
		public bool EnableQuickCalibrate { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(13, IsRequired = true)]
		public bool DisableCrash { get; set; }

		/// <summary>
		/// The aileron input, in percent, past which the autopilot disengages online; whether it
		/// may hold more than 20 degrees of bank in flight.
		/// </summary>
		public float APAutoDisengageThreshold { get; set; }

		/// <summary>
		/// Neither this nor APAutoDisengageThreshold carries DataMember or ProtoMember, so both are
		/// left out of the saved data and hold their type defaults (false and 0) on every new
		/// object.
		/// </summary>
		public bool APAllowInFlight { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(15)]
		public int UsageCount { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(16, IsRequired = true)]
		public bool AppReviewed { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(17)]
		public int ReviewRequestCount { get; set; }

        [DataMember]
        [ProtoBuf.ProtoMember(23)]
		[PropertyName("Settings.General.InvertVerticalCameraMotion.Title", "Settings.General.InvertVerticalCameraMotion.Subtitle", 5)]
		public bool InvertVerticalCameraMotion
		{
			get { return this.invertVerticalCameraMotion; }
			set { this.invertVerticalCameraMotion = value; }
		}

		[DataMember]
		[ProtoBuf.ProtoMember(25)]
		[PropertyName("Settings.General.InvertCockpitCameraMotion.Title", "Settings.General.InvertCockpitCameraMotion.Subtitle", 6)]
		public bool InvertCockpitCameraMotion { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(24)]
		[PropertyName("Settings.General.AutoSetStartAirport.Title", "Settings.General.AutoSetStartAirport.Subtitle", 6)]
		public bool AutoSetStartAirport { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(28)]
		[PropertyName("Settings.General.AutoCoordination.Title", "Settings.General.AutoCoordination.Subtitle", 8)]
		public bool AutoCoordination { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(29)]
		[PropertyName("Settings.General.HideStatusBar.Title", "Settings.General.HideStatusBar.Subtitle", 2)]
		public bool HideStatusBar { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(31)]
		[PropertyName("Settings.Multiplayer.HideAirplaneNames.Title", "Settings.Multiplayer.HideAirplaneNames.Subtitle", 2, "Live", "", "", true, "not available")]
		public bool HideMultiplayerNames
		{
			get { return this.hideMultiplayerNames; }
			set { this.hideMultiplayerNames = value; }
		}

		[DataMember]
		[ProtoBuf.ProtoMember(32)]
		[PropertyName("Settings.Multiplayer.HideAirplaneDots.Title", "Settings.Multiplayer.HideAirplaneDots.Subtitle", 2, "Live", "", "", true, "not available")]
		public bool HideMultiplayerDots
		{
			get { return this.hideMultiplayerDots; }
			set { this.hideMultiplayerDots = value; }
		}

		[DataMember]
		[ProtoBuf.ProtoMember(41)]
		[PropertyName("Settings.Multiplayer.EnableAirplaneDownloadsOverCellular.Title", "Settings.Multiplayer.EnableAirplaneDownloadsOverCellular.Subtitle", 2, "Live", "", "", true, "not available")]
		public bool EnableAirplaneDownloadsOverCellular
		{
			get { return this.enableAirplaneDownloadsOverCellular; }
			set { this.enableAirplaneDownloadsOverCellular = value; }
		}

		/// <summary>
		/// Nothing in this class sets this flag; the graphics setters below only store their
		/// values.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(33)]
		public bool GraphicsSettingsChanged
		{
			get { return this.graphicsSettingsChanged; }
			set { this.graphicsSettingsChanged = value; }
		}

		[DataMember]
		[ProtoBuf.ProtoMember(34)]
		[PropertyName("Settings.Graphics.RenderingQuality.Title", "Settings.Graphics.RenderingQuality.Subtitle", 2, "Advanced", "", "", true, "not available")]
		[ValueConverter(typeof(EnumNameConverter))]
		public RenderingQuality RenderingQuality {
			get { return renderingQuality; }
			set {
				renderingQuality = value;
			}
		}

		[DataMember]
		[ProtoBuf.ProtoMember(72)]
		[PropertyName("Settings.Graphics.ObjectDensity.Title", "Settings.Graphics.ObjectDensity.Subtitle", 2, "Advanced", "", "", true, "not available")]
		[ValueConverter(typeof(EnumNameConverter))]
		public ObjectDensity ObjectDensity {
			get { return objectDensity; }
			set {
				objectDensity = value;
			}
		}

		[DataMember]
		[ProtoBuf.ProtoMember(35)]
		[PropertyName("Settings.Graphics.RenderingResolution.Title", "Settings.Graphics.RenderingResolution.Subtitle", 2, "Advanced", "", "", true, "not available")]
		[ValueConverter(typeof(EnumNameConverter))]
		public RenderingResolution RenderingResolution {
			get { return this.renderingResolution; }
			set {
				this.renderingResolution = value;
			}
		}

		/// <summary>
		/// Of all the entries here, only this one sets EnabledInFlight, and it sets it to false.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(36)]
		[PropertyName("Settings.Graphics.TextureQuality.Title", "Settings.Graphics.TextureQuality.Subtitle", 2, "Advanced", "", "", true, "not available", EnabledInFlight = false)]
		[ValueConverter(typeof(EnumNameConverter))]
		public TextureQuality TextureQuality {
			get { return textureQuality; }
			set {
				textureQuality = value;
			}
		}

		[DataMember]
		[ProtoBuf.ProtoMember(37)]
		[PropertyName("Settings.Graphics.AntiAliasing.Title", "Settings.Graphics.AntiAliasing.Subtitle", 2, "Advanced", "", "", true, "not available")]
		[ValueConverter(typeof(EnumNameConverter))]
		public MultisamplingQuality MultisamplingQuality {
			get { return multisampling; }
			set {
				multisampling = value;
			}
		}

		/// <summary>
		/// The setter only defers the store when three things hold together: the settings page is
		/// current, the new value is None, and None differs from the stored value. In that case the
		/// setter returns without storing anything, and the field changes only inside the alert
		/// callback. There, Cancel is passed as the main label, and None is stored only for a
		/// result other than MainAction. Example: on the settings page, moving from Low to None
		/// leaves Low in place if the result is MainAction. Off that page, or for any other value,
		/// the value is stored at once.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(40)]
		[PropertyName("Settings.Multiplayer.LiveAirplaneDensity.Title", "Settings.Multiplayer.LiveAirplaneDensity.Subtitle", 2, "Live", "", "", true, "not available")]
		[ValueConverter(typeof(EnumNameConverter))]
		public LiveAirplaneDensity LiveAirplaneDensity {
			get { return liveAirplaneDensity; }
			set {
				if (WindowContainer.Instance != null && WindowContainer.Instance.CurrentPage != null && WindowContainer.Instance.CurrentPage.GetType() == typeof(SettingsPage) &&
					value == LiveAirplaneDensity.None && this.liveAirplaneDensity != value)
				{
					ModalAlert.Show(
						AppResources.Global_Warning.ToUpper(),
						AppResources.Settings_Multiplayer_LiveAirplaneDensityNoneWarning,
						AppResources.Global_Cancel,
						AppResources.Global_Confirm,
						(ModalAlert.ModalAlertResult res) =>
						{
							if (res != ModalAlert.ModalAlertResult.MainAction)
							{
								this.liveAirplaneDensity = value;
							}
						});
				}
				else
				{
					this.liveAirplaneDensity = value;
				}
			}
		}
        
		/// <summary>
		/// The store happens before the game is told, so setFullscreenModeFromSettings sees the new
		/// value. Any serializer that fills members through this property also triggers the call
		/// whenever a game instance exists. This flag is separate from fullscreenMode; setting one
		/// leaves the other unchanged.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(55)]
		public bool IsFullScreen {
			get { return isFullScreen; }
			set {
				isFullScreen = value;
				if (InfiniteRunwayGame.Instance != null)
				{
					InfiniteRunwayGame.Instance.setFullscreenModeFromSettings();
				}
			}
		}
		
		[DataMember]
		[ProtoBuf.ProtoMember(42)]
		public Guid PreferredSession { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(44)]
		public string LastSplashScreenUrl { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(45)]
		[PropertyName("Settings.General.ForeFlight.Title", "Settings.General.ForeFlight.Subtitle", 50)]
		public bool EnableForeFlightLink { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(46)]
		public float TextToSpeechVolume { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(47)]
		public float GeneralVolume { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(48)]
		public bool DiagnosticMode { get; set; }

		/// <summary>
		/// Only DataContract serialization carries this map because it has no ProtoMember. The
		/// initializer makes it an empty dictionary rather than null on a freshly constructed
		/// object.
		/// </summary>
		[DataMember]
		public Dictionary<string, MapControl.MapSettingsEx> MapSettings { get; set; } = new Dictionary<string, MapControl.MapSettingsEx>();

		/// <summary>
		/// Address of the tile server the terrain and the map load their tiles from.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(83)]
		public string TileServer { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(52)]
		[PropertyName("Settings.General.Connect.Title", "Settings.General.Connect.Subtitle", 50)]
		public bool EnableAPIServer { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(56)]
		public PlayMode LastPlayMode {
			get { return this.lastPlayMode; }
			set { this.lastPlayMode = value; }
		}

		/// <summary>
		/// The guard matches the one on LiveAirplaneDensity, but here both outcomes store a value.
		/// A result other than MainAction stores Sixty; MainAction stores Thirty. Example: from
		/// Thirty, choosing Sixty and answering MainAction leaves Thirty. From any other stored
		/// value, the same answer changes the setting to Thirty. Until the callback runs, the
		/// setter stores nothing.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(58)]
		[PropertyName("Settings.Graphics.FrameRateLimit.Title", "Settings.Graphics.FrameRateLimit.Subtitle", 40, "Advanced", "", "", true, "not available")]
		[ValueConverter(typeof(EnumNameConverter))]
		public FrameRateLimit FrameRateLimit
		{
			get { return frameRateLimit; }
			set
			{
				if (WindowContainer.Instance != null && WindowContainer.Instance.CurrentPage != null && WindowContainer.Instance.CurrentPage.GetType() == typeof(SettingsPage) && value == FrameRateLimit.Sixty && this.frameRateLimit != value)
				{
					ModalAlert.Show(
						AppResources.Global_Warning,
						AppResources.Settings_Graphics_FrameRateLimitWarning,
						AppResources.Global_Cancel,
						AppResources.Global_Confirm,
						(ModalAlert.ModalAlertResult res) =>
						{
							if (res != ModalAlert.ModalAlertResult.MainAction)
							{
								this.frameRateLimit = value;
							}
							else
							{
								this.frameRateLimit = FrameRateLimit.Thirty;
							}
						});
				}
				else
				{
					this.frameRateLimit = value;
				}
			}
		}

		[DataMember]
		[ProtoBuf.ProtoMember(59)]
		[PropertyName("Settings.General.ShowTouches.Title", "Settings.General.ShowTouches.Subtitle", 401)]
		public bool EnableVisualTouches {
			get { return this.enableVisualtouches; }
			set { this.enableVisualtouches = value; }
		}

		[DataMember]
		[ProtoBuf.ProtoMember(60)]
		[PropertyName("Settings.General.WeightUnits.Title", "Settings.General.WeightUnits.Subtitle", 402)]
		[ValueConverter(typeof(EnumNameConverter))]
		public WeightUnits WeightUnits {
			get { return weightUnits; }
			set {
				weightUnits = value;
			}
		}

		[DataMember]
		[ProtoBuf.ProtoMember(61)]
		[PropertyName("Settings.General.AutomaticLowPower.Title", "Settings.General.AutomaticLowPower.Subtitle", 401)]
		public bool LowPowerModeAutoSwitch {
			get { return this.lowPowerModeAutoSwitch; }
			set { this.lowPowerModeAutoSwitch = value; }
		}

		[DataMember]
		[ProtoBuf.ProtoMember(62)]
		[PropertyName("Settings.General.AutomaticEngineStart.Title", "Settings.General.AutomaticEngineStart.Subtitle", 401)]
		public bool AutoStartEngine {
			get { return this.autoStartEngine; }
			set { this.autoStartEngine = value; }
		}

		[DataMember]
		[ProtoBuf.ProtoMember(63)]
		[PropertyName("Settings.General.ShowPerformanceMetrics.Title", "Settings.General.ShowPerformanceMetrics.Subtitle", 403)]
		public PerformanceMetricsVerbosity ShowPerformanceMetrics { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(64)]
		[PropertyName("Settings.Multiplayer.CurrentVoice.Title", "Settings.Multiplayer.CurrentVoice.Subtitle", 401, "Live", "", "", true, "not available")]
		public string CurrentVoice {
			get { return this.currentVoice; }
			set { this.currentVoice = value; }
		}

		/// <summary>
		/// The setter is internal, so only code in the same assembly can change the pitch; the
		/// constructor starts it at Normal.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(65)]
		[PropertyName("Settings.Multiplayer.VoicePitch.Title", "Settings.Multiplayer.VoicePitch.Subtitle", 401, "Live", "", "", true, "not available")]
		public VoicePitchSteps VoicePitch { get; internal set; }

		[DataMember]
		[ProtoBuf.ProtoMember(66)]
		[PropertyName("Settings.Multiplayer.DefaultVoice.Title", "Settings.Multiplayer.DefaultVoice.Subtitle", 401, "Live", "", "", true, "not available")]
		public string DefaultVoice {
			get { return this.defaultVoice; }
			set { this.defaultVoice = value; }
		}

		[DataMember]
		[ProtoBuf.ProtoMember(68)]
		[PropertyName("Settings.General.ClearSceneryCache.Title", "Settings.General.ClearSceneryCache.Subtitle", 410)]
		public string ClearCache { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(69)]
		public bool ShowLegacyAircraft { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(70)]
		public bool ShowProAircraft { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(71)]
		[PropertyName("Settings.General.ScreenshotResolutionScale.Title", "Settings.General.ScreenshotResolutionScale.Subtitle", 410)]
		[ValueConverter(typeof(EnumNameConverter))]
		public ScreenshotResolutionScale ScreenshotResolutionScale {
			get { return this.screenshotResolutionScale; }
			set {
				this.screenshotResolutionScale = value;
			}
		}

		/// <summary>
		/// ProtoIgnore keeps this out of protobuf data, so only the DataContract form saves it.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoIgnore]
		[PropertyName("Settings.Multiplayer.ShowUsernameInFlight.Title", "Settings.Multiplayer.ShowUsernameInFlight.Subtitle", 2, "Live", "", "", true, "not available")]
		public bool ShowUsernameInFlight
		{
			get { return showUsernameInFlight; }
			set
			{
				// The local value is stored first, whether or not the account can be updated. The
				// sign-in manager is then called only when it exists, the user is logged in, and
				// its Status disagrees with the new value. This avoids a redundant update when the
				// two already match.
				showUsernameInFlight = value;

				if (InfiniteRunwayGame.Instance?.AuthManager != null && InfiniteRunwayGame.Instance.AuthManager.Status.LoggedIn)
				{
					if (InfiniteRunwayGame.Instance.AuthManager.Status.ShowUsernameInFlight != showUsernameInFlight)
					{
						if (InfiniteRunwayGame.Instance != null)
						{
							InfiniteRunwayGame.Instance.AuthManager.UpdateUsernameInGameSetting(showUsernameInFlight);
						}
					}
				}
			}
		}

		[DataMember]
		[ProtoBuf.ProtoMember(73)]
		public string LastContentManifestETag { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(75)]
		public string ProfilePictureTemplate { get; set; }

		/// <summary>
		/// Reading this property can change state. While the field is NotSet, the getter picks a
		/// locale whose member name equals the two-letter name of CurrentUICulture, or falls back
		/// to en. It then applies the culture with the flag true before returning. The nested
		/// CurrentLocale read at the SetCultureInfo call re-enters the getter, which now takes the
		/// else branch because the field is already set.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(74)]
		[ValueConverter(typeof(EnumNameConverter))]
		[PropertyName("Settings.General.Language.Title", "Settings.General.Language.Subtitle", 0)]
		public Locale CurrentLocale
		{
			get
			{
				if (this.currentLocale == Locale.NotSet)
				{
					Locale l;
					if (Enum.TryParse<Locale>(System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, out l))
					{
						this.currentLocale = l;
					}
					else
					{
						this.currentLocale = Locale.en;
					}

					InfiniteRunwayGame.SetCultureInfo(new CultureInfo(CurrentLocale.ToString()), true);

					return this.currentLocale;
				}
				else
				{
					return this.currentLocale;
				}
			}
			set
			{
				// The labels are passed in the reverse order of the other prompts, and the change
				// is applied only on the main action result. Applying it sets the culture without the
				// flag passed elsewhere and saves at once.
				if (WindowContainer.Instance != null && WindowContainer.Instance.CurrentPage != null && WindowContainer.Instance.CurrentPage.GetType() == typeof(SettingsPage) &&
					this.currentLocale != value)
				{
					ModalAlert.Show(
						AppResources.Global_Warning,
						AppResources.Settings_General_LanguageChangeWarning,
						AppResources.Global_Confirm,
						AppResources.Global_Cancel,
						(ModalAlert.ModalAlertResult res) =>
						{
							if (res == ModalAlert.ModalAlertResult.MainAction)
							{
								InfiniteRunwayGame.SetCultureInfo(new CultureInfo(value.ToString()), false);
								this.currentLocale = value;
								InfiniteRunwayGame.Instance.SaveSettings();
							}
						});
				}
				else
				{
					// Off the settings page, or when the value is unchanged, an assignment only
					// takes effect while no locale has been stored. A NotSet value becomes en.
					// Example: with the field at de, assigning fr from elsewhere leaves de. With
					// the field at NotSet, assigning NotSet stores en and applies it.
					if (this.currentLocale == Locale.NotSet)
					{
						if(value == Locale.NotSet)
						{
							value = Locale.en;
						}
						//we do not alert the application restart when value is not set yet
						this.currentLocale = value;
						InfiniteRunwayGame.SetCultureInfo(new CultureInfo(value.ToString()), true);
					}
				}

			}
		}

		/// <summary>
		/// Address of the cloud services (sign-in, configuration, sessions, logbook, weather,
		/// purchases); every ApiCall server is reached here.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(76)]
		public string CloudServer { get; set; }

		/// <summary>
		/// Address of the live multiplayer server (udp://host:port) a live session connects to.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(86)]
		public string LiveServer { get; set; }

		/// <summary>
		/// The account's e-mail ("Tap to Set" while none is set) and the hash of its password
		/// (CryptoHelper.GetHash), kept by the e-mail sign-in page.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(87)]
		public string Email { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(88)]
		public byte[] Password { get; set; }

		/// <summary>
		/// This flag is saved under its own tag and is unrelated to IsFullScreen, whose setter does
		/// not touch it.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(77)]
		public bool fullscreenMode { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(78)]
		public bool VerticleSync { get; set; }

		/// <summary>
		/// The callsigns chosen on the callsign page, e.g. "BAW042" and "N0A011".
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(84)]
		public string CallSignForAirline { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(85)]
		public string CallSignForGA { get; set; }

		/// <summary>
		/// Frames a second at most; 0 lets the game run without a fixed time step.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(79)]
		public int MaxRefreshRate { get; set; }

		[DataMember]
		[ProtoBuf.ProtoMember(80)]
		public int AntiAliasingSamplingN0 { get; set; }

		/// <summary>
		/// The constructor starts this at 1280 by 720.
		/// </summary>
		[DataMember]
		[ProtoBuf.ProtoMember(81)]
		public Resolution Resolution { get; set; }
        #endregion generic settings

        /// <summary>
        /// Like MapSettings and EnableTTS, this has no ProtoMember, so it is saved only in the
        /// DataContract form; it starts as null.
        /// </summary>
        [DataMember]
        public string[] TTSVoiceOverrides { get; set; } = null;
        /// <summary>
        /// Computed and not saved. It is true only when the override array exists and holds at
        /// least one entry; both null and empty arrays give false.
        /// </summary>
        public bool OverrideCustomTTSVoiceSelection { get { return TTSVoiceOverrides != null ? TTSVoiceOverrides.Length != 0 : false; } }
        [DataMember]
        public bool EnableTTS { get; set; } = false;

        #region private
        /// <summary>
        /// Backing fields without an initializer start at their type's default: false, null, or the
        /// zero value of the enum.
        /// </summary>
        private string username;
        private bool invertVerticalCameraMotion;
        private bool hideMultiplayerNames;
        private bool hideMultiplayerDots;
        private bool enableAirplaneDownloadsOverCellular;
        private bool graphicsSettingsChanged;
        private MultisamplingQuality multisampling;
        private bool isFullScreen;
        private PlayMode lastPlayMode;
        private bool enableVisualtouches;
        private WeightUnits weightUnits;
        private bool lowPowerModeAutoSwitch;
        private Locale currentLocale;

        /// <summary>
        /// Field initializers run before the constructor body, so these defaults hold on every new
        /// object, even though the constructor never assigns these properties.
        /// </summary>
        private RenderingQuality renderingQuality = RenderingQuality.High;
        private ObjectDensity objectDensity = ObjectDensity.High;
        private RenderingResolution renderingResolution = RenderingResolution.High;
        private TextureQuality textureQuality = TextureQuality.Medium;
        private LiveAirplaneDensity liveAirplaneDensity = LiveAirplaneDensity.Low;

        private FrameRateLimit frameRateLimit = FrameRateLimit.Thirty;
        private bool autoStartEngine = true;
        private string currentVoice = string.Empty;
        private string defaultVoice = string.Empty;
		/// <summary>
		/// The username shows in flight by default, and the ShowUsernameInFlight setter is not run
		/// by this initializer, so no account update is triggered.
		/// </summary>
		private ScreenshotResolutionScale screenshotResolutionScale = ScreenshotResolutionScale.Scale4x;
		private bool showUsernameInFlight = true;

		#endregion private

		/// <summary>
		/// The constructor assigns only auto-properties. None of the setters that show alerts or
		/// call into the game run during construction.
		/// </summary>
		public ApplicationSettings()
		{
			// initialize some defaults
			AccelerometerCalibration = new Vector3();
			// A fresh FlightStatistics means Statistics is never null on a newly constructed
			// object.
			Statistics = new FlightStatistics();
			EnableRunwayGlideSlopeHelpers = true;
			ControlsTimeout = ControlsTimeout.FiveSeconds;
            AutoCoordination = true;
			TextToSpeechVolume = 1f;
			GeneralVolume = 1f;
			ShowPerformanceMetrics = PerformanceMetricsVerbosity.Off;
			VoicePitch = VoicePitchSteps.Normal;
			CloudServer = "http://127.0.0.1:5080/";
			LiveServer = "udp://127.0.0.1:10100";
			Email = "Tap to Set";
			TileServer = "http://127.0.0.1:5080/tiles/";
			VerticleSync = true;
			// A limit of 60 applies until a saved value replaces it, and vertical sync starts on.
			MaxRefreshRate = 60;
			Resolution = new Resolution(1280, 720);
		}
    }

	/// <summary>
	/// Used through ValueConverter on enum-typed settings entries. Convert has no reverse:
	/// ConvertBack always throws NotImplementedException, so any binding must be one way.
	/// </summary>
	public class EnumNameConverter : IAlvatecValueConverter
	{
		/// <summary>
		/// Convert scans the public members of the value's runtime type for one whose name equals
		/// value.ToString(). The first match that has a PropertyNameAttribute determines the
		/// result, which is the localized string for its Name key, or the key itself when the
		/// resource lookup gives null or empty. If no member matches, the value is returned
		/// unchanged; this includes a combined flags value whose text is "A, B". A null value
		/// throws NullReferenceException at GetType.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// return the enum's name attribute
			foreach (System.Reflection.MemberInfo mi in value.GetType().GetMembers())
			{
				if (mi.Name == value.ToString())
				{
					var att = mi.GetCustomAttributes(typeof(PropertyNameAttribute), false) as object[];

					// A member that matches by name but has no attribute does not end the scan;
					// when several attributes are present, only the first one is used.
					if (att != null && att.Length > 0)
					{
						var pnAtt = att[0] as PropertyNameAttribute;
						string localizedResult = AppResources.ResourceManager.GetString(pnAtt.Name);
						if (!string.IsNullOrEmpty(localizedResult))
						{
							return localizedResult;
						}
						else
						{
                            return pnAtt.Name;
						}
					}
				}
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
