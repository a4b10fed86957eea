<<<<<<< HEAD
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The page the about page's crash report button opens: its layout,
    /// UI/Pages/CrashReportPage.xml, and a back button.
=======
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The crash report the about page's crash report button opens: the page's title and a back button.
>>>>>>> pages
    /// </summary>
    public class CrashReportPage : PageBase
    {
        public CrashReportPage()
        {
<<<<<<< HEAD
            LoadFromXaml("UI/Pages/CrashReportPage.xml");
            resizeGrid.Get<Button>("backButton").ButtonClicked += (s, e) => WindowContainer.Instance.GoBack();
=======
            InitializeResizeGrid();

            resizeGrid.AddChild(new TextBlock { Name = "titleTextBlock", Text = "Crash Report", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top, Margin = new Margin(UIUtils.ScaleForCurrentDPI(20)) });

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
