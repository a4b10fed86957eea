/*
 * Declares the enumerations, delegate signatures, interfaces and small structs shared across the
 * InfiniteRunway namespace; none of it runs any logic. Several enums carry DataContract/EnumMember
 * or ProtoContract/ProtoEnum attributes, so their member names or numbers become part of
 * serialized data, and renaming or renumbering them changes what stored or sent data decodes to.
 * Some enums give one value two names, and two are Flags enums whose members combine as bits.
 * Where zero is not a "none" or "unknown" member, an unset field silently holds whatever member is
 * numbered 0.
 */
namespace Alvatec.InfiniteRunway {
    using System;
    
    
	/// <summary>
	/// Numbering starts at 1 for the contract members and Direct takes 0, so default(DisplayUnits)
	/// is Direct; Direct has no EnumMember attribute, so only the other five names belong to the
	/// data contract.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
    public enum DisplayUnits {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Meters = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Feet = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Miles = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NauticalMiles = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pounds = 5,
        Direct = 0,
    }

	/// <summary>
	/// Left is 0 and so the value of an unset Dock; None is 5, not 0.
	/// </summary>
	public enum Dock {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3,
        Center = 4,
        None = 5,
    }
	
	/// <summary>
	/// Normal is 0 and therefore the default mode.
	/// </summary>
	public enum EditorMode {
        Normal = 0,
        BuildingTexturing = 1,
        ShapeEditing = 2,
        BuildingPlacement = 3,
    }
    
    
	public enum EngineNodeType {
        Uknonwn = 0,
        LowSpeedSpinningPart = 1,
        HighSpeedSpinningPart = 2,
        RotatingPart = 3,
        LowSpeedConePart = 4,
        HighSpeedConePart = 5,
    }
	
	/// <summary>
	/// Ok and None are the same constant 0, so code may compare against either, but a switch can
	/// carry only one of them as a case label; the failure codes run without gaps from 1 to 17.
	/// </summary>
	public enum ErrorCode {
        Ok = 0,
        None = Ok,
        UserNotFound = 1,
        MissingRequestParameters = 2,
        InvalidToken = 3,
        AuthProviderFailure = 4,
        AccountAlreadyInUse = 5,
        ExpiredToken = 6,
        NetworkError = 7,
        EndpointError = 8,
        EndpointNotAuthorized = 9,
        EndpointTimeout = 10,
        NotSupported = 11,
        InvalidInput = 12,
        AccountSuspended = 13,
        ServerNotFound = 14,
        DataNotLoaded = 15,
        AirportNotFound = 16,
        ATCSessionNotFound = 17,
    }
	
	public enum FacilityState {
        Unknown = 0,
        Available = 1,
        NotQualified = 2,
        Occupied = 3,
        NotChecked = 4,
        Checked = 5,
    }
	
	/// <summary>
	/// Every member has EnumMember without a Value, so DataContractSerializer writes the member
	/// name itself; renaming a member changes the serialized text, while the numbers run without
	/// gaps from 0 to 48.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
    public enum FlightDataType {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Airspeed = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Altitude = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Heading = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VerticalSpeed = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AltitudeAGL = 5,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GroundSpeed = 6,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GForces = 7,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        HeadingTrue = 8,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FlightPlanDistanceToDest = 9,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FlightPlanETEToNext = 10,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FlightPlanETEToDest = 11,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FlightPlanLegOffset = 12,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FlightPlanDistanceToNext = 13,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FlightPlanBearingToNext = 14,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FlightPlanNextWaypoint = 15,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NearestAirport = 16,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AirplaneLoad = 17,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ConnectionState = 18,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NearestTraffic = 19,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AssignedRunway = 20,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CurrentFrequency = 21,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Server = 22,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WeatherWinds = 23,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WeatherTemperature = 24,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WeatherPressure = 25,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WeatherVisibility = 26,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NetworkType = 27,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BatteryStatus = 28,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LocalTimeReal = 29,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ZuluTimeReal = 30,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FlightTime = 31,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        N1 = 32,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Yoke = 33,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LocalTime = 34,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ZuluTime = 35,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TimeZone = 36,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CameraLocation = 37,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AirplaneLocation = 38,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FuelFlow = 39,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FuelRemaining = 40,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FuelUsed = 41,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FuelDump = 42,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Landings = 43,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Autopilot = 44,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Bearing1 = 45,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Bearing2 = 46,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VNAV = 47,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AOA = 48,
    }

