/*
 * Holds the program's shared look-and-feel values as static members of one class: colours, font
 * family names, icon glyph strings and text sizes, all read through the Theme type without any
 * instance. The colour and text-size fields are writable statics with no initializer. Each starts
 * at its default (a Color with all four channels zero, an int of zero) until code elsewhere
 * assigns it, so anything that reads one earlier gets that default. Glyph and font values are
 * compile-time constants, which C# copies into calling code when that code is built. The one
 * lookup, Glyphs.Aircraft.forClass, maps an aircraft class to one of the aircraft glyph constants
 * through a static dictionary.
 */
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;
using Alvatec.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input.Touch;
using Alvatec.RenleLix;
using Newtonsoft.Json;
using Alvatec.Iap;

namespace Alvatec.InfiniteRunway
{
    public class Theme
    {
        // ============================================
        // === Colors
        // ============================================
        #region Colors
        public static Color DarkBlueColor;
        public static Color LightBlueColor;
        public static Color OrangeColor;
        public static Color ModalBlueColor;
        public static Color SecondaryButtonColor;
        public static Color LightGreenColor;
        public static Color ControlledAirportColor;
        public static Color UncontrolledAirportColor;
        public static Color SelectedMapItemColor;
        public static Color CoastlineColor;
        public static Color StateLineColor;
        public static Color AirspaceBColor;
        public static Color AirspaceCColor;
        public static Color AirspaceDColor;
        public static Color VORLinesColor;
        public static Color FIRColor;
        public static Color VORItemColor;
        public static Color FixColor;
        public static Color NDBColor;
        public static Color ValidParkingColor;
        public static Color InvalidParkingColor;
        public static Color RunwayColor;
        public static Color ILSApproachCenterColor;
        public static Color ILSApproachEdgeColor;
        public static Color GPSApproachColor;
        public static Color ScrollbarBackgroundColor;
        public static Color TransparentBackground;
        public static Color CanvasBackgroundColor;
        public static Color TransparentListBackground;
        public static Color SliderTrackColor;
        public static Color SliderThumbColor;
        public static Color WarningColor;
        public static Color OKColor;
        public static Color ErrorColor;
        public static Color ProUpgradeColor;
        #endregion Colors
        // ============================================
        // === Fonts
        // ============================================
        #region Fonts
        public const string DefaultFontFamily = "SegoeWP";
        /// <summary>
        /// The Fonts region opened above stays open through the Glyphs, Text Sizes and Font names
        /// regions and closes at the end of the class, so moving its #endregion changes what an
        /// editor folds together.
        /// </summary>
        public const string DefaultGlyphFontFamily = "RenleLix";
        // ============================================
        // === Glyphs
        // ============================================
        #region Glyphs
        public struct Glyphs
        {
            public const string AircraftPin = "\uE84D";
            public const string Airport = "\uE84A";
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
            public const string Logbook = "\uE80B";
            public const string Logo = "\uE80C";
            public const string Lock = "\uE854";
            public const string Morning = "\uE80D";
            public const string MultiPlayer = "\uE80E";
            public const string NDB = "\uE870";
            public const string Night = "\uE80F";
            public const string Noon = "\uE855";
            public const string Pages = "\uE810";
            public const string Pause = "\uE848";
            public const string Pencil = "\uE830";
            public const string Play = "\uE846";
            public const string Plane = "\uE82D";
            public const string PlanetZoomReset = "\uE811";
            public const string PlusCircle = "\uE836";
            public const string ProBadge = "\uE812";
            public const string QuestionCircle = "\uE813";
            public const string Record = "\uE814";
            public const string RotateLeft = "\uE815";
            public const string Refresh = "\uE832";
            public const string ReplayRewind = "\uE85B";
            public const string ReplayForward = "\uE85C";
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
            public const string StarFilled = "\uE8B9";
            public const string StarUnfilled = "\uE8BA";
            public const string StatusConnecting = "\uE843";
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
            /// Eleven aircraft glyph constants plus the class-to-glyph table. B787, Dash8 and CRJ
            /// are not targets of the table, so they are reached only by name.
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
                /// Static table with 18 entries, built before forClass first reads it. Several
                /// classes share one glyph, so the mapping is many-to-one and cannot be inverted.
                /// Example: Heavy_UpperFourEngine gives A380, while Heavy_LowerFourEngine and
                /// Commercial_PistonProp both give TBM. A new AircraftClass value needs its own
                /// line here, or forClass throws for it.
                /// </summary>
                private static Dictionary<AircraftClass, string> iconByClass = new Dictionary<AircraftClass, string>
                {
                    { AircraftClass.Business, Aircraft.GA },
                    { AircraftClass.Commercial_JetSingleAisle, Aircraft.B737 },
                    { AircraftClass.Commercial_JetTwinAisle, Aircraft.B777 },
                    { AircraftClass.Commercial_PistonProp, Aircraft.TBM },
                    { AircraftClass.GeneralAviation_JetPropTurboProp, Aircraft.TBM },
                    { AircraftClass.GeneralAviation_Piston, Aircraft.GA },
                    { AircraftClass.GeneralAviation_Rotor, Aircraft.GA },
                    { AircraftClass.GeneralAviation_Twin, Aircraft.GA },
                    { AircraftClass.HeavyJet_SingleAisle, Aircraft.B737 },
                    { AircraftClass.HeavyJet_TAC_Regional, Aircraft.B737 },
                    { AircraftClass.HeavyJet_TwinAisle, Aircraft.B777 },
                    { AircraftClass.Heavy_LowerFourEngine, Aircraft.TBM },
                    { AircraftClass.Heavy_UpperFourEngine, Aircraft.A380 },
                    { AircraftClass.Military_Bomber, Aircraft.F22 },
                    { AircraftClass.Military_Cargo, Aircraft.C130 },
                    { AircraftClass.Military_Fighter, Aircraft.F22 },
                    { AircraftClass.Military_Rotor, Aircraft.C130 },
                    { AircraftClass.Military_Trainer, Aircraft.Spitfire }
                };

