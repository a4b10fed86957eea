/*
 * Supplies the names the account page's layout code uses and maps each one onto the existing UI
 * library. This covers two aliases that take effect in every file of the project, forwarding
 * properties on UserAccountPage, and extra constructors and members on TextBlock, Button, DataGrid
 * and Theme. It also adds helpers for localization, aircraft grades and the profile picture. Most
 * members only forward to an existing member, so writing them changes that member's state.
 */
global using ControlMargin = Alvatec.InfiniteRunway.Margin;
global using Point2 = Alvatec.InfiniteRunway.Size;
using System;
using System.Collections.Generic;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.Framework
{
    public enum LayoutMode
    {
        Docked,
        Overlay
    }
}

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The account page's names of the UI generation it was written for, on the built UI library.
    /// The layout's controls are named here; no layout of this build makes them.
    /// </summary>
    public partial class UserAccountPage
    {
        DataGrid userStatDataGrid;
        Button callsignButton;
        Texture2D ngasBg;
        Image userAvatarImage;

        static class Alignment
        {
            /// <summary>
            /// Near maps to Left, so a near-aligned control lines up on the left edge.
            /// </summary>
            public const HorizontalAlignment Center = HorizontalAlignment.Center, Near = HorizontalAlignment.Left;
        }

        public Framework.LayoutMode LayoutMode { get; set; }

        /// <summary>
        /// Reads and writes OverrideBackButtonBehaviour directly and keeps no separate state.
        /// </summary>
        public bool WantProcessBack { get { return OverrideBackButtonBehaviour; } set { OverrideBackButtonBehaviour = value; } }

        /// <summary>
        /// Set-only: assigning a texture replaces BackgroundImage.
        /// </summary>
        Texture2D ParallaxBackground { set { BackgroundImage = value; } }

        /// <summary>
        /// Returns the page's Controls list itself, so adding to it adds to Controls.
        /// </summary>
        List<UIControl> PassiveControls => Controls;

        /// <summary>
        /// Only scales by the current DPI through UIUtils and does nothing specific to the Y axis.
        /// </summary>
        static int ConvertY(int y) => UIUtils.ScaleForCurrentDPI(y);
    }

    public class FontEx
    {
        public static FontEx Normal { get; } = new FontEx();

        public string Family { get; } = "SegoeWP";

        public Color IgnoreColor { get; set; }
    }

    public class Label : TextBlock
    {
    }

    public class DataGridHeader : UIControl
    {
        public List<UIControl> Cells { get; } = new List<UIControl>();
    }

    public class DataGridFooter : UIControl
    {
        public List<UIControl> Cells { get; } = new List<UIControl>();
    }

    public partial class DataGrid
    {
        public List<UIControl> Headers { get; } = new List<UIControl>();

        public UIControl Footer { get; set; }

        public bool FooterRowVisible { get; set; }

        public Color FooterRowColor { get; set; }
    }

    public partial class TextBlock
    {
        /// <summary>
        /// Runs the parameterless constructor first so its defaults are in place, then overwrites
        /// the font family and foreground colour.
        /// </summary>
        public TextBlock(FontEx font, Color color) : this()
        {
            FontFamily = font.Family;
            Foreground = color;
        }

        public static class VertialTextAlignment
        {
            public const Framework.VerticalAlignment Top = Framework.VerticalAlignment.Top, Center = Framework.VerticalAlignment.Center, Bottom = Framework.VerticalAlignment.Bottom;
        }
    }

    public partial class Button
    {
        public Button(Style style, bool autoSize) : this()
        {
            // The style is applied before AutoSize is set, so the autoSize argument wins over any
            // AutoSize value the style applies.
            style.Apply(this);
            AutoSize = autoSize;
        }

        public bool AutoSize { get; set; }
    }

    public partial class Theme
    {
        public static Color PrimaryTextColor => White;

        public static FontEx NormalFont => FontEx.Normal;

        public static Style Button { get; } = new Style();

        static TextBlock bodyText;

        /// <summary>
        /// Created on first read and then shared, so every caller gets the same TextBlock and a
        /// change to it shows everywhere.
        /// </summary>
        public static TextBlock BodyText => bodyText ??= new TextBlock();
    }

    public static class ThemeColors
    {
        public static Color whiteIsh = new Color(240, 240, 240);
    }

    public static partial class Utility
    {
        public static TextBlock CreateTextBlock(string text, int fontSize, VerticalAlignment verticalAlignment, Margin margin, TextAlignment alignment)
        {
            return new TextBlock(text) { FontSize = fontSize, VerticalAlignment = verticalAlignment, Margin = margin, Alignment = alignment };
        }
    }

    public static class StringLocalization
    {
        public static string Localize(this string key) => PageBase.Localizer.Instance.GetString(key);

        /// <summary>
        /// Looks the key up first and then formats the translated text, so the placeholders belong
        /// in the translation rather than in the key.
        /// </summary>
        public static string LocalizeFormat(this string key, params object[] values) => string.Format(key.Localize(), values);

        public static string FormatWith(this string format, params object[] values) => string.Format(format, values);
    }

    /// <summary>
    /// A best graded flight: the aircraft, the grade, where it started and where it landed.
    /// </summary>
    public class GradedFlight
    {
        public Guid Aircraft { get; set; }
        public int Grade { get; set; }
        public string City { get; set; }
        public string Arrival { get; set; }
    }

    public static class AircraftInfo
    {
        /// <summary>
        /// Seven levels from 0 to 150 in steps of 25. Index and value differ, so grade 50 sits at
        /// index 2.
        /// </summary>
        public static int[] Grades { get; } = { 0, 25, 50, 75, 100, 125, 150 };

        /// <summary>
        /// Null when GetAircraftByID returns null, because of the null-conditional access.
        /// </summary>
        public static string GetICAO(Guid aircraft) => AircraftManager.GetAircraftByID(aircraft)?.ShortName;
    }

    public static class ProfileControl
    {
        /// <summary>
        /// The signed-in player's profile picture; there is one only.
        /// </summary>
        public static Texture2D AvatarImage(int index, bool large) => InfiniteRunwayGame.Instance.AuthManager.Status.ProfilePictureRenderTarget;
    }
}