	/// <summary>
	/// RightToLeft and LeftToRight are second names for Left (0) and Right (1), not separate
	/// values; ToString on 0 may return either name, and a switch cannot list both names of one
	/// value.
	/// </summary>
	public enum FlowLayoutHorizontalDirection {
        Left = 0,
        Right = 1,
        RightToLeft = Left,
        LeftToRight = Right,
        AnchoredCenter = 2,
        Flow = 3,
    }

	/// <summary>
	/// TopToBottom is the same value as Down (0); Up has no second name.
	/// </summary>
	public enum FlowLayoutVerticalDirection {
        Down = 0,
        Up = 1,
        TopToBottom = Down,
    }
	
	/// <summary>
	/// protobuf-net writes enum members as their numbers, so 0, 1 and 2 are what stored settings
	/// hold; the third PropertyNameAttribute argument on each member repeats that member's own
	/// value.
	/// </summary>
	[ProtoBuf.ProtoContract()]
    public enum FrameRateLimit {
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("Settings.Option.Unlimited", "", 0)]
		[ProtoBuf.ProtoEnum()]
        Unlimited = 0,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("30fps", "", 1)]
		[ProtoBuf.ProtoEnum()]
        Thirty = 1,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("60fps", "", 2)]
		[ProtoBuf.ProtoEnum()]
        Sixty = 2,
    }
	
	/// <summary>
	/// Offline is 0, so an unset frequency state reads as Offline.
	/// </summary>
	public enum FrequencyState {
        Offline = 0,
        Connecting = 1,
        Online = 2,
        Observer = 3,
    }

	/// <summary>
	/// Unknown is 0, so an unset field reads as Unknown rather than v20.
	/// </summary>
	public enum GLESVersion {
        Unknown = 0,
        v20 = 1,
        v30 = 2,
    }

	public enum GaugeType {
        VerticalSpeedIndicator = 0,
        AirspeedIndicator = 1,
        FuelIndicator = 2,
    }
	
	/// <summary>
	/// TwoWay is 0 and therefore the default; None is 3, not 0.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
    public enum GraphEdgeDirection {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TwoWay = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Forward = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Backward = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 3,
    }
	
	/// <summary>
	/// Unknown is 0, so default(GraphNodeType) is Unknown.
	/// </summary>
	[System.SerializableAttribute()]
    public enum GraphNodeType {
        Unknown = 0,
        Taxiway = 1,
        End = 2,
        Holdshort = 3,
        RunwayEdge = 4,
        RunwayCenterline = 5,
    }
	
	/// <summary>
	/// Signature for drawing one row of a GroupedListBox: it receives the list, the rendering
	/// context, the row's item, its bounds rectangle, the foreground colour and the row index, and
	/// returns nothing.
	/// </summary>
	public delegate void GroupedRenderingItemDelegate(Alvatec.InfiniteRunway.GroupedListBox list, Alvatec.Framework.RenderingContext context, object item, Microsoft.Xna.Framework.Rectangle bounds, Microsoft.Xna.Framework.Color foreground, int rowIndex);

	/// <summary>
	/// There is no Left member; Top is 0 and the default.
	/// </summary>
	public enum HeaderPosition {
        Top = 0,
        Bottom = 1,
        Right = 2,
    }

	public enum HoldTurnDirection {
        Left = 0,
        Right = 1,
    }
	
	/// <summary>
	/// Two-way conversion contract: Convert maps a value toward targetType and ConvertBack maps the
	/// other way, each also handed an extra parameter object and a CultureInfo for
	/// culture-dependent formatting or parsing.
	/// </summary>
	public interface IAlvatecValueConverter {
        object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture);
        
        object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }
	
	/// <summary>
	/// AddVisibleTiles is handed a List&lt;TileKey&gt;, LoadTiles takes exactly four keys per call
	/// and returns a bool, and IsReady takes no arguments and returns a bool; the interface itself
	/// fixes no call order.
	/// </summary>
	public interface ITileCallback {
        void AddVisibleTiles(System.Collections.Generic.List<Alvatec.Framework.TileKey> visibleTiles);
        
        bool LoadTiles(Alvatec.Framework.TileKey tile1, Alvatec.Framework.TileKey tile2, Alvatec.Framework.TileKey tile3, Alvatec.Framework.TileKey tile4);
        
        bool IsReady();
    }
	
	/// <summary>
	/// Essential is 0 and the default; values rise from Essential to Extra, so a numeric comparison
	/// orders them.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
    public enum ImportanceLevel {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Essential = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Optional = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Extra = 2,
    }
	
	/// <summary>
	/// After the three plain alignments, the From_ members run 3 to 10 in Center/Mouse pairs: Down,
	/// Down_Above, Up, Up_Above.
	/// </summary>
	public enum JogAlignment {
        Top = 0,
        Left = 1,
        Right = 2,
        From_Center_Down = 3,
        From_Mouse_Down = 4,
        From_Center_Down_Above = 5,
        From_Mouse_Down_Above = 6,
        From_Center_Up = 7,
        From_Mouse_Up = 8,
        From_Center_Up_Above = 9,
        From_Mouse_Up_Above = 10,
    }

	public enum JogItemsAlignment {
        Horizontal = 0,
        Vertical = 1,
        Top = 2,
        Bottom = 3,
    }
	
	/// <summary>
	/// The data contract writes the EnumMember Value strings, so serialized data holds "unset",
	/// "English", "Español" or "Français" rather than the short member names, while protobuf-net
	/// stores the numbers 0 to 3; NotSet alone sets CanShow=false and passes -1 as the third
	/// PropertyNameAttribute argument where the other three pass 1.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
    [ProtoBuf.ProtoContract()]
    public enum Locale {
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("NotSet", "", -1, CanShow=false)]
        [System.Runtime.Serialization.EnumMemberAttribute(Value="unset")]
		[ProtoBuf.ProtoEnum()]
        NotSet = 0,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("English", "", 1)]
        [System.Runtime.Serialization.EnumMemberAttribute(Value="English")]
		[ProtoBuf.ProtoEnum()]
        en = 1,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("Español", "", 1)]
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Español")]
		[ProtoBuf.ProtoEnum()]
        es = 2,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("Français", "", 1)]
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Français")]
		[ProtoBuf.ProtoEnum()]
        fr = 3,
    }

	/// <summary>
	/// Values are 0, 8, 16 and 32 rather than consecutive, so they cannot serve as array indices or
	/// be stepped through by incrementing.
	/// </summary>
	public enum LutFormat {
        Png = 0,
        Char = 8,
        HalfFloat = 16,
        Float = 32,
    }

	/// <summary>
	/// OK is 1 here but 0 in MessageBoxResult, so casting a value from one enum to the other
	/// changes its meaning.
	/// </summary>
	public enum MessageBoxButton {
        OKCancel = 0,
        OK = 1,
        YesNo = 2,
    }

	public enum MessageBoxResult {
        OK = 0,
        Cancel = 1,
        Yes = 2,
        No = 3,
    }

	public enum MessageClass {
        Navigation = 0,
        Other = 1,
    }
	
	/// <summary>
	/// Flags enum: the first nine members are single bits from 1 to 256, so they combine with | and
	/// are tested with &amp; or HasFlag.
	/// </summary>
	[System.FlagsAttribute()]
    public enum MessageType {
        ATCOthers = 1,
        Information = 2,
        Warning = 4,
        ATCSelf = 8,
        ATCController = 16,
        Error = 32,
        ViolationWarning = 64,
        ViolationReport = 128,
        Reported = 256,
        /// <summary>
        /// The Master values are Reported (256) plus low bits: MasterWarning 257 = 256 | 1
        /// (ATCOthers), MasterError 258 = 256 | 2 (Information), MasterInformation 259 = 256 | 2 |
        /// 1, so a bit test for Reported, ATCOthers or Information also matches them.
        /// </summary>
        MasterWarning = 257,
        MasterError = 258,
        MasterInformation = 259,
        // Kinds of the controller's messages, as its log names them.
        Text = 1 << 9, RequestLanding, RequestTakeoff, RequestPushback, RequestHoldShort, RequestTaxi, VectorRequest, RequestDeparture,
        /// <summary>
        /// Text is 512 (1 &lt;&lt; 9), and each following name is one more than the last, ending at
        /// RadarContact 525; these are not single bits, so RequestLanding (513 = 512 | 1) passes
        /// HasFlag(ATCOthers), RequestTakeoff (514) passes HasFlag(Information), and only an
        /// equality test tells them apart.
        /// </summary>
        UnableVectorDirection, RequestRerouteToStar, FlightFollowingRequest, SquawkReadback, NewDestination, RadarContact,
    }

	public enum MouseDeviceButton {
        Left = 0,
        Middle = 1,
        Right = 2,
    }

	/// <summary>
	/// Pressed is 0, so an unassigned state reads as Pressed rather than Unchanged.
	/// </summary>
	public enum MouseDeviceButtonState {
        Pressed = 0,
        Unchanged = 1,
        Released = 2,
    }
	
	[ProtoBuf.ProtoContract()]
    public enum MultisamplingQuality {
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("Settings.Option.Off", "", 0)]
		[ProtoBuf.ProtoEnum()]
        Off = 0,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("Settings.Option.On", "", 1)]
		[ProtoBuf.ProtoEnum()]
        On = 1,
    }

	/// <summary>
	/// The four NAV sources take 0 to 3, the two ADF sources 4 and 5, and GPS 6, so any value below
	/// 4 is a NAV member.
	/// </summary>
	public enum NavSource {
        NAV1 = 0,
        NAV2 = 1,
        NAV3 = 2,
        NAV4 = 3,
        ADF1 = 4,
        ADF2 = 5,
        GPS = 6,
    }

	public enum OSMLoadStatus {
        OK = 0,
        Duplicate = 1,
    }
	
	/// <summary>
	/// Low, Medium and High are 0 to 2 in rising order, and protobuf-net stores those numbers, so
	/// reordering or renumbering members changes how saved settings load.
	/// </summary>
	[ProtoBuf.ProtoContract()]
    public enum ObjectDensity {
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("Settings.Option.Low", "", 0)]
		[ProtoBuf.ProtoEnum()]
        Low = 0,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("Settings.Option.Medium", "", 1)]
		[ProtoBuf.ProtoEnum()]
        Medium = 1,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("Settings.Option.High", "", 2)]
		[ProtoBuf.ProtoEnum()]
        High = 2,
    }

	public enum PackageManifestStatus {
        Unavailable = 0,
        UpdatePending = 1,
        Available = 2,
    }

	/// <summary>
	/// DownloadPending (3) is numbered above Downloaded (2) and Failed is 5, so the numbers do not
	/// rank download progress and only equality tests are meaningful.
	/// </summary>
	public enum PackageStatus {
        Downloadable = 0,
        Downloading = 1,
        Downloaded = 2,
        DownloadPending = 3,
        Installing = 4,
        Failed = 5,
    }

	public enum PackageType {
        Model = 0,
        Livery = 1,
        Sound = 2,
        Configuration = 3,
        Generic = 4,
        SharedLiveryFiles = 5,
    }

	public enum PageMode {
        FullMap = 0,
        MapAndFPL = 1,
        FlightPlan = 2,
    }

	/// <summary>
	/// None is 0, the default.
	/// </summary>
	public enum PartType {
        None = 0,
        Instruments = 1,
    }
	
	/// <summary>
	/// None is 6 rather than 0, so a default or unset PlayMode reads as SinglePlayer; protobuf-net
	/// stores these numbers, so changing them changes what saved data decodes to.
	/// </summary>
	[ProtoBuf.ProtoContract()]
    public enum PlayMode {
		[ProtoBuf.ProtoEnum()]
        SinglePlayer = 0,
        [ProtoBuf.ProtoEnum()]
        Multiplayer = 1,
        [ProtoBuf.ProtoEnum()]
        ATC = 2,
        [ProtoBuf.ProtoEnum()]
        Replay = 3,
        [ProtoBuf.ProtoEnum()]
        Intro = 4,
        [ProtoBuf.ProtoEnum()]
        SceneryEditor = 5,
        [ProtoBuf.ProtoEnum()]
        None = 6,
        [ProtoBuf.ProtoEnum()]
        WorldMap = 7,
    }

	public enum PlayState {
        Record = 0,
        Replay = 1,
        Disabled = 2,
    }

	public enum PopoutAlignment {
        Left = 0,
        Right = 1,
    }
	
	/// <summary>
	/// Unknown is 0 and therefore the default.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
    [ProtoBuf.ProtoContract()]
    public enum Precipitation {
        [System.Runtime.Serialization.DataMemberAttribute()]
        [ProtoBuf.ProtoMember(1)]
        Unknown = 0,
        [System.Runtime.Serialization.DataMemberAttribute()]
        [ProtoBuf.ProtoMember(1)]
        Thunderstorms = 1,
        [System.Runtime.Serialization.DataMemberAttribute()]
        [ProtoBuf.ProtoMember(1)]
        Rain = 2,
        [System.Runtime.Serialization.DataMemberAttribute()]
        [ProtoBuf.ProtoMember(1)]
        Snow = 3,
        [System.Runtime.Serialization.DataMemberAttribute()]
        [ProtoBuf.ProtoMember(1)]
        Hail = 4,
        [System.Runtime.Serialization.DataMemberAttribute()]
        [ProtoBuf.ProtoMember(1)]
        Fog = 5,
    }
	
	/// <summary>
	/// Unknown is 0 and the default; Thunderstorm here is a separate member from
	/// Precipitation.Thunderstorms and they are unrelated types.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
    [ProtoBuf.ProtoContract()]
    public enum PrecipitationDescriptor {
        [System.Runtime.Serialization.EnumMemberAttribute()]
		[ProtoBuf.ProtoEnum()]
        Unknown = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
		[ProtoBuf.ProtoEnum()]
        Shallow = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
		[ProtoBuf.ProtoEnum()]
        Partial = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
		[ProtoBuf.ProtoEnum()]
        Patches = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
		[ProtoBuf.ProtoEnum()]
        Drifting = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
		[ProtoBuf.ProtoEnum()]
        Blowing = 5,
        [System.Runtime.Serialization.EnumMemberAttribute()]
		[ProtoBuf.ProtoEnum()]
        Showers = 6,
        [System.Runtime.Serialization.EnumMemberAttribute()]
		[ProtoBuf.ProtoEnum()]
        Thunderstorm = 7,
        [System.Runtime.Serialization.EnumMemberAttribute()]
		[ProtoBuf.ProtoEnum()]
        Freezing = 8,
    }

	/// <summary>
	/// Unknown is -1 and Low is 0, so default(ProfileType) is Low, not Unknown; an unknown profile
	/// holds Unknown only when assigned it.
	/// </summary>
	public enum ProfileType {
        Unknown = -1,
        Low = 0,
        Medium = 1,
        High = 2,
    }

	/// <summary>
	/// Members are declared from 3 down to -11 with no gaps, so a sign test splits the four values
	/// at or above zero from the eleven negative ones, and ActiveWithAutoRenew is the default at 0.
	/// </summary>
	public enum PurchaseStatus {
        NonRenewingSubscription = 3,
        InGracePeriod = 2,
        ActiveWithoutAutoRenew = 1,
        ActiveWithAutoRenew = 0,
        PurchaseIssue = -1,
        ExpiredOutsideGraceInRetryPeriod = -2,
        ExpiredFromBilling = -3,
        FailureToAcceptPriceChange = -4,
        ProductUnavailable = -5,
        VoluntaryExpiration = -6,
        Upgraded = -7,
        RefundedDueToIssue = -8,
        Refunded = -9,
        ExpiredInRetry = -10,
        Paused = -11,
    }

	public enum PushbackState {
        Stopped = 0,
        Active = 1,
        Stopping = 2,
    }

	/// <summary>
	/// The three rendering delegates share one parameter list apart from the list type in first
	/// place, yet as distinct delegate types an instance of one cannot be assigned to a variable of
	/// another; a method group matching the signature converts to whichever is needed.
	/// </summary>
	public delegate void RenderingItemDelegate(Alvatec.InfiniteRunway.ListBox list, Alvatec.Framework.RenderingContext context, object item, Microsoft.Xna.Framework.Rectangle bounds, Microsoft.Xna.Framework.Color foreground, int rowIndex);
	
	public delegate void ResizableRenderingItemDelegate(Alvatec.InfiniteRunway.ResizableListBox list, Alvatec.Framework.RenderingContext context, object item, Microsoft.Xna.Framework.Rectangle bounds, Microsoft.Xna.Framework.Color foreground, int rowIndex);
	
	/// <summary>
	/// Takes a float and an item and returns nothing, the same shape as UpdatingItemDelegate, but
	/// the two are separate types, so a variable of one does not accept an instance of the other.
	/// </summary>
	public delegate void ResizableUpdatingItemDelegate(float p, object item);

	public enum ScalingType {
        Inherit = 0,
        Dpi = 1,
        Resolution = 2,
    }
	
	/// <summary>
	/// ObjectCount (5) and ObjectCountWarning (6) are separate codes, numbered consecutively from 0
	/// to 9 with no gaps.
	/// </summary>
	public enum SceneryCheckErrorCodes {
        NoBoundaryFound = 0,
        ItemOutsideOfBoundary = 1,
        ObjectOnRunway = 2,
        ObjectsOverlaping = 3,
        ObjectProximity = 4,
        ObjectCount = 5,
        ObjectCountWarning = 6,
        BuildingAreaOutOfBounds = 7,
        TaxiwayAreaOutOfBounds = 8,
        TaxiwayNameIncorrect = 9,
    }

	/// <summary>
	/// Ordered Unknown &lt; OK &lt; Warning &lt; Error, so a test of severity &gt;= Warning selects
	/// both warnings and errors.
	/// </summary>
	public enum SceneryCheckSeverity {
        Unknown = 0,
        OK = 1,
        Warning = 2,
        Error = 3,
    }
	
	/// <summary>
	/// None is 10 rather than 0, so a default SceneryObjectType is PolygonBasedBuilding; each
	/// contract member writes its own name through EnumMember.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute()]
    public enum SceneryObjectType {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PolygonBasedBuilding = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Model = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ModelLine = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Marking = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TaxiNode = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TaxiLine = 5,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StartLocation = 6,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pavement = 7,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Runway = 8,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AirportProperties = 9,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 10,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Viewpoint = 11,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AirportBoundary = 12,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Beacon = 13,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LandingGuidanceLight = 14,
        /// <summary>
        /// Building and BuildingColumn are extra names for PolygonBasedBuilding (0) without
        /// EnumMember, so equality checks cannot tell the three apart and a switch can hold only
        /// one of them as a case.
        /// </summary>
        Building = PolygonBasedBuilding,
        BuildingColumn = PolygonBasedBuilding,
    }
	
	/// <summary>
	/// Each name's factor is 2 raised to the member value, e.g. Scale8x is 3 and 1 &lt;&lt; 3 = 8,
	/// and the third PropertyNameAttribute argument repeats that value.
	/// </summary>
	[ProtoBuf.ProtoContract()]
    public enum ScreenshotResolutionScale {
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("1x", "", 0)]
		[ProtoBuf.ProtoEnum()]
        Scale1x = 0,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("2x", "", 1)]
		[ProtoBuf.ProtoEnum()]
        Scale2x = 1,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("4x", "", 2)]
		[ProtoBuf.ProtoEnum()]
        Scale4x = 2,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("8x", "", 3)]
		[ProtoBuf.ProtoEnum()]
        Scale8x = 3,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("16x", "", 4)]
		[ProtoBuf.ProtoEnum()]
        Scale16x = 4,
        [global::Alvatec.Framework.Utils.PropertyNameAttribute("32x", "", 5)]
		[ProtoBuf.ProtoEnum()]
        Scale32x = 5,
    }

	public enum SelectionMethod {
        Direct = 0,
        Jog = 1,
        Dropdown = 2,
        MouseOver = 3,
        Swipe = 4,
    }

	public enum SelectionType {
        Object = 0,
        Point = 1,
        ControlPoint = 2,
        Segment = 3,
    }

	public enum ShapeEditingMode {
        None = 0,
        Taxiway = 1,
        Pavement = 2,
        Building = 3,
    }

	public enum ShapeModifierMode {
        Selection = 0,
        Add = 1,
    }

	public enum SliderOrientation {
        Horizontal = 0,
        Vertical = 1,
    }

	public enum SnappingMode {
        None = 0,
        Snap = 1,
    }

	/// <summary>
	/// Knots is 0 and therefore the default unit.
	/// </summary>
	public enum SpeedUnits {
        Knots = 0,
        MilesPerHour = 1,
        KilometersPerHour = 2,
    }
	
	/// <summary>
	/// Flags enum with Unknown as 0 and None as bit 1; because Unknown is 0,
	/// HasFlag(SpoilerType.Unknown) is true for every value, and None | Flight | ARM combine to 7.
	/// </summary>
	[System.FlagsAttribute()]
    public enum SpoilerType {
        Unknown = 0,
        None = 1,
        Flight = 2,
        ARM = 4,
    }
	
	/// <summary>
	/// Only Invalid (-1) is named; any other int reaches the type by cast, and Enum.IsDefined
	/// returns false for all such values.
	/// </summary>
	public enum StateHandle {
        Invalid = -1,
    }

	/// <summary>
	/// Uniform is 0 and so the default, not None.
	/// </summary>
	public enum Stretch {
        Uniform = 0,
        None = 1,
        UniformToFill = 2,
        Fill = 3,
    }

	/// <summary>
	/// Unknown is 6, so an unset platform reads as iOS.
	/// </summary>
	public enum SubscriptionPurchasePlatform {
        iOS = 0,
        Android = 1,
        Windows = 2,
        AdminDashboard = 3,
        Stripe = 4,
        WindowsPhone = 5,
        Unknown = 6,
    }

	public enum SystemStatus {
        Unknown = 0,
        OK = 1,
        Connecting = 2,
        Warning = 3,
        Error = 4,
    }

	public enum SystemStatusType {
        Weather = 0,
        Token = 1,
        LiveAPI = 2,
        LiveServer = 3,
        TileServer = 4,
    }

	public enum TaxiwayGraphState {
        Unknown = 0,
        Unreachable = 1,
        Partial = 2,
        OK = 3,
    }

	/// <summary>
	/// Mutable pair of floats copied on assignment; a new instance has both fields at 0, and
	/// nothing here keeps MinElevation at or below MaxElevation.
	/// </summary>
	public struct TerrainElevationTileMetadata {
        public float MinElevation;
        public float MaxElevation;
    }

	public enum TextWrapping {
        NoWrap = 0,
        Wrap = 1,
        WrapWithOverflow = 2,
    }

	/// <summary>
	/// Undefined is 0, the default.
	/// </summary>
	public enum ToFromIndicator {
        Undefined = 0,
        To = 1,
        From = 2,
    }
    
    
	/// <summary>
	/// Groups index and vertex counts and offsets, three graphics resource handles, material and
	/// primitive indices and byte-sized settings into one value; as a struct with public fields it
	/// is copied on assignment, so editing a copy read from a List indexer leaves the stored
	/// element unchanged.
	/// </summary>
	internal struct UberCall {
        public int StartIndex;
        public int PrimitiveCount;
        public int VertexOffset;
        public int VertexCount;
        public Microsoft.Xna.Framework.Graphics.GraphicsResourceHandle IndexBufferHandle;
        public Microsoft.Xna.Framework.Graphics.GraphicsResourceHandle VertexBufferHandle;
        public Microsoft.Xna.Framework.Graphics.GraphicsResourceHandle UberEffectHandle;
        public int MaterialIndex;
        public int PrimitiveIndex;
        public BufferType BufferType;
        /// <summary>
        /// NonUniformScale, LayerIndex and Output are bytes, so each holds 0 to 255 and wraps past
        /// 255 in unchecked arithmetic.
        /// </summary>
        public byte NonUniformScale;
        public byte LayerIndex;
        public byte Output;
    }
	
	/// <summary>
	/// The float p is passed alongside the item with no range fixed by the type; see
	/// ResizableUpdatingItemDelegate for the same shape as a separate type.
	/// </summary>
	public delegate void UpdatingItemDelegate(float p, object item);
}
