using System.Collections.Generic;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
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

        // In swipe mode a finger that passes the threshold and moves on swipes once, not on each
        // later move.
        [Fact]
        public void ADragPastTheThresholdSwipesOnce()
        {
            using var graphics = new UIGraphics();
            var jog = new JogControl { Bounds = new Rectangle(0, 0, 100, 40), SelectionMethod = SelectionMethod.Swipe };
            int swipes = 0;
            jog.SwipeRight += (sender, e) => swipes++;
            var drag = new DragGesture { PressedPosition = new Point(10, 10) };
            foreach (int x in new[] { 40, 45, 50 })
            {
                drag.MovedPosition = new Point(x, 10);
                jog.OnFingerMoved(new TouchActionEventArgs(0, TouchLocationState.Moved, new Vector2(x, 10), new Vector2(10, 10)) { Gesture = drag });
            }

            Assert.Equal(1, swipes);
        }

        // A finger held past the long-press time on a button-press jog control opens its flyout
        // once, not again on each later update.
        [Fact]
        public void AHeldPressOpensTheFlyoutOnce()
        {
            using var graphics = new UIGraphics();
            var jog = new JogControl { Bounds = new Rectangle(0, 0, 100, 40), SelectionMethod = SelectionMethod.Swipe, EnableLongPress = true, EnableButtonLongPress = true };
            int shown = 0;
            jog.PopupShowing += (sender, e) => shown++;
            jog.OnFingerPressed(new TouchActionEventArgs(0, TouchLocationState.Pressed, new Vector2(50, 20), new Vector2(50, 20)));
            for (int i = 0; i < 40; i++)
                jog.Update(0.016f);

            Assert.Equal(1, shown);
        }
    }
}
