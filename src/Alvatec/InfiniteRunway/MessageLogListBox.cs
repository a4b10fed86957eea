/*
 * Draws a scrolling log of colored text rows, plus a welcome-message dialog. AddItem appends a
 * row, measures its wrapped height and may request a scroll to the bottom, which Update performs
 * on the next frame before copying scrollOffsetTarget into ScrollOffset. Render walks rows from
 * the top, skips those above the target and draws the rest until the view is full, using heights
 * RefreshItemBounds recomputes whenever bounds change or Entries is replaced. Finger events tell
 * taps from drags and queue an event with the tapped row's tag. The dialog builds its controls on
 * becoming modal and drops them when the modal dialog is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway
{
    public partial class MessageLogListBox : ScrollViewer
    {
        /// <summary>
        /// One log row. height is in unscaled pixels and is rewritten by AddItem and
        /// RefreshItemBounds; index must equal the row's position in entries, because the alternate
        /// background and the tap lookup read it; colorIndex points into colors; tag is the object
        /// handed back when the row is tapped.
        /// </summary>
        public struct LogEntry
        {
            public string message;
            public bool formatted;
            public int height;
            public int index;
            internal int colorIndex;
            internal int offset;
            internal long time;
            public object tag;
        }

        /// <summary>
        /// Handlers are not stored on this instance but registered with UIManager under the shared
        /// key "MessageLog".
        /// </summary>
        public event EventHandler ItemClicked
        {
            add { UIManager.AttachEvent("MessageLog", value); }
            remove { UIManager.RemoveEvent("MessageLog", value); }
        }

        public int ItemHeight;
        private int totalItems = 0;
        /// <summary>
        /// Set by AddItem and consumed by Update, so the jump to the bottom happens on the next
        /// Update rather than inside AddItem.
        /// </summary>
        private bool scrollToBottomRequested = false;
        /// <summary>
        /// Target row of a pending jump, used by Update while scrollToIndexRequested is set; reset
        /// to -1 after any scroll-to-index and on Clear.
        /// </summary>
        private int requestedScrollIndex = -1;
        private bool scrollToIndexRequested;

        private StringBuilder stringBuilder = new StringBuilder();
        private List<LogEntry> entries = new List<LogEntry>();
        /// <summary>
        /// Palette of distinct text colors; rows hold an index into it, and Clear keeps it, so
        /// stored indices stay valid across clears.
        /// </summary>
        private List<Color> colors = new List<Color>();

        /// <summary>
        /// Reused by AddItem to measure each new row, so adding a row does not create a context per
        /// call.
        /// </summary>
        private RenderingContext renderingContext = new RenderingContext();
        private int lastWidth = 0;

        /// <summary>
        /// Scroll position in unscaled row heights; Update copies it, truncated to int, into
        /// ScrollOffset, and Render compares it with summed row heights.
        /// </summary>
        private float scrollOffsetTarget = 0.0f;
        private bool smoothScrolling = false;

        private long currentTime = 0;
        /// <summary>
        /// Signed sum of vertical finger movement since the last press, so moving down and back up
        /// cancels out. It decides tap versus drag on release and shifts rows without a stored
        /// offset in Render.
        /// </summary>
        private float totalDistanceMoved = 0;
        /// <summary>
        /// Tag of the row drawn highlighted; Render compares it by reference with each row's tag,
        /// and a new press clears it.
        /// </summary>
        private object clickedEntry = null;

        public bool AlternateBackground { set; private get; }
        public ATC.ATCEntity atcEntity { get; set; }
        public bool DisableAutoScroll { get; private set; } = false;
        /// <summary>
        /// Replacing the list re-measures every row at the current width through
        /// OnTransformedBoundsChanged.
        /// </summary>
        public List<LogEntry> Entries { get { return entries; } set { entries = value; OnTransformedBoundsChanged(); } }
        public object ClickedEntry { get { return clickedEntry; } set { clickedEntry = value; } }

        public override void Render(RenderingContext context)
        {
            var currentIndex = -1;
            // Part of a standard row already scrolled past, used as the Y where drawing starts;
            // e.g. ScrollOffset 50 with ItemHeight 26 starts at 24.
            var offset = ScrollOffset % ItemHeight;

            var w = Width;

            context.PushClip(TransformedBounds);

            int itemYTarget = 0;
            int itemY = (int)offset;
            var firstY = itemY;
            lastWidth = (int)w;
            // Stops once the next row would start below the view or the rows run out.
            while (itemY < Height)
            {
                currentIndex++;
                if (currentIndex >= entries.Count)
                    break;

                var entry = entries[currentIndex];

                var host = context.Host;
                // The layout settings are written only when the host is not already in per-line
                // justify mode, so later rows skip rewriting them.
                if (host.StretchType != TextStretchType.PerLineJustify)
                {
                    host.StretchType = TextStretchType.PerLineJustify;
                    host.SpaceMode = TextSpaceMode.WordSpace;
                    host.WrapMode = TextWrapMode.TextWrap;
                    host.LineBreakMode = TextLineBreakMode.Default;
                    host.MaxWidth = 200000;
                }
                // A colorIndex past the end of the palette falls back to a fixed default color
                // instead of throwing.
                if (entry.colorIndex >= colors.Count)
                {
                    host.DefaultColor = ParsedText.AllColors[21];
                }
                else
                {
                    host.DefaultColor = colors[entry.colorIndex];
                }
                host.FontScale = 0.75f;
                // itemYTarget accumulates unscaled heights, so it can be compared with
                // scrollOffsetTarget. Rows that end at or above the target are skipped, and itemY
                // advances only past the rows drawn.
                if (itemYTarget + entry.height > scrollOffsetTarget)
                {
                    var offsetY = itemY;
                    // The vertical shift uses the row's own offset when it has one, otherwise the
                    // finger distance scaled by Zoom; an opposite Translate after drawing reverses
                    // it.
                    if (entry.offset > 0)
                    {
                        Translate(context, 0.0f, MeasuredHeight - entry.offset);
                    }
                    else
                    {
                        Translate(context, 0.0f, MeasuredHeight - ((totalDistanceMoved * Zoom)));
                    }

                    offsetY = itemY + entry.offset;
                    // Background priority: the clicked row's highlight, then, with
                    // AlternateBackground, a different fill for odd indices, else the plain fill.
                    // Each rectangle is inset 2 px from both sides and reaches 2 px above and
                    // below the row.
                    if (clickedEntry == entry.tag)
                    {
                        FillRect(context, new Rect(2, offsetY - 2 , w - 4, entry.height + 4), ParsedText.AllColors[19]);

                    }
                    else if (AlternateBackground)
                    {
                        if (entry.index % 2 == 1)
                        {
                            FillRect(context, new Rect(2, offsetY - 2 , w - 4, entry.height + 4), ParsedText.AllColors[20]);
                        }
                        else
                        {
                            FillRect(context, new Rect(2, offsetY - 2 , w - 4, entry.height + 4), ParsedText.AllColors[17]);
                        }
                    }
                    else
                    {
                        FillRect(context, new Rect(2, offsetY - 2 , w - 4, entry.height + 4), ParsedText.AllColors[17]);
                    }

                    // Multiline is switched on only around this call, so the host is single-line
                    // again for whatever draws next.
                    if (entry.formatted)
                    {
                        context.Host.Multiline = true;
                        Render(context, entry.message, w, itemY);
                        context.Host.Multiline = false;
                    }
                    else
                    {
                        // Unformatted rows are measured and drawn with stretching off, passing (w
                        // - textW) × 0.5 where formatted rows pass w, e.g. 90 for width 300 and
                        // text 120 wide, and 2 px higher; the previous stretch type is restored
                        // afterwards.
                        var textW = MeasureStringWidth(context, entry.message, out int lines);

                        var prevHostStretchType = context.Host.StretchType;
                        context.Host.StretchType = TextStretchType.None;

                        Render(context, entry.message, (w - textW) * 0.5f, itemY - 2);

                        context.Host.StretchType = prevHostStretchType;
                    }

                    if (offsetY != 0)
                    {
                        Translate(context, 0.0f, -(MeasuredHeight - offsetY));
                    }
                    else
                    {
                        Translate(context, 0.0f, -(MeasuredHeight - ((totalDistanceMoved * Zoom))));
                    }
                    // Zoom scales only the on-screen advance; e.g. a 26 px row at Zoom 1.5 moves
                    // itemY by 39.
                    itemY += (int)(entry.height * Zoom);
                }
                itemYTarget += entry.height;
            }

            context.Pop();

            // The red line at the first row's top appears only when offset exceeds about twice
            // OffsetRadius; e.g. with OffsetRadius 5, offset 11 gives 6 and draws it, offset 10
            // gives 5 and does not.
            var upScroll = (int)(offset - OffsetRadius);
            if (upScroll > OffsetRadius)
            {
                context.DrawLine(new Vector2(0, firstY), new Vector2(w, firstY), Color.Red);
            }
            // Recomputed every frame, so a change of Height or Zoom takes effect on the next
            // Render.
            ScrollPaddingBottom = (int)((Height) - (4.0f * Zoom));
        }

        public override void Update(float p)
        {
            // A pending index jump runs first; ScrollToIndex clears scrollToBottomRequested, so it
            // also cancels a bottom request waiting in the same frame.
            if (scrollToIndexRequested)
            {
                ScrollToIndex(requestedScrollIndex, true);
                scrollToIndexRequested = false;
            }
            if (scrollToBottomRequested)
            {
                ScrollToBottom();
            }

            // Any change of the target reaches ScrollOffset here in one step, with no easing
            // between frames.
            if (scrollOffsetTarget != ScrollOffset)
            {
                ScrollOffset = (int)scrollOffsetTarget;
            }
        }

        /// <summary>
        /// Re-measures every row at the current Width: formatted rows get (int)(lines × 19 × 0.75)
        /// with at least one line, e.g. 3 lines give 42; unformatted rows get a fixed 26. Rows are
        /// rebuilt with index set to their position, and offset is not copied, so it returns to 0.
        /// </summary>
        public void RefreshItemBounds()
        {
            // A fresh context, finished at the end, holds the wrap and scale settings used only
            // for this measuring pass.
            RenderingContext tempContext = new RenderingContext();
            tempContext.Host.MaxWidth = (int)Width;
            tempContext.Host.WrapMode = TextWrapMode.TextWrap;
            tempContext.Host.SpaceMode = TextSpaceMode.WordSpace;
            tempContext.Host.StretchType = TextStretchType.PerLineJustify;
            tempContext.Host.FontScale = 0.75f;
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].formatted)
                {
                    MeasureStringWidth(tempContext, entries[i].message, out int lines);
                    if (lines == 0)
                    {
                        lines = 1;
                    }

                    entries[i] = new LogEntry()
                    {
                        message = entries[i].message,
                        formatted = entries[i].formatted,
                        height = (int)(lines * 19 * 0.75f),
                        index = i,
                        colorIndex = entries[i].colorIndex,
                        time = entries[i].time,
                        tag = entries[i].tag
                    };
                }
                else
                {
                    entries[i] = new LogEntry()
                    {
                        message = entries[i].message,
                        formatted = entries[i].formatted,
                        height = 26,
                        index = i,
                        colorIndex = entries[i].colorIndex,
                        time = entries[i].time,
                        tag = entries[i].tag
                    };
                }
            }
            tempContext.Finish();
        }

        protected override void OnTransformedBoundsChanged()
        {
            base.OnTransformedBoundsChanged();
            RefreshItemBounds();
        }

        public long CurrentTime { get { return currentTime; } set { currentTime = value; } }

        /// <summary>
        /// Appends a row for obj, using overrideString when it is not null, else obj.ToString().
        /// Rows added here are always formatted, and a color already in the palette reuses its
        /// index, so the palette grows only with new colors.
        /// </summary>
        public void AddItem(object obj, string overrideString, Color textColor, bool scrollToBottom = true, long time = 0)
        {
            string str = overrideString ?? obj.ToString();

            var index = colors.IndexOf(textColor);
            if (index < 0)
            {
                colors.Add(textColor);
                index = colors.Count - 1;
            }
            // The row is first added with height 0 and time 0, and index equal to the position it
            // takes in the list.
            entries.Add(new LogEntry()
            {
                message = str,
                formatted = true,
                height = 0,
                index = entries.Count,
                colorIndex = index,
                time = 0,
                tag = obj
            });
            // This second write gives the new row the height of its lines wrapped at the current
            // width, as RefreshItemBounds measures them (at least one line, 19 × 0.75 = 14.25
            // truncated to 14 a line), and the caller's time.
            renderingContext.Host.MaxWidth = (int)Width;
            renderingContext.Host.FontScale = 0.75f;
            MeasureStringWidth(renderingContext, str, out int lines);
            entries[entries.Count - 1] = new LogEntry()
            {
                message = entries[entries.Count - 1].message,
                formatted = entries[entries.Count - 1].formatted,
                height = entries[entries.Count - 1].height + (int)(entries[entries.Count - 1].formatted ? Math.Max(lines, 1) * 19 * 0.75f : 26.0f),
                index = entries[entries.Count - 1].index,
                colorIndex = index,
                tag = entries[entries.Count - 1].tag,
                time = time
            };

            // Scrolling is only requested here and done by Update; passing scrollToBottom as false
            // leaves the view where it is.
            if (scrollToBottom && (AutoScroll || entries.Count < totalItems))
            {
                scrollToBottomRequested = true;
                RequestLayout();
            }
        }

        /// <summary>
        /// Sums the heights of rows before scrollToIndex into the target, e.g. heights 14, 28, 26
        /// and index 2 give 42, so Render skips the first two rows. Index entries.Count gives the
        /// total height, an index past the count throws from the list indexer, and 0 or less gives
        /// 0. Both pending requests are cleared; without immediate, Update applies the target on
        /// its next run.
        /// </summary>
        internal void ScrollToIndex(int scrollToIndex, bool immediate = false)
        {
            float height = 0;
            for (int i = 0; i < scrollToIndex; i++)
            {
                height += entries[i].height;
            }

            scrollOffsetTarget = (int)height;


            scrollToBottomRequested = false;
            requestedScrollIndex = -1;
            if (immediate)
            {
                ScrollOffset = (int)scrollOffsetTarget;
            }
        }

        /// <summary>
        /// Resets rows, scroll state and pending requests, but keeps the color palette and
        /// clickedEntry.
        /// </summary>
        public void Clear()
        {
            totalDistanceMoved = 0.0f;
            stringBuilder.Clear();
            entries.Clear();
            ScrollOffset = 0;
            scrollOffsetTarget = 0;
            ScrollPosition = 0;
            scrollToBottomRequested = false;
            requestedScrollIndex = -1;
        }

        private void ScrollToBottom()
        {
            ScrollToIndex(entries.Count, true);
        }

        /// <summary>
        /// A double tap jumps straight to the end of the last row.
        /// </summary>
        protected override void OnFingerDoubleTap(TouchActionEventArgs e)
        {
            ScrollToBottom();
        }

        protected override void OnScrollingChanged(int scrollOffset)
        {
            base.OnScrollingChanged(scrollOffset);
            smoothScrolling = false;
        }

        private void RemoveItem(TextBlock textBlock)
        {

        }

        /// <summary>
        /// Overridden with an empty body, so the base viewer's long-press check is not run for this
        /// list.
        /// </summary>
        protected override void CheckLongPress()
        {
        }

        /// <summary>
        /// A new press starts a fresh drag measurement and clears the highlight before the base
        /// viewer handles it.
        /// </summary>
        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            totalDistanceMoved = 0;
            clickedEntry = null;
            base.OnFingerPressed(e);
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            totalDistanceMoved += e.Position.Y - e.PreviousPosition.Y;
            base.OnFingerMoved(e);
        }

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            // Movement within 10 dip, summed with sign, counts as a tap; more than that cancels
            // the press.
            if (Math.Abs(totalDistanceMoved) <= (int)Utility.ConvertDipToPixel(10))
            {
                // Turns the touch into a content Y: position within the control plus ScrollOffset,
                // less 2 dip, plus the zoomed finger distance. The loop finds the first row whose
                // cumulative end exceeds it; e.g. heights 14 and 28 with Y 20 hit the second row,
                // and a Y past the last row raises no event.
                var offset = ((int)(e.Position.Y - Bounds.Y)) + ScrollOffset - (int)Utility.ConvertDipToPixel(2.0f) + (int)(totalDistanceMoved * Zoom);
                var current = 0;
                foreach (var c in entries)
                {
                    current += c.height;
                    if (current > offset)
                    {
                        // Queues an event carrying the hit row's tag; looking it up through
                        // c.index relies on index matching the row's position.
                        EventQueue.Enqueue(new EventArgs(), this, entries[c.index].tag, new EventHandler((a, b) => { }));
                        break;
                    }
                }
            }
            else
            {
                CancelFingerPressed();
            }
            base.OnFingerReleased(e);
        }
    }

    public partial class WelcomeMessageDialog : Canvas
    {
        private Button welcomeMessageOKButton;
        private TextBlock welcomeMessageTextBlock;
        /// <summary>
        /// Whether the child controls are currently built; cleared on removal so each new showing
        /// builds fresh controls.
        /// </summary>
        bool msgBoxSet = false;
        public WelcomeMessageDialog()
        {
            // Subscribing here means every modal-dialog change, for any dialog, runs the handler
            // below.
            UIManager.ModalDialogChanged += UIManager_ModalDialogChanged;
        }

        private void UIManager_ModalDialogChanged(object sender, EventArgs e)
        {
            // Builds the text block and OK button the first time this dialog becomes the modal
            // dialog after being hidden.
            if (UIManager.ModalDialog == this && !msgBoxSet)
            {
                msgBoxSet = true;
                welcomeMessageOKButton = new Button();
                welcomeMessageTextBlock = new TextBlock();

                welcomeMessageTextBlock.Width = 440;
                welcomeMessageTextBlock.VerticalAlignment = VerticalAlignment.Top;
                welcomeMessageTextBlock.ExpandSpace = true;
                // Shifts the text 30 dip down from the top edge.
                welcomeMessageTextBlock.LayoutTransform = Matrix.CreateTranslation(0, (int)Utility.ConvertDipToPixel(30), 0);

                welcomeMessageOKButton.VerticalAlignment = VerticalAlignment.Bottom;
                welcomeMessageOKButton.IsDefault = true;
                welcomeMessageOKButton.Text = Logic.GetText(1104);
                // OK turns off the welcome prompt and closes the modal dialog, which fires
                // ModalDialogChanged again and so removes these children.
                welcomeMessageOKButton.Click += (a, b) =>
                {
                    Logic.PromptWelcomeMessage = false;
                    UIManager.ModalDialog = null;
                };

                AddChild(welcomeMessageTextBlock);
                AddChild(welcomeMessageOKButton);
            }

            // With no modal dialog shown, the children are removed and msgBoxSet cleared.
            if (UIManager.ModalDialog == null && msgBoxSet && Children.Count > 0)
            {
                RemoveAll();
                msgBoxSet = false;
            }


            // Texts are refreshed on every modal change while the fields hold controls, so a
            // changed welcome message or button text is picked up.
            if (welcomeMessageTextBlock != null)
            {
                welcomeMessageTextBlock.Text = Logic.WelcomeMessage;
            }
            if (welcomeMessageOKButton != null)
            {
                welcomeMessageOKButton.Text = Logic.GetText(1104);
            }
        }

        public override void Render(RenderingContext context)
        {
            // Fills the whole bounds with a fixed color as the dialog background.
            FillRect(context, Bounds, new Color(0, 175, 255), 200);
        }
    }
}
