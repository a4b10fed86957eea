using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("UI")]
    public class LayoutTests
    {
        [Fact]
        public void PageLayoutGivesTheButtonItsPageLooksUp()
        {
            using var graphics = new UIGraphics();
            Grid layout = LayoutReader.Read("UI/Pages/ControllerLayoutPage.xml");
            Assert.NotNull(layout.Get<Button>("okButton"));
        }

        [Fact]
        public void HudLayoutPlacesAnIndicatorByAllOfItsPositionAndSizeElements()
        {
            // X and Y are written for 800 x 480 and placed on 1920 x 1080: (40, 96) is (96, 216); the size stays.
            using var graphics = new UIGraphics();
            Canvas hud = XamlLoader.Load("UI/Pages/HudPage.xml");
            Assert.Equal(new Rectangle(96, 216, 200, 50), hud.FindControl("airspeedIndicator").Bounds);
        }

        [Fact]
        public void HudLayoutLeavesTheTextOfALabelPlacedByItsElementsEmpty()
        {
            // The vertical speed label has no text of its own, only its X, Y, Width and Height elements.
            using var graphics = new UIGraphics();
            Canvas hud = XamlLoader.Load("UI/Pages/HudPage.xml");
            Assert.Equal("", ((TextBlock)hud.FindControl("verticalSpeedLabel")).Text);
        }

        [Fact]
        public void GridGivesFixedCellsTheirSizeAndStarCellsTheRest()
        {
            // 300 x 200: a 100-pixel column and two star columns of (300 - 100) / 2 = 100; a star
            // row of 200 - 50 = 150 above a 50-pixel row.
            var grid = new Grid { Bounds = new Rectangle(0, 0, 300, 200), ColumnSizes = new double[] { 100, -1, -1 }, RowSizes = new double[] { -1, 50 } };
            var first = new UIControl();
            var wide = new UIControl();
            grid.AddChild(0, 0, first);
            grid.AddChild(1, 1, 2, 1, wide);
            grid.UpdateLayout();

            Assert.Equal(new Rectangle(0, 0, 100, 150), first.Bounds);
            Assert.Equal(new Rectangle(100, 150, 200, 50), wide.Bounds);
        }

        [Fact]
        public void PanelLayoutPlacesAChildByItsAttributesAndCaptionsItsButtons()
        {
            // A panel's child stands where its X, Y, Width and Height attributes say, read as the
            // elements are: the pause panel's grid at (105, 44) is (252, 99); Text captions a button.
            using var graphics = new UIGraphics();
            Canvas menu = XamlLoader.Load("UI/Pages/InGameMenuPage.xml");
            Assert.Equal(new Rectangle(252, 99, 390, 486), menu.FindControl("pausedGameGrid").Bounds);
            Assert.Equal("Settings", ((Button)menu.FindControl("SettingsButton")).Text);
        }

        [Fact]
        public void TabControlGivesItsStripAndItsSelectedTabsContentsTheirSideOfIt()
        {
            // At the bottom the contents take the width above the strip; at the left the strip is as
            // wide as the header size with a tab a row, and the contents take the width beside it.
            // Only the selected tab's contents show.
            using var graphics = new UIGraphics();
            var bottom = new TabControl();
            var general = new Grid();
            bottom.AddTab("General", general);
            bottom.Bounds = new Rectangle(0, 0, 1280, 720);
            bottom.Update(0);
            Assert.Equal(new Rectangle(0, 0, 1280, 612), general.Bounds);

            var left = new TabControl { TabStripPlacement = Dock.Left, TabHeaderSize = 100 };
            var live = new Grid();
            var mine = new Grid();
            left.AddTab("Live", live);
            left.AddTab("My", mine);
            left.Bounds = new Rectangle(0, 0, 1280, 720);
            left.Update(0);
            Assert.Equal(new Rectangle(0, 100, 100, 100), left.Children.OfType<Grid>().First().Children[1].Bounds);
            Assert.Equal(new Rectangle(100, 0, 1180, 720), mine.Bounds);
            Assert.True(live.IsVisible);
            Assert.False(mine.IsVisible);
        }

        [Fact]
        public void TabControlGivesEachOfItsTabsTheSameWidth()
        {
            // As the settings page's strip: a tab is as wide as the others, whatever its place.
            using var graphics = new UIGraphics();
            var tabs = new TabControl();
            foreach (var name in new[] { "General", "Multiplayer", "Controls" })
                tabs.AddTab(name, new Grid());
            tabs.Bounds = new Rectangle(0, 0, 1280, 720);
            tabs.Update(0);
            var widths = tabs.Children.OfType<Grid>().First().Children.OfType<TabItem>().Select(t => t.Bounds.Width).ToList();
            Assert.Equal(3, widths.Count);
            Assert.All(widths, w => Assert.Equal(widths[0], w));
        }

        [Fact]
        public void CarouselStandsItsArrowsAtItsEnds()
        {
            using var graphics = new UIGraphics();
            var carousel = new CarouselControl { Bounds = new Rectangle(0, 60, 1280, 540) };
            var arrows = carousel.Children.OfType<Button>().ToList();
            Assert.Equal(new Rectangle(0, 60, arrows[0].Bounds.Width, 540), arrows[0].Bounds);
            Assert.Equal(new Rectangle(1280 - arrows[1].Bounds.Width, 60, arrows[1].Bounds.Width, 540), arrows[1].Bounds);
        }

        [Fact]
        public void TappingATextBlockRaisesItsClicked()
        {
            // As the account's call sign field, which opens the call sign page.
            using var graphics = new UIGraphics();
            var field = new TextBlock { Bounds = new Rectangle(0, 0, 350, 40) };
            bool clicked = false;
            field.Clicked += (sender, e) => clicked = true;
            PageNavigationTests.Tap(field);
            Assert.True(clicked);
        }

        [Fact]
        public void PressingALetterOfAnEditedTextBlockPutsTheCursorBeforeIt()
        {
            // As the property grid's fields, left aligned; then centred in the same box.
            using var graphics = new UIGraphics();
            if (InputService.Instance == null)
                new InputService(IntPtr.Zero);
            var context = RenderingContext.Instance;
            int font = context.GetFont("Consolas", 16);
            float h = context.MeasureString(font, "H").X, width = context.MeasureString(font, "HEADING").X;
            int Pressed(TextFormatFlags alignment, float x)
            {
                ImmediateRenderer.ResetTextBlock("heading");
                TouchLayer.Instance.SetFinger(true, new Vector2(x, 20));
                ImmediateRenderer.Begin();
                context.Begin();
                ImmediateRenderer.TextBlock(new StringBuilder("HEADING"), context, 0, 0, 300, 40, font, Color.White, alignment | TextFormatFlags.VerticalCenter, "heading", true);
                context.End();
                // The finger goes up unseen by the block, and the touch is dropped.
                TouchLayer.Instance.SetFinger(false, new Vector2(x, 20));
                ImmediateRenderer.Begin();
                ImmediateRenderer.End();
                TouchLayer.Instance.SetFinger(false, new Vector2(x, 20));
                var blocks = (IDictionary)typeof(ImmediateRenderer).GetField("textBlockData", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                var block = blocks["heading"];
                return (int)block.GetType().GetField("cursorPosition", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(block);
            }

            // Just inside the E, the second letter.
            Assert.Equal(1, Pressed(TextFormatFlags.Left, h + 2));
            Assert.Equal(1, Pressed(TextFormatFlags.HorizontalCenter, (int)((300 - width) / 2) + h + 2));
        }

        [Fact]
        public void AContextMenuOpensAtTheGivenPointWithTheGivenWidth()
        {
            using var graphics = new UIGraphics();
            var menu = new Alvatec.InfiniteRunway.UI.ContextMenu();
            menu.Open(new Vector2(40, 60), 200);
            Assert.Equal(new Point(40, 60), menu.Bounds.Location);
            Assert.Equal(200, menu.Bounds.Width);
            menu.Dispose();
        }
    }
}
