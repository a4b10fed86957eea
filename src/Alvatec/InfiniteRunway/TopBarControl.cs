/*
 * Builds a top bar from a XAML page with two icon-only buttons. The settings button navigates to a
 * new settings page, and the user guide button opens a URL read from global configuration. The
 * constructor adds the first child of the loaded root to cell 0,0, then finds both buttons by name
 * in that root. Render draws the grid first and then overlays a thin gradient separator, placed
 * from the settings button's transformed bounds.
 */
using System.Linq;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public class TopBarControl : Grid
    {
        Button settingsButton;
        Button userGuideButton;

        Texture2D gradientTexture;
        Color backgroundColor = Color.Transparent;
        
        public TopBarControl() : base()
        {
            UIUtils.ScalingType = ScalingType.Dpi;
            var c = XamlLoader.Load("UI/Pages/TopBarControl.xaml");
            AddChild(0, 0, c.Children.First());

            Background = backgroundColor;
            BackgroundIgnoresHorizontalMargin = true;
            OverrideCapturedInputs = true;

            // Load image
            gradientTexture = InfiniteRunwayGame.Instance.Content.Load<Texture2D>("UI\\Gradient_Separator");


            // The as-cast yields null if no control has this name or it is not a Button, and the
            // property assignments below would then throw.
            settingsButton = c.FindControl("settingsButton") as Button;
            settingsButton.ImageGlyph = "\uE829";
            settingsButton.ImageGlyphFontSize = Theme.TextSizes.SuperLarge;
            settingsButton.Text = null;
            settingsButton.ShowBackground = false;
            settingsButton.ShowOutline = false;
            settingsButton.TouchBoundsOffsetX = UIUtils.ScaleForCurrentDPI(5);
            settingsButton.TouchBoundsOffsetY = UIUtils.ScaleForCurrentDPI(5);

            settingsButton.ButtonClicked += (sender, args) =>
            {
                WindowContainer.Instance.Navigate(new SettingsPage());
            };

            userGuideButton = c.FindControl("userGuideButton") as Button;
            userGuideButton.ImageGlyph = "\uE860";
            userGuideButton.ImageGlyphFontSize = Theme.TextSizes.TwentyFour;
            userGuideButton.Text = null;
            userGuideButton.ShowBackground = false;
            userGuideButton.ShowOutline = false;

            userGuideButton.TouchBoundsOffsetX = UIUtils.ScaleForCurrentDPI(5);
            userGuideButton.TouchBoundsOffsetY = UIUtils.ScaleForCurrentDPI(5);

            userGuideButton.ButtonClicked += (sender, args) =>
            {
                Platform.OpenUrl(InfiniteRunwayGame.Instance.GlobalConfiguration.GetValue("UserGuideUrl"));
            };
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);

            // The separator starts 4 scaled pixels past the settings button's right edge, is 2
            // scaled pixels wide, and spans the button's top and height.
            context.DrawImage(gradientTexture, new Rectangle(settingsButton.TransformedBounds.Right + UIUtils.ScaleForCurrentDPI(4), settingsButton.TransformedBounds.Top, UIUtils.ScaleForCurrentDPI(2), settingsButton.TransformedBounds.Height));
        }
    }
}
