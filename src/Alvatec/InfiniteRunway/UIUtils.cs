/*
 * Scales UI sizes to the current screen in two ways. The first is by DPI against a 96 dpi
 * reference. The second is by resolution against the platform's suggested UI size, using the
 * smaller of the two axis ratios. ScaleValue and ScaleFont choose between them by ScalingType.
 * Also holds helpers for tablet detection, shortening text with an ellipsis, shrinking a rectangle
 * to fit within bounds and drawing a centered, tinted image.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public static class UIUtils
    {
        public static float ReferenceDPI = -1;

        private static float ratioX = 1;
        private static float ratioY = 1;
        private static float ratioXY = 1;
        private static int lastWidth = -1;
        private static int lastHeight = -1;
        private static ScalingType scalingType;
        public static bool IsTablet
        {
            get
            {
                // A value of -1 means no reference DPI is set, so the check falls back to a screen
                // of at least 900 by 550 pixels.
                if (ReferenceDPI == -1)
                {
                    return PlatformManager.ScreenWidth >= 900 && PlatformManager.ScreenHeight >= 550;
                }
                else
                {
                    var workingDpi = PlatformManager.ScreenDpi;
                    return workingDpi >= ReferenceDPI;
                }
            }
        }

        private static void RefreshRatio()
        {
            // The ratios are recomputed when the screen size differs from lastWidth and
            // lastHeight. For example, a 1920×1080 screen against a suggested 1280×800 gives 1.5
            // and 1.35, and the smaller, 1.35, is used so that scaled content fits both axes.
            if (lastWidth != PlatformManager.ScreenWidth ||
                lastHeight != PlatformManager.ScreenHeight)
            {
                ratioX = PlatformManager.ScreenWidth / (float)PlatformManager.SuggestedUIWidth;
                ratioY = PlatformManager.ScreenHeight / (float)PlatformManager.SuggestedUIHeight;

                if (ratioX > ratioY)
                {
                    ratioXY = ratioY;
                }
                else
                {
                    ratioXY = ratioX;
                }
            }
        }

        internal static void TrimString(StringBuilder str, int length)
        {
            if (str.Length > length)
            {
                // For example, length 10 on a 15-character string removes characters down to 7 and
                // then appends three dots, giving 10. Strings already within length are left as
                // they are.
                while (str.Length > length - 3)
                    str.Remove(str.Length - 1, 1);

                str.Append("...");
            }
        }

        internal static void FitInBounds(ref Rectangle toFit, Rectangle bounds)
        {
            // The aspect ratio is kept: width is fitted first, then height if the result is still
            // too tall. For example, 400×200 in 200×50 bounds becomes 200×100 and then 100×50.
            if (toFit.Width > bounds.Width)
            {
                toFit.Height = (int)(bounds.Width * (toFit.Height / (float)toFit.Width));
                toFit.Width = bounds.Width;
            }

            if (toFit.Height > bounds.Height)
            {
                toFit.Width = (int)(bounds.Height * (toFit.Width / (float)toFit.Height));
                toFit.Height = bounds.Height;
            }
        }

        internal static void DrawImage(RenderingContext context, Rectangle bounds, Microsoft.Xna.Framework.Graphics.Texture2D image, bool preserveImageAspectRatio, float imageScale, bool enabled, bool isChecked, bool fingerDown, ref Color foregroundColor, ref Color disabledForegroundColor)
        {
            RefreshRatio();

            if (image == null)
                return;

            // The tint is passed with the draw, so it does not leak into later draws.
            var color = Color.White;

            if (isChecked)
            {
                color = Color.Black;
            }

            if (image != null)
            {

                var imageRect = new Rectangle();

                // The final tint is disabledForegroundColor when the image is disabled, otherwise
                // OrangeRed while a finger is down, otherwise foregroundColor.
                if (fingerDown)
                    color = Color.OrangeRed;
                else
                    color = foregroundColor;

                if (!enabled)
                    color = disabledForegroundColor;

                var width = 0;
                var height = 0;

                // When preserveImageAspectRatio is false the ratio stays 0, and the image is
                // sized to fill bounds.
                var ratio = 0.0f;

                // The ratio comes from the image's longer side. For example, a 200×100 image in
                // 100×100 bounds gets 0.5 and is drawn at 100×50.
                if (preserveImageAspectRatio)
                {
                    if (image.Width > image.Height)
                        ratio = bounds.Width / (float)image.Width;
                    else
                        ratio = bounds.Height / (float)image.Height;
                }

                width = preserveImageAspectRatio ? (int)(image.Width * ratio) : bounds.Width;
                height = preserveImageAspectRatio ? (int)(image.Height * ratio) : bounds.Height;

                // imageScale is applied before positioning, so the scaled image stays centered in
                // bounds.
                width = (int)(width * imageScale);
                height = (int)(height * imageScale);

                // Centering halves with integer division, so odd sizes can sit one pixel off
                // center.
                imageRect.X = bounds.X + bounds.Width / 2 - width / 2;
                imageRect.Y = bounds.Y + bounds.Height / 2 - height / 2;
                imageRect.Width = width;
                imageRect.Height = height;

                context.DrawImage(image, imageRect, color);
            }

            return;
        }

        /// <summary>
        /// How layout values are read: Dpi in points of a 96 dpi screen, Resolution in pixels of
        /// the suggested UI size.
        /// </summary>
        public static ScalingType ScalingType
        {
            get { return scalingType; }
            set { scalingType = value; }
        }

        /// <summary>
        /// A length in points of a 96 dpi screen in this screen's pixels: at 144 dpi 10 gives 15.
        /// </summary>
        public static int ScaleForCurrentDPI(int value)
        {
            return (int)Math.Round(value * PlatformManager.ScreenDpi / 96f);
        }

        /// <summary>
        /// Screen pixels back to pixels at 96 dpi.
        /// </summary>
        public static int ScaleToReferenceDPI(float value)
        {
            // For example, at 144 dpi a value of 15 gives 10.
            return (int)Math.Round(value * 96f / PlatformManager.ScreenDpi);
        }

        /// <summary>
        /// The same DPI scaling as the int version, without rounding.
        /// </summary>
        public static double ScaleForCurrentDPI(double value)
        {
            return value * PlatformManager.ScreenDpi / 96f;
        }

        public static float ScaleForCurrentDPI(float value)
        {
            return value * PlatformManager.ScreenDpi / 96f;
        }

        /// <summary>
        /// A length in pixels of the suggested UI size in this screen's pixels, by the smaller of
        /// the two axis ratios: 10 on a screen twice the suggested size gives 20.
        /// </summary>
        public static int ScaleForCurrentResolution(int value)
        {
            RefreshRatio();
            return (int)Math.Round(value * ratioXY);
        }

        /// <summary>
        /// The same scaling by the smaller axis ratio as the int version, without rounding.
        /// </summary>
        public static float ScaleForCurrentResolution(float value)
        {
            RefreshRatio();
            return value * ratioXY;
        }

        /// <summary>
        /// A font of the UI's rendering context, by family name and size in points.
        /// </summary>
        public static int GetFont(string name, float size)
        {
            // Returns the integer font handle from the rendering context.
            return RenderingContext.Instance.GetFont(name, size);
        }

        public static int GetFontForCurrentDpi(string name, int size)
        {
            // The size goes through the int overload, so it is rounded to whole pixels before the
            // lookup.
            return GetFont(name, ScaleForCurrentDPI(size));
        }

        public static int GetFontForCurrentResolution(string name, int size)
        {
            // The size is scaled by the smaller axis ratio and rounded before the lookup.
            return GetFont(name, ScaleForCurrentResolution(size));
        }

        public static int ScaleValue(ScalingType scalingType, int value)
        {
            // Any value other than Resolution, Dpi included, scales by DPI.
            return scalingType == ScalingType.Resolution ? ScaleForCurrentResolution(value) : ScaleForCurrentDPI(value);
        }

        public static int ScaleFont(ScalingType scalingType, string name, int size)
        {
            return scalingType == ScalingType.Resolution ? GetFontForCurrentResolution(name, size) : GetFontForCurrentDpi(name, size);
        }

        public static Color[] ProcedureColors;
        /// <summary>
        /// Gives the button a transparent background and the theme's orange foreground.
        /// </summary>
        internal static void SetButtonStyle(Button button)
        {
            button.BackgroundColor = Color.Transparent;
            button.ForegroundColor = Theme.OrangeColor;
        }
    }
}
