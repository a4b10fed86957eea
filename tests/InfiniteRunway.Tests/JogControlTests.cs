using System.Collections.Generic;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("UI")]
    public class JogControlTests
    {
        // A tap on a jog control whose popup follows the pointer takes the hovered item as the
        // selected one and says so once, with the item it left.
        [Fact]
        public void TapSelectsTheHoveredItemAndRaisesSelectedItemChanged()
        {
            using var graphics = new UIGraphics();
            var first = new JogControlItem { Text = "ORBIT" };
            var second = new JogControlItem { Text = "FREE" };
            var jog = new JogControl { Bounds = new Rectangle(0, 0, 100, 40), SelectionMethod = SelectionMethod.MouseOver };
            jog.Items = new List<JogControlItem> { first, second };
            jog.SelectedItem = first;
            jog.HoveredItem = second;
            var changes = new List<JogControlItemChangedEventArgs>();
            jog.SelectedItemChanged += (sender, e) => changes.Add(e);

            PageNavigationTests.Tap(jog);

            Assert.Same(second, jog.SelectedItem);
            var change = Assert.Single(changes);
            Assert.Same(first, change.OldItem);
            Assert.Same(second, change.Item);
        }
    }
}