                /// <summary>
                /// Uses the dictionary indexer, which throws KeyNotFoundException for a class with
                /// no entry rather than returning null or a fallback glyph. A caller that may pass
                /// other classes has to guard the call. Example:
                /// forClass(AircraftClass.Military_Rotor) returns the C130 glyph, the same one
                /// Military_Cargo gets.
                /// </summary>
                public static string forClass(AircraftClass aircraftClass)
                {
                    return iconByClass[aircraftClass];
                }
            }

            /// <summary>
            /// Four more glyphs, grouped under Glyphs.Garmin. They follow the same one-character
            /// rule as the other glyph constants.
            /// </summary>
            public struct Garmin
            {
                public const string Msg = "\uE859";
                public const string ContextMenu = "\uE876";
                public const string Back = "\uE877";
                public const string Fpl = "\uE878";
            }
        }
        #endregion Glyphs

        // ============================================
        // === Text Sizes
        // ============================================
        #region Text Sizes
        public struct TextSizes
        {
            /// <summary>
            /// Writable static ints with no initializer, so each reads 0 until assigned elsewhere.
            /// The names run from Massive down to Tiny, but nothing here keeps the values in that
            /// order.
            /// </summary>
            public static int Massive;
            public static int SuperLarge;
            public static int ExtraLarge;
            public static int VeryLarge;
            public static int Large;
            public static int Medium;
            public static int Normal;
            public static int Small;
            public static int Tiny;
        }
        #endregion Text Sizes

        // ============================================
        // === Font Families
        // ============================================
        #region Font names
        public struct Fonts
        {
            /// <summary>
            /// These are names passed to the font loader. Segoe and RenleLix repeat
            /// DefaultFontFamily and DefaultGlyphFontFamily, so a change to one needs the same
            /// change to the other.
            /// </summary>
            public const string Consolas = "Consolas";
            public const string Glass = "Glass";
            public const string Segoe = "SegoeWP";
            public const string RenleLix = "RenleLix";
            public const string DejaVuSansCondensed = "DejaVuSansCondensed-Bold";
            public const string B612 = "B612-Regular";
            /// <summary>
            /// Unlike the other names, this one has a space and a .ttf extension, so the font
            /// loader receives it in exactly that form.
            /// </summary>
            public const string Lcd = "alarm clock.ttf";
        }
        #endregion Font names
        #endregion Fonts
    }
}
