using System;
using System.Collections.Generic;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class MessageLogTests
    {
        readonly GameStart start;

        public MessageLogTests(GameStart start)
        {
            this.start = start;
        }

        static void Touch(UIControl control, TouchLocationState state, float y, float previousY)
        {
            var touches = new List<TouchActionEventArgs> { new TouchActionEventArgs(0, state, new Vector2(150, y), new Vector2(150, previousY)) };
            control.SetState(new List<int> { 0 }, 1, touches);
            control.SendMessages(touches);
        }

        // The live replay's message log: a tap hits the row under the finger (rows one line high at
        // the log's width, stacked from the top) and hands its message to ItemClicked; a drag taps nothing.
        // Cleared after it scrolled down to its latest row, the log shows its new rows from the top again.
        [Fact]
        public void ATapOnARowOfTheMessageLogGivesItsMessageAndADragNone()
        {
            start.AsUIThread(() =>
            {
                var log = new MessageLogListBox { Bounds = new Rectangle(100, 100, 300, 200) };
                object first = "Tower: cleared to land", second = "N123AB: cleared to land";
                log.AddItem(first, null, Color.White, false);
                log.AddItem(second, null, Color.White, false);
                log.RefreshItemBounds();
                log.Update(0);
                var clicked = new List<object>();
                EventHandler handler = (sender, e) => clicked.Add(sender);
                log.ItemClicked += handler;

                Touch(log, TouchLocationState.Pressed, 122, 122);
                Touch(log, TouchLocationState.Released, 122, 122);
                Touch(log, TouchLocationState.Pressed, 105, 105);
                Touch(log, TouchLocationState.Moved, 160, 105);
                Touch(log, TouchLocationState.Released, 160, 160);
                Assert.Equal(new[] { second }, clicked);

                for (int i = 0; i < 30; i++)
                    log.AddItem("Tower: traffic " + i, null, Color.White);
                log.Update(0);
                log.Clear();
                object third = "Tower: contact ground";
                log.AddItem(third, null, Color.White, false);
                log.RefreshItemBounds();
                log.Update(0);
                Touch(log, TouchLocationState.Pressed, 108, 108);
                Touch(log, TouchLocationState.Released, 108, 108);
                log.ItemClicked -= handler;

                Assert.Equal(new[] { second, third }, clicked);
            });
        }

        // A message that wraps is added at the log's width as tall as its lines, so a tap on its third
        // line hits it and not a row below it.
        [Fact]
        public void ATapOnTheThirdLineOfAWrappedMessageGivesThatMessage()
        {
            start.AsUIThread(() =>
            {
                var log = new MessageLogListBox { Bounds = new Rectangle(100, 100, 300, 200) };
                object wrapped = "Tower: N123AB, wind 270 at 15 gusting 25, runway 27 cleared to land, number two behind the heavy Boeing on a three mile final, caution wake turbulence, report the outer marker and keep your speed up";
                log.AddItem(wrapped, null, Color.White, false);
                log.AddItem("Tower: traffic 1", null, Color.White, false);
                log.AddItem("Tower: traffic 2", null, Color.White, false);
                log.Update(0);
                var clicked = new List<object>();
                EventHandler handler = (sender, e) => clicked.Add(sender);
                log.ItemClicked += handler;

                Touch(log, TouchLocationState.Pressed, 130, 130);
                Touch(log, TouchLocationState.Released, 130, 130);
                log.ItemClicked -= handler;

                Assert.Equal(new[] { wrapped }, clicked);
            });
        }

        // Scrolled down by more than its height, the log draws the rows below the scroll from its top.
        [Fact]
        public void TheMessageLogScrolledPastItsHeightDrawsItsNextRows()
        {
            start.AsUIThread(() =>
            {
                var log = new MessageLogListBox { Bounds = new Rectangle(0, 0, 300, 100) };
                for (int i = 0; i < 40; i++)
                    log.AddItem("Tower: traffic " + i, null, Color.White, false);
                log.RefreshItemBounds();
                log.ScrollToIndex(20, true);

                var pixels = start.Drawn(log);

                // The row's background at its left edge (x 3, y 5), left of its text.
                Assert.Equal(ParsedText.AllColors[17], pixels[5 * 300 + 3]);
            });
        }
    }
}
