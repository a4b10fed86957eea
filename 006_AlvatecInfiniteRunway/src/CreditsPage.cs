<<<<<<< HEAD
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The page the about page's credits button opens: its layout, UI/Pages/CreditsPage.xml, and a
    /// back button.
=======
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The credits the about page's credits button opens: the page's title and a back button.
>>>>>>> pages
    /// </summary>
    public class CreditsPage : PageBase
    {
        public CreditsPage()
        {
<<<<<<< HEAD
            LoadFromXaml("UI/Pages/CreditsPage.xml");
            resizeGrid.Get<Button>("backButton").ButtonClicked += (s, e) => WindowContainer.Instance.GoBack();
=======
            InitializeResizeGrid();

            resizeGrid.AddChild(new TextBlock { Name = "titleTextBlock", Text = "Credits", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Margin(UIUtils.ScaleForCurrentDPI(20)) });

            var backButton = new OverlayButton { Name = "BackButton", Text = "Back", ShowBackground = true };
            backButton.Bounds = new Rectangle(0, 0, UIUtils.ScaleForCurrentDPI(100), UIUtils.ScaleForCurrentDPI(44));
            backButton.HorizontalAlignment = HorizontalAlignment.Left;
            backButton.VerticalAlignment = VerticalAlignment.Top;
            backButton.Margin = new Margin(UIUtils.ScaleForCurrentDPI(10));
            resizeGrid.AddChild(backButton);
>>>>>>> pages
        }
    }
}
