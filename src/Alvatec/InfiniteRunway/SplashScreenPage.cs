/*
 * Shows a splash page with a centered logo and loading text over a solid background color. Once
 * the core reports initialization complete, Udpate clears the text and fades both controls out in
 * about 0.2 s, while the text slides down by up to a quarter of the screen height. ShowLoadingText
 * and HideLoadingText let callers replace or clear the text in the meantime.
 */
using Microsoft.Xna.Framework;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;

namespace Alvatec.InfiniteRunway
{
    [Preserve(AllMembers = true)]
    public class SplashScreenPage : PageBase
    {
        private bool navigatedAway;
        private int renderedFrames;
        private Spinner loadingSpinner;
        private TextBlock loadingTextBlock;
        private bool initialDataLoaded;
        private float alpha;

        UIControl ifLogoImage;

        public SplashScreenPage()
        {
            float totalWidth = PlatformManager.ScreenWidth;
            float totalHeight = PlatformManager.ScreenHeight;
            // Both controls are placed at the grid's center (0.5, 0.5), sized against the full
            // screen from the 200×200 and 512×64 reference rectangles.
            PercentPlacementGrid placementGrid = new PercentPlacementGrid(new Rectangle(0, 0, PlatformManager.ScreenWidth, PlatformManager.ScreenHeight));
            ifLogoImage = new UIControl();
            ifLogoImage.BackgroundImage = UIManager.GetImage("DatalinkIcon200");
            ifLogoImage.PercentSetup(new Rectangle(0, 0, 200, 200), totalWidth, totalHeight);
            placementGrid.Add(ifLogoImage, .5f, .5f);

            loadingTextBlock = new TextBlock("Loading");
            loadingTextBlock.PercentSetup(new Rectangle(0, 0, 512, 64), totalWidth, totalHeight);
            placementGrid.Add(loadingTextBlock, .5f, .5f);
        }

        public override void OnNavigatedTo()
        {
            var symbol = new RichText("Data Link");
			symbol.DefaultFont = "DataLink Symbol";
            // The large glyph line is scaled from 150 and the "Loading..." line from 40 for the
            // current resolution.
            symbol.DefaultFontSize = UIUtils.ScaleForCurrentResolution (150);
            symbol.DefaultColor = Color.White;
            symbol.Append("\n");
			symbol.DefaultFont = "ExoMedium";
			symbol.DefaultFontSize = UIUtils.ScaleForCurrentResolution (40);
			symbol.Append("Loading...");
            loadingTextBlock.RichText = symbol;
            loadingTextBlock.TextAlignment = HorizontalAlignment.Center;
            loadingTextBlock.VerticalTextAlignment = VerticalAlignment.Top;
            loadingTextBlock.Margin = new Margin(0, 16, 0, 0);
        }

        public override void Resize(int width, int height)
        {
            base.Resize(width, height);
        }

        public override void Udpate(float dt)
        {
            if (InfiniteRunwayCore.Instance != null && InfiniteRunwayCore.Instance.InitializationComplete)
            {
                // Clears the text once, starting its fade; the empty check stops FadeOut from
                // restarting every frame.
                if (loadingTextBlock != null && loadingTextBlock.Text != "")
                {
                    loadingTextBlock.FadeOut(1, 0.25f);
                    loadingTextBlock.Text = "";
                }

                // While not navigated away, this sets initialDataLoaded every frame, so the fade
                // keeps stepping; alpha stays clamped at 1.
                if (!navigatedAway)
                {
                    initialDataLoaded = true;
                }
                else
                {
                    navigatedAway = false;
                }

                if (initialDataLoaded)
                {
                    // Alpha rises by 5 per second and is clamped to 1, so at 60 fps it gains about
                    // 0.083 per frame and is full after 12 frames. The margin grows to 16 plus a
                    // quarter of the screen height, for example 16 + 270 on a screen 1080 high.
                    alpha = MathHelper.Clamp(alpha + (dt * 5), 0, 1);
                    initialDataLoaded = (alpha < 1);
                    loadingTextBlock.Opacity = 1 - alpha;
                    loadingTextBlock.Margin = new Margin(0, 16 + (int)(alpha * PlatformManager.ScreenHeight / 4), 0, 0);
                    // Charge ahead so we are not visible for at least 5 frames before the application
                    // sends us away
                    renderedFrames++;
                }
                // Continue to show the logo at 100% until we are asked to leave
                if (initialDataLoaded == false && navigatedAway == false)
                {
                    ifLogoImage.Opacity = 1;
                }
            }

            // Runs every frame, after the branch above, so logo opacity always ends up at 1 −
            // alpha.
            ifLogoImage.Opacity = (1 - alpha);
        }

        public void ShowLoadingText(string text)
        {
            // Centers the text vertically and drops the 16-pixel top margin that OnNavigatedTo
            // set.
            loadingTextBlock.Text = text;
            loadingTextBlock.VerticalTextAlignment = VerticalAlignment.Middle;
            loadingTextBlock.Margin = new Margin(0, 0, 0, 0);
        }

        public void HideLoadingText()
        {
            loadingTextBlock.Text = "";
        }

        public override void Render(RenderingContext context)
        {
            this.RenderBackground(context);
            base.Render(context);
        }

        protected override void RenderBackground(RenderingContext context)
        {
            context.GraphicsDevice.Clear(new Color(140, 175, 213));
        }
    }
}
