using Alvatec.InfiniteRunway;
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
            Assert.Equal(new Rectangle(96, 216, 100, 320), hud.FindControl("airspeedIndicator").Bounds);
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
    }
}
