using System.Collections.Generic;
using System.Linq;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("UI")]
    public class ContainerPopupTests
    {
        // The editor's tool popup lists one folder level at a time: a folder's button opens the
        // folder, which shows a back button, its own sub-folders and the controls registered right
        // there; the back button goes up a level.
        [Fact]
        public void TappingAFolderShowsItsSubFoldersAndControls()
        {
            using var graphics = new UIGraphics();
            ApplicationSettings.Instance = new ApplicationSettings();
            var container = new WindowContainer(1280, 720, new WindowContainer.PaddingRectangle());
            container.Pages = new Stack<PageBase>(new PageBase[] { new IntroPage() });
            var popup = new ContainerPopupControl(new Rectangle(0, 0, 400, 400), 80, 60, new Margin(2));
            var draw = new Button { Text = "LINE" };
            popup.AddControl(draw, "Tools/Draw");
            popup.AddControl(new Button { Text = "ARC" }, "Tools/Draw/More");
            // As the editor makes its popups (CreatePopupPage): the root first, then shown.
            typeof(ContainerPopupControl).GetProperty("RootPath").SetValue(popup, "Tools");

            popup.ShowPath("Tools");
            var layout = popup.Children.OfType<FlowLayoutControl>().Single();
            var folder = Assert.IsType<ContainerPopupControl.FolderButton>(Assert.Single(layout.Controls));

            PageNavigationTests.Tap(folder);

            Assert.Equal("DRAW", popup.HeaderText.ToString());
            var back = Assert.IsType<ContainerPopupControl.BackButton>(layout.Controls.First());
            Assert.Equal(new[] { "MORE", "LINE" }, layout.Controls.Skip(1).Select(c => ((Button)c).Text));

            PageNavigationTests.Tap(back);

            Assert.Equal("TOOLS", popup.HeaderText.ToString());
            Assert.IsType<ContainerPopupControl.FolderButton>(Assert.Single(layout.Controls));
        }
    }
}
