/*
 * Draws the loading splash: a full-screen background image, a status text and a tip near the
 * middle of the window, and a spinner just below the status text. The background texture, fonts
 * and spinner are created lazily on the first Render. Update only advances the spinner, so it
 * assumes Render has already created it. Dispose releases only the background texture; the next
 * Render reloads it, while the fonts and spinner persist.
 */
using Alvatec.Framework;
using Alvatec.Framework.Drawing;
using Alvatec.Framework.Navdata;
using Alvatec.Framework.Threading;
using Alvatec.RenleLix.Client;
using Alvatec.InfiniteRunway.Game;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway {
    public static class SplashScreenControl {
        static Spinner loadingSpinner;
        static int loadingTextFont;
        static int loadingTextFontSmall;
        static Texture2D backgroundImage;
		static string currentTip;
		static readonly string defaultTip;

		static SplashScreenControl()
		{
            // The first configured tip is shown until UpdateTip picks another one at random.
            defaultTip = AppInfo.SplashTips[0];
			currentTip = defaultTip;
		}

        static void LoadImage () {
            // All the assets are created together, keyed on the texture being null.
            if (backgroundImage == null) {
                var background = SharedGame.CoordinateSize;
                backgroundImage = MenuControls.LoadPath2D(background.Width, background.Height);
                loadingTextFont = FontAwesomeMono.FontId;
                loadingTextFontSmall = FontAwesomeMono.FontId;
                loadingSpinner = new Spinner(48);
                loadingSpinner.IsUpdateEnabled = true;
			}
		}

        public static void Dispose () {
            if (backgroundImage != null) { 
                backgroundImage.Dispose();
                backgroundImage = null;
            }
        }

        public static void UnloadImage () {
        }

        public static void Render (RenderingContext renderingContext, string text) {
            LoadImage();

            // The whole texture is stretched over the coordinate-space size.
            renderingContext.DrawImage(
                backgroundImage,
                new Rectangle(0, 0, backgroundImage.Width, backgroundImage.Height),
                new Rectangle(0, 0, SharedGame.CoordinateSize.Width, SharedGame.CoordinateSize.Height),
				Color.White);

            renderingContext.SetScissorRectangle(new Rectangle(0, 0, SharedGame.CoordinateSize.Width, SharedGame.CoordinateSize.Height));

			// The centre comes from the game window's client size, not from the coordinate size
			// used for the background.
			var centerX = AlvatecContext.Current.Graphics.GameWindow.ClientBounds.Width / 2;
            var centerY = AlvatecContext.Current.Graphics.GameWindow.ClientBounds.Height / 2;

            renderingContext.DrawString(
                loadingTextFont,
                text,
                centerX,
                centerY + 300,
                IRColors.TextBody1,
                TextFormat.Bottom);
            
            // The tip sits 400 below the centre, under the status text at 300, and its canvas is
            // limited to 85% of the window width.
            renderingContext.DrawString(
                loadingTextFontSmall,
                currentTip,
                centerX,
                centerY + 400,
                IRColors.TextCaption,
                 TextFormat.Bottom,
                canvasWidth: AlvatecContext.Current.Graphics.GameWindow.ClientBounds.Width * 0.85f);

            loadingSpinner.Y = centerY + 310;
            loadingSpinner.X = centerX;
            loadingSpinner.Color = IRColors.TextCaption;
            loadingSpinner.Update(0);
            loadingSpinner.Render(renderingContext);
		}

        static void UpdateTip()
        {
            currentTip = AppInfo.SplashTips.SelectRandomItem();
		}

		internal static void Update (float dt) {
            loadingSpinner.Update(dt);
        }
    }
}
