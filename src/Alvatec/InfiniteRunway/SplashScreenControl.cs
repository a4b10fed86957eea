/*
 * Draws a full-window loading screen from static state. It shows a downloaded background scaled to
 * cover the window, a bottom strip with an optional tip and a status line, and a spinning glyph.
 * The static constructor creates the spinner and fonts and picks a tip. Render loads the
 * background lazily while no texture is held and picks a new tip with each load. Update must run
 * every frame for the spinner to turn, and neither Render nor Update may be called after Dispose
 * clears the spinner.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Xml.Linq;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public static class SplashScreenControl
    {
        static Spinner loadingSpinner;
        static int loadingTextFont;
        static int loadingTextFontSmall;

        static Texture2D backgroundImage;
        static Rectangle loadingTextBounds;

        static string currentTip;

        static readonly string defaultTip = Resources.AppResources.Tips_Default;

        static SplashScreenControl()
        {

            loadingSpinner = new Spinner(Theme.TextSizes.Large) { Color = Color.White };
            loadingTextFont = UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Large);
            loadingTextFontSmall = UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Medium);

            UpdateTip();
        }
        
        /// <summary>
        /// If reading or decoding fails, the file is deleted, so later Render calls stop retrying
        /// and show the plain background.
        /// </summary>
        private static void LoadImage()
        {
            try
            {
                if (DailySplashscreenDownloader.Available && FileSystem.FileExists(DailySplashscreenDownloader.Filename))
                {
                    using (var stream = FileSystem.OpenFile(DailySplashscreenDownloader.Filename))
                    {
                        backgroundImage = Texture2D.FromStream(InfiniteRunwayGame.Instance.GraphicsDevice, stream);
                    }
                }
            }
            catch (Exception)
            {
                DailySplashscreenDownloader.DeleteFile();
            }

        }

        public static void Dispose()
        {
            backgroundImage?.Dispose();
            loadingSpinner.Dispose();
            backgroundImage = null;
            loadingSpinner = null;
        }

        /// <summary>
        /// Frees only the texture; the next Render with the splash enabled reloads it and picks a
        /// new tip.
        /// </summary>
        public static void UnloadImage()
        {
            if (backgroundImage != null && !backgroundImage.IsDisposed)
            {
                backgroundImage.Dispose();
                backgroundImage = null;
            }
        }
        
        public static void Render(RenderingContext renderingContext, string text, bool renderSplashscreen = true, bool renderTip = true)
        {
            if (text == null)
            {
                text = Resources.AppResources.Global_Loading;
            }

            // Runs only while no texture is held, so the tip changes once per image load, not once
            // per frame.
            if (backgroundImage == null && DailySplashscreenDownloader.Available && renderSplashscreen)
            {
                UpdateTip();
                LoadImage();
            }
            
            Rectangle bounds1 = new Rectangle(0, 0, WindowContainer.Instance.WindowWidth, WindowContainer.Instance.WindowHeight);
           
            if (backgroundImage != null && renderSplashscreen)
            {
                Rectangle drawingRectangle;
                float aspectRatio = (float)backgroundImage.Width / backgroundImage.Height;
                
                // Cover fit: a window narrower than the image fills the height and crops both
                // sides. Example: an 800x600 window with a 1920x1080 image gives width 1067 and x
                // -133.
                if ((float)bounds1.Width / bounds1.Height < aspectRatio)
                {
                    int height = bounds1.Height;
                    int width = (int)Math.Round(height * aspectRatio);

                    drawingRectangle = new Rectangle(bounds1.X + (bounds1.Width - width) / 2, bounds1.Y, width, height);
                }
                else
                {
                    // A wider window fills the width and crops the top and bottom equally.
                    int width = bounds1.Width;
                    int height = (int) Math.Round(width / aspectRatio);
                    
                    drawingRectangle = new Rectangle(bounds1.X + (bounds1.Width - width) / 2, bounds1.Y + (bounds1.Height - height) / 2, width, height);
                }

                renderingContext.DrawImage(backgroundImage, drawingRectangle);
            }
            else
            {
                // Without an image, the current page's own background is shown instead.
                WindowContainer.Instance.CurrentPage.ShowBackground = true;
            }

            // The spinner is a square twice its font size, scaled for DPI.
            int LoadingPosX = UIUtils.ScaleForCurrentDPI((int)loadingSpinner.FontSize * 2);
            int landingScreenPadding = UIUtils.ScaleForCurrentResolution(WindowContainer.Instance.TouchSafeZone.Left) + UIUtils.ScaleForCurrentDPI(20);
            // Width left for text after padding on both sides and the right safe zone.
            int availableSpinnerWidth = bounds1.Width - 2 * landingScreenPadding - UIUtils.ScaleForCurrentResolution(WindowContainer.Instance.TouchSafeZone.Right);
            if (loadingSpinner != null)
            {
                loadingSpinner.Bounds = new Rectangle(landingScreenPadding, UIUtils.ScaleForCurrentDPI(5) + 5 - UIUtils.ScaleForCurrentResolution(WindowContainer.Instance.TouchSafeZone.Bottom), LoadingPosX, LoadingPosX);
                // The status text sits right of the spinner with a 10-unit gap, 40 units above the
                // bottom safe edge.
                loadingTextBounds = new Rectangle(landingScreenPadding + LoadingPosX + UIUtils.ScaleForCurrentDPI(10), bounds1.Height - UIUtils.ScaleForCurrentDPI(40) - UIUtils.ScaleForCurrentResolution(WindowContainer.Instance.TouchSafeZone.Bottom), availableSpinnerWidth - (LoadingPosX + UIUtils.ScaleForCurrentDPI(10)), UIUtils.ScaleForCurrentDPI(25));
            }

            int tipHeight = UIUtils.ScaleForCurrentDPI(60);
            // 60 units for the status line, plus 60 more when a tip is shown.
            int backgroundHeight = UIUtils.ScaleForCurrentDPI(60) + (renderTip ? tipHeight : 0);

            // The strip also covers the bottom safe zone, so it reaches the window's bottom edge.
            Rectangle backgroundBounds = new Rectangle(0, bounds1.Height - backgroundHeight - UIUtils.ScaleForCurrentResolution(WindowContainer.Instance.TouchSafeZone.Bottom), bounds1.Width, backgroundHeight + UIUtils.ScaleForCurrentResolution(WindowContainer.Instance.TouchSafeZone.Bottom));
            Rectangle tipBounds = new Rectangle(landingScreenPadding, bounds1.Height - UIUtils.ScaleForCurrentDPI(110) - UIUtils.ScaleForCurrentResolution(WindowContainer.Instance.TouchSafeZone.Bottom), availableSpinnerWidth, tipHeight);

            // Final spinner placement: at the left padding and one unit below the top of the
            // status text.
            loadingSpinner.Bounds = new Rectangle(UIUtils.ScaleForCurrentResolution(WindowContainer.Instance.TouchSafeZone.Left) + UIUtils.ScaleForCurrentDPI(20), loadingTextBounds.Y + UIUtils.ScaleForCurrentDPI(1), LoadingPosX, LoadingPosX);

            // Drawn first so the tip, the text and the spinner appear on top of it.
            renderingContext.DrawRectangle(backgroundBounds, Theme.CanvasBackgroundColor, Color.Transparent);

            if (renderTip)
                renderingContext.DrawString(currentTip, ref tipBounds, loadingTextFont, Color.White, VerticalAlignment.Middle, HorizontalAlignment.Left);

            renderingContext.DrawString(text, ref loadingTextBounds, loadingTextFontSmall, Color.White, VerticalAlignment.Top, HorizontalAlignment.Left);

            loadingSpinner.Render(renderingContext);
        }

        private static void UpdateTip()
        {
            var cs = InfiniteRunwayGame.Instance.CloudService;
            // Picks a random tip when the cloud service has a non-empty list; otherwise it uses
            // the resource default.
            if (cs?.TipsList != null  && cs != null && cs.TipsList?.Length > 0)
            {
                var r = new Random(Environment.TickCount);
                currentTip = cs.TipsList[r.Next(cs.TipsList.Length)];
            }
            else
                currentTip = defaultTip;
        }
      
        internal static void Update(float dt)
        {
            loadingSpinner.Update(dt);
        }
    }
}
