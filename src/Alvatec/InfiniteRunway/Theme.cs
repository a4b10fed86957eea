/*
 * Holds the app-wide styling values that UI code reads directly: colors for chrome, map layers,
 * approaches, sliders and status, plus base text sizes, font family names and icon strings. Almost
 * everything is a public static field or const that needs no setup. The one piece with a required
 * order is Glyphs.Aircraft, whose static constructor fills a lookup table before FromClass can
 * answer. Callers combine a family name with a text size through UIUtils.GetFontForCurrentDpi to
 * get a DPI-scaled font handle, as UpgradeButton does. Glyph strings must be drawn in the RenleLix
 * family to appear as icons.
 */
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class Theme
    {
        /// <summary>
        /// Same value as Fonts.Segoe. FontTypes.Medium is defined from this constant, so editing it
        /// moves that alias too but leaves Fonts.Segoe unchanged.
        /// </summary>
        public const string DefaultFontFamily = "SegoeWP";
        /// <summary>
        /// Same string as Fonts.RenleLix, the icon font that renders every entry in Glyphs.
        /// </summary>
        public const string DefaultGlyphFontFamily = "RenleLix";

        /// <summary>
        /// The float constructor takes channels from 0 to 1, so each 0 to 255 component is divided
        /// by 255. The f suffix keeps that division in floating point, since 5 / 255 in integers
        /// would be 0. With no alpha argument the color is opaque. These are mutable statics, not
        /// readonly, so an assignment anywhere recolors every later draw that reads them.
        /// </summary>
        public static Color DarkBlueColor = new Color(5.0f / 255, 17.0f / 255, 25.0f / 255);
        public static Color LightBlueColor = new Color(31.0f / 255, 51.0f / 255, 66.0f / 255);
        public static Color OrangeColor = new Color(250.0f / 255, 152.0f / 255, 34.0f / 255);
        public static Color ModalBlueColor = new Color(25f / 255, 41f / 255, 53f / 255, 1f);
        public static Color SecondaryButtonColor = new Color(60f / 255, 65f / 255, 69f / 255, 1f);
        public static Color PRIMARY_BLUE = new Color(0f, 105f / 255, 205f / 255, 1f);
        public static Color WHITE = Color.White;

        /// <summary>
        /// From here the byte constructor takes 0 to 255 integers directly, so no division is
        /// needed.
        /// </summary>
        public static Color LightGreenColor = new Color(153, 255, 153);
        public static Color ControlledAirportColor = new Color(45, 129, 249);
        public static Color UncontrolledAirportColor = new Color(239, 0, 252);
        public static Color SelectedMapItemColor = Color.Violet;
        public static Color CoastlineColor = new Color(110, 118, 150);
        public static Color StateLineColor = new Color(103, 127, 152);
        public static Color AirspaceBColor = new Color(50, 151, 252);
        public static Color AirspaceCColor = new Color(212, 0, 161);
        public static Color AirspaceDColor = new Color(156, 197, 250);
        public static Color VORLinesColor = new Color(251, 251, 251);
        public static Color FIRColor = new Color(192, 192, 192);
        public static Color VORItemColor = new Color(185, 184, 208);
        public static Color FixColor = new Color(91, 224, 239);
        /// <summary>
        /// Has the same components as VORItemColor, so these two map items look alike unless one
        /// field is reassigned.
        /// </summary>
        public static Color NDBColor = new Color(185, 184, 208);
        public static Color ValidParkingColor = Color.LightBlue;
        public static Color InvalidParkingColor = new Color(128, 64, 64);
        public static Color RunwayColor = new Color(217, 217, 217);

        /// <summary>
        /// The four-argument byte form with alpha 255 keeps these opaque. The edge shade differs
        /// from the center only by a higher red channel, 220 against 180.
        /// </summary>
        public static Color ILSApproachCenterColor = new Color(180, 100, 100, 255);
        public static Color ILSApproachEdgeColor = new Color(220, 100, 100, 255);
        public static Color GPSApproachColor = Color.Gray;

        /// <summary>
        /// Back to the float constructor: 0.55 in every channel is a mid gray, about 140 of 255.
        /// </summary>
        public static Color ScrollbarBackgroundColor = new Color(0.55f, 0.55f, 0.55f, 1f);
        /// <summary>
        /// Black at 40% alpha lets content behind show through. CanvasBackgroundColor uses 70% and
        /// TransparentListBackground 25%, so the three differ only in opacity.
        /// </summary>
        public static Color TransparentBackground = new Color(0f, 0f, 0f, 0.4f);
        public static Color CanvasBackgroundColor = new Color(0f, 0f, 0f, 0.7f);
        
        public static Color TransparentListBackground = new Color(0f, 0f, 0f, 0.25f);

        /// <summary>
        /// Track and thumb keep partial alpha. The disabled pair below darkens the thumb from 0.6
        /// to 0.2 gray and raises the track alpha from 0.3 to 0.5.
        /// </summary>
        public static Color SliderTrackColor = new Color(0.1f, 0.1f, 0.1f, 0.3f);
        public static Color SliderThumbColor = new Color(0.6f, 0.6f, 0.6f, 0.5f);

        public static Color SliderDisabledTrackColor = new Color(0.1f, 0.1f, 0.1f, 0.5f);
        public static Color SliderDisabledThumbColor = new Color(0.2f, 0.2f, 0.2f, 0.5f);

        /// <summary>
        /// Byte values for the warning, OK and error status colors, for example 255, 204, 0 for
        /// warning.
        /// </summary>
        public static Color WarningColor = new Color(255, 204, 0);
        public static Color OKColor = new Color(153, 204, 51);
        public static Color ErrorColor = new Color(255, 153, 102);

        /// <summary>
        /// UpgradeButton uses this as its idle fill and switches to the button's pressed colors
        /// while it is pressed.
        /// </summary>
        public static Color ProUpgradeColor = new Color(0.4f, 0.7f, 0.89f, 1.0f);

        /// <summary>
        /// Set once, when Theme's static initializers run, using the DPI at that moment. Callers
        /// can replace it through the setter, but it is not recomputed if the DPI changes later.
        /// </summary>
        public static int CornerRadius { get; set; } = UIUtils.ScaleForCurrentDPI(0);

        /// <summary>
        /// These are unscaled sizes, from 36 down to 8, that callers pair with a family name when
        /// asking UIUtils.GetFontForCurrentDpi for a font. UpgradeButton uses ExtraLarge (20) for
        /// text and SuperLarge (26) for its badge glyph. They are static fields, not consts, so a
        /// reassignment affects every font requested afterwards.
        /// </summary>
        public struct TextSizes
        {
            public static int Massive = 36;
            public static int SuperLarge = 26;
            public static int TwentyFour = 24;
            public static int ExtraLarge = 20;
            public static int VeryLarge = 18;
            public static int Large = 16;
            public static int Medium = 14;
            public static int Normal = 12;
            public static int Small = 10;
            public static int Tiny = 8;
        }

        /// <summary>
        /// Each entry is a one-character string that shows the intended icon only when drawn in the
        /// glyph font family. The nested structs group the aircraft and Garmin icons apart from the
        /// general set.
        /// </summary>
        public struct Glyphs
        {
            public const string AircraftPin = "\uE84D";
            public const string Airport = "\uE84A";
            public const string Airport3D = "\uE880";
            public const string AirportOutline = "\uE851";
            public const string Apple = "\uE968";
            public const string ArrowCircleLeft = "\uE825";
            public const string ArrowCircleRight = "\uE826";
            public const string Atc = "\uE827";
            public const string AtcGame = "\uE856";
            public const string Bars = "\uE828";
            public const string Bell = "\uE872";
            public const string CalendarPlusO = "\uE83F";
            public const string CaretDown = "\uE837";
            public const string CaretLeft = "\uE838";
            public const string CaretRight = "\uE839";
            public const string CaretUp = "\uE83A";
            public const string Check = "\uE831";
            public const string ChevronDown = "\uE83D";
            public const string ChevronLeft = "\uE83E";
            public const string ChevronRight = "\uE83B";
            public const string ChevronUp = "\uE83C";
            public const string Circle = "\uE845";
            public const string CircleThin = "\uE844";
            public const string Close = "\uE82E";
            public const string Cog = "\uE829";
            public const string Crosshairs = "\uE82A";
            public const string CurrentTime = "\uE82B";
            public const string Day = "\uE800";
            public const string DirectTo = "\uE801";
            public const string Dollar = "\uE853";
            public const string Download = "\uE802";
            public const string Edit = "\uE8D0";
            public const string EnvelopeSquare = "\uE803";
            public const string Evening = "\uE804";
            public const string ExternalLink = "\uE805";
            public const string FacebookF = "\uE852";
            public const string FacebookLogin = "\uE8DE";
            public const string FacebookSquare = "\uE806";
            public const string FastBackward = "\uE849";
            public const string FastForward = "\uE850";
            public const string Fix = "\uE871";
            public const string Globe = "\uE807";
            public const string Google = "\uE857";
            public const string History = "\uE879";
            public const string InfoCircle = "\uE808";
            public const string InstagramSquare = "\uE809";
            public const string Import = "\uE87F";
            public const string ImportExport = "\uE87E";
            public const string Landing = "\uE80A";
            public const string Lock = "\uE854";
            public const string Logbook = "\uE80B";
            public const string Logo = "\uE80C";
            public const string Morning = "\uE80D";
            public const string MultiPlayer = "\uE80E";
            public const string NDB = "\uE870";
            public const string Night = "\uE80F";
            public const string Noon = "\uE855";
            public const string Pages = "\uE810";
            public const string Pause = "\uE848";
            public const string Pencil = "\uE830";
            public const string Plane = "\uE82D";
            public const string PlanetZoomReset = "\uE811";
            public const string Play = "\uE846";
            public const string PlusCircle = "\uE836";
            public const string ProBadge = "\uE812";
            public const string QuestionCircle = "\uE813";
            public const string Record = "\uE814";
            public const string Refresh = "\uE832";
            public const string ReplayRewind = "\uE85B";
            public const string ReplayForward = "\uE85C";
            public const string RotateLeft = "\uE815";
            public const string Screenshot = "\uE86D";
            public const string Search = "\uE82F";
            public const string SearchMinus = "\uE816";
            public const string SearchPlus = "\uE817";
            public const string Server = "\uE818";
            public const string Share = "\uE8BD";
            public const string Shield = "\uE885";
            public const string ShoppingCart = "\uE819";
            public const string SignOut = "\uE81A";
            public const string SinglePlayer = "\uE81B";
            public const string Spinner = "\uE847";
            public const string Square = "\uE81C";
            public const string SquareChecked = "\uE834";
            public const string SquareUnchecked = "\uE833";
            public const string StatusConnecting = "\uE843";
            public const string StarFilled = "\uE8B9";
            public const string StarUnfilled = "\uE8BA";
            public const string StatusError = "\uE840";
            public const string StatusOk = "\uE841";
            public const string StatusWarning = "\uE842";
            public const string Sunrise = "\uE84F";
            public const string Sunset = "\uE84E";
            public const string Takeoff = "\uE81D";
            public const string Time = "\uE81E";
            public const string TimesCircle = "\uE81F";
            public const string Tower = "\uE84B";
            public const string TowerPin = "\uE84C";
            public const string Trash = "\uE8C5";
            public const string Trophy = "\uE820";
            public const string TwitterSquare = "\uE821";
            public const string Update = "\uE82C";
            public const string User = "\uE835";
            public const string UserCircle = "\uE87B";
            public const string UserGuide = "\uE860";
            public const string VideoCamera = "\uE822";
            public const string VolumeMute = "\uE85D";
            public const string VolumeOn = "\uE85E";
            public const string VOR = "\uE8E7";
            public const string Weather = "\uE823";
            public const string WeightAndBalance = "\uE824";
            public const string Yoke = "\uE85A";
            public const string YouTubeSquare = "\uE858";

            /// <summary>
            /// The consts can be used directly, while FromClass chooses one of them for an
            /// AircraftClass value.
            /// </summary>
            public struct Aircraft
            {
                public const string GA = "\uE8C8";
                public const string A380 = "\uE8C7";
                public const string B737 = "\uE866";
                public const string B777 = "\uE874";
                public const string B787 = "\uE8CB";
                public const string Dash8 = "\uE8CC";
                public const string C130 = "\uE867";
                public const string F22 = "\uE868";
                public const string Spitfire = "\uE869";
                public const string TBM = "\uE86A";
                public const string CRJ = "\uE873";

                /// <summary>
                /// The static constructor below fills this and FromClass reads it. The field
                /// initializer runs before the constructor body, so the dictionary already exists
                /// when entries are added.
                /// </summary>
                private static System.Collections.Generic.Dictionary<AircraftClass, string> iconByClass = 
                    new System.Collections.Generic.Dictionary<AircraftClass, string>();

                /// <summary>
                /// When the class has no entry, TryGetValue leaves icon null and ?? returns GA, so
                /// the result is never null. For example, HeavyJet yields B777, while an
                /// AircraftClass value not registered below yields GA.
                /// </summary>
                public static string FromClass(AircraftClass acClass)
                {
                    string icon;
                    iconByClass.TryGetValue(acClass, out icon);
                    return icon ?? GA;
                }

                /// <summary>
                /// Runs before FromClass first touches the table, so every lookup sees the full
                /// set. Reading a const icon alone does not trigger it, since consts are compiled
                /// into the caller. Several classes share an icon: both piston classes map to GA,
                /// and LightJet maps to the B737 glyph.
                /// </summary>
                static Aircraft()
                {
                    iconByClass[AircraftClass.SingleEnginePiston] = GA;
                    iconByClass[AircraftClass.MultiEnginePiston] = GA;
                    iconByClass[AircraftClass.SingleEngineTurboProp] = TBM;
                    iconByClass[AircraftClass.MultiEngineTurboProp] = Dash8;
                    iconByClass[AircraftClass.MultiEngineMilitaryTurboProp] = C130;
                    iconByClass[AircraftClass.Warbird] = Spitfire;
                    iconByClass[AircraftClass.MilitaryJet] = F22;
                    iconByClass[AircraftClass.RegionalJet] = CRJ;
                    iconByClass[AircraftClass.LightJet] = B737;
                    iconByClass[AircraftClass.MediumJet] = B787;
                    iconByClass[AircraftClass.HeavyJet] = B777;
                    iconByClass[AircraftClass.JumboJet] = A380;
                }
            }

            public struct Garmin
            {
                public const string Msg = "\uE859";
                public const string ContextMenu = "\uE876";
                public const string Back = "\uE877";
                public const string Fpl = "\uE878";
            }
        }

        /// <summary>
        /// These strings are used as font family identifiers and must be passed exactly. Lcd is the
        /// only one with a file extension, and Roboto, DejaVuSansCondensed and B612 carry a style
        /// suffix.
        /// </summary>
        public struct Fonts
        {
            public const string Consolas = "Consolas";
            public const string Glass = "Glass";
            public const string Segoe = "SegoeWP";
            public const string Roboto = "Roboto-Regular";
            public const string RenleLix = "RenleLix";

            public const string DejaVuSansCondensed = "DejaVuSansCondensed-Bold";
            public const string B612 = "B612-Regular";
            public const string Lcd = "alarm clock.ttf";
        }

        /// <summary>
        /// Font families by weight, as the editor controls name them.
        /// </summary>
        public struct FontTypes
        {
            /// <summary>
            /// Defined from DefaultFontFamily, so it resolves to the same string as Fonts.Segoe.
            /// </summary>
            public const string Medium = DefaultFontFamily;
        }
    }
}
