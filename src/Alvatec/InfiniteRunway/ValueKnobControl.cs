/*
 * A jog knob that steps through whole-number items from MinValue to MaxValue, one item per number
 * with its text as ID. A tap or swipe moves CurrentItem by one index and stores a signed deadZone
 * in steps of 60, which the next release reads to pick a direction; isHolding blocks further steps
 * until a release clears it. Update acts only while a ValueChanged handler is attached: it resyncs
 * the item to currentValue during long presses and makes a timed step after release.
 * OnValueUpdated parses the chosen item's ID back into currentValue and refreshes the shown text,
 * and RenderFlyout draws either that value or an error notice when the message service shows
 * important errors.
 */
using System;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class ValueKnobControl : JogControl
    {
        /// <summary>
        /// The selected item; OnSwipeUp and OnSwipeDown default it to Items[0] when it has no ID.
        /// </summary>
        JogControlItem currentItem;

        /// <summary>
        /// Delay before the first timed step after a selection change, added into intervalTime in
        /// Update.
        /// </summary>
        float initialSwitchTimeStep;
        /// <summary>
        /// Minimum gap between timed steps in Update, which also backdates startTime by it on a
        /// first change.
        /// </summary>
        float switchTimeStep;

        bool isCheckBox;

        float maxValue;
        float minValue;

        /// <summary>
        /// Signed swipe memory in steps of 60, kept within -180 to 180; OnValueUpdated resets it to
        /// 0.
        /// </summary>
        protected int deadZone;
        /// <summary>
        /// Half a second per value change, consumed by OnValueUpdated.
        /// </summary>
        protected float updateTime;
        protected float currentValue;

        /// <summary>
        /// Set whenever the item is chosen through CurrentItem or a press starts over the knob;
        /// Update uses it to restart its timing and OnValueUpdated clears it.
        /// </summary>
        protected bool firstChange;
        protected bool valueUpdated;

        float[] stopValues;

        Color popoutBackgroundColor;

        public JogControlItem CurrentItem
        {
            get { return currentItem; }
            set
            {
                currentItem = value;
                // Assigning through the property, unlike the field, restarts Update's step timing.
                firstChange = true;
            }
        }

        public float SwitchTimeStep
        {
            set
            {
                switchTimeStep = value;
            }
        }

        public float InitialSwitchTimeStep
        {
            set
            {
                initialSwitchTimeStep = value;
            }
        }

        public bool IsCheckBox
        {
            set
            {
                isCheckBox = value;
            }
        }

        public float MaxValue
        {
            set
            {
                maxValue = value;

                // Each bound change rebuilds the item list at once.
                UpdateItems();
            }
        }

        public float MinValue
        {
            set
            {
                minValue = value;

                UpdateItems();
            }
        }

        public event EventHandler ValueChanged;

        bool invertControl;

        public bool InvertControl
        {
            set
            {
                invertControl = value;
            }
        }

        public float Value
        {
            get { return currentValue; }
            set
            {
                if (currentValue != value)
                {
                    // Each change adds half a second to updateTime, which is used up when the
                    // value is next applied.
                    updateTime += 0.5f;
                    currentValue = value;
                }
            }
        }

        public float[] StopValues
        {
            set
            {
                stopValues = value;
            }
        }

        private void UpdateItems()
        {
            // A single item is kept, so repeated calls with one item add to it instead of
            // clearing.
            if (Items.Count > 1)
            {
                Items.Clear();
            }

            // One item per whole step from minValue to maxValue inclusive, e.g. -2 to 2 gives five
            // items with IDs "-2" to "2".
            for (var i = minValue; i <= maxValue; i++)
            {
                var item = new JogControlItem();
                item.ID = i.ToString();
                Items.Add(item);
            }
        }

        System.Text.StringBuilder popoutText;
        public System.Text.StringBuilder PopoutText
        {
            // Only the constructor assigns the builder; RenderFlyout and OnPopupShowing refill its
            // contents.
            private set
            {
                popoutText = value;
            }
            get
            {
                return popoutText;
            }
        }
        protected override void DrawText(RenderingContext context, ref Rectangle localBounds, ref Color foreground)
        {
            base.DrawText(context, ref localBounds, ref foreground);
        }

        public ValueKnobControl()
            : base()
        {
            sizeProporton = 0.06f;

            PretransitionUpdates = 1;

            style.Margin = 2;
            style.ColumnForeground = 0;
            style.RowForeground = 0;

            style.CircumferenceForeground = (byte)255;
            style.Background = new Color(0, 0, 0, 128);

            // The popout background keeps the style's black at alpha 128, while the knob's own
            // background takes CircumferenceForeground, 255, as alpha and so is opaque.
            popoutBackgroundColor = new Color(style.Background.Red, style.Background.Green, style.Background.Blue, (byte)128);
            background = new Color(style.Background.Red, style.Background.Green, style.Background.Blue, (byte)style.CircumferenceForeground);

            sb = new System.Text.StringBuilder();
            PopoutText = new System.Text.StringBuilder();
        }

        internal override void OnFingerPressed(TouchActionEventArgs e)
        {
            if (IsMouseOver)
            {
                // A press over the knob restarts the step timing in Update and forgets any pending
                // swipe.
                firstChange = true;
                Swipe = SwipeType.None;
            }

            base.OnFingerPressed(e);

            e.Handled = true;
        }

        internal override void OnFingerReleased(TouchActionEventArgs e)
        {
            // isHolding is cleared first so the tap step below can run; OnSwipeUp and OnSwipeDown
            // do nothing while it is set.
            isHolding = false;
            if (IsMouseOver)
            {
                // A release with a dead zone under 120 acts as a tap; even multiples of 60 step up
                // and odd ones step down.
                if (deadZone < 120)
                {
                    // Integer division keeps the sign, so -60 gives -1, which is odd and steps
                    // down, while 0 and -120 give even results and step up.
                    if (((deadZone / 60) % 2) == 0)
                    {
                        OnSwipeUp();
                    }
                    else
                        OnSwipeDown();
                }
            }

            base.OnFingerReleased(e);

            e.Handled = true;
        }

        internal override void OnFingerMoved(TouchActionEventArgs e)
        {
            base.OnFingerMoved(e);
        }

        protected override void OnSwipeUp()
        {
            if (!isHolding)
            {
                // Items must be non-empty here or indexing throws.
                if (currentItem?.ID == null)
                    currentItem = Items[0];

                // Up moves to the previous index, which holds the next lower number since
                // UpdateItems builds items ascending; at index 0 the item stays.
                var currentIndex = Items.IndexOf(currentItem);

                if (currentIndex > 0)
                    CurrentItem = Items[currentIndex - 1];

                // Within this class only OnFingerReleased clears isHolding again.
                isHolding = true;

                // Steps are 60 units, capped at -180 and 180.
                deadZone = Math.Max(-180, deadZone - 60);
            }
        }

        protected override void OnSwipeDown()
        {
            if (!isHolding)
            {
                if (currentItem?.ID == null)
                    currentItem = Items[0];

                var currentIndex = Items.IndexOf(currentItem);

                // Down moves to the next index and a higher number, stopping at the last item.
                if (currentIndex < Items.Count - 1)
                    CurrentItem = Items[currentIndex + 1];
                isHolding = true;

                deadZone = Math.Min(180, deadZone + 60);
            }
        }

        public override void Update(float p)
        {
            // Nothing in Update runs without a ValueChanged subscriber.
            if (ValueChanged != null)
            {
                if (currentValue != maxValue
                && currentValue != minValue
                && IsPressed && currentTime - startTime >= touchTimeStep
                && isHolding)
                {
                    // During a held press strictly inside the range the list is rebuilt and the
                    // item resynced to currentValue, e.g. minValue -2 and value 1 select index 3,
                    // ID "1".
                    UpdateItems();
                    var current = Items.IndexOf(currentItem);
                    if (current > 0)
                        CurrentItem = Items[current - 1];

                    // The item is chosen from the value offset by minValue, replacing the step
                    // just before it.
                    CurrentItem = Items[(int)currentValue - (int)minValue];

                    // The timers restart from zero, so intervalTime becomes just
                    // initialSwitchTimeStep.
                    touchTimeStep = 0;
                    startTime = 0;
                    currentTime = 0;
                    intervalTime = initialSwitchTimeStep + currentTime;
                }

                if (!isHolding)
                {
                    // Time only advances while not holding.
                    currentTime += p;
                    if (firstChange)
                    {
                        // On a first change startTime is set back by switchTimeStep, so once
                        // intervalTime has passed the first timed step is due at once.
                        touchTimeStep = 1;
                        intervalTime = initialSwitchTimeStep + startTime;
                        if (switchTimeStep == 0)
                            startTime = currentTime;
                        else
                            startTime = currentTime - switchTimeStep;
                    }
                    // currentValue != maxValue || currentValue != minValue is true unless max
                    // equals min, so the step is in effect only blocked for check boxes at
                    // minimum.
                    if (intervalTime <= currentTime && currentTime - startTime >= switchTimeStep && (currentValue != maxValue || currentValue != minValue && !isCheckBox))
                    {
                        // Each timed step restarts the gap; since the step methods set isHolding,
                        // this branch then idles until the next release.
                        startTime = currentTime;

                        // Check boxes always step up; otherwise a value below maxValue steps
                        // toward it and one above steps back.
                        if (isCheckBox)
                            OnSwipeUp();
                        else if (currentValue < maxValue && !invertControl)
                            OnSwipeDown();
                        else if (currentValue > maxValue && !invertControl)
                            OnSwipeUp();
                        else
                        {
                            // The inverted direction runs until the minimum, then switches back.
                            OnSwipeDown();
                            if (currentValue == minValue)
                                invertControl = false;
                        }

                        // Later steps are paced by switchTimeStep alone, with intervalTime
                        // cleared.
                        touchTimeStep = switchTimeStep;
                        intervalTime = 0;
                    }
                }
            }
        }

        protected virtual void UpdateValue(float newInterval)
        {
            if (currentItem != null)
            {
                // Item IDs must parse as floats; UpdateItems makes them so.
                currentValue = float.Parse((string)currentItem.ID);
                sb.Clear();
                // "#0" shows a whole number, so an ID of "2.7" shows as "3".
                sb.Append(currentValue.ToString("#0"));
                ((GridTextItem)gridItem.Item).Text = sb.ToString();
            }
        }

        protected override void OnPopupShowing()
        {
            popoutText.Clear();
            // The popout is refilled with the rounded value just before it appears.
            popoutText.Append(currentValue.ToString("#0"));

            base.OnPopupShowing();
        }

        protected virtual void UpdateCheckedState()
        {}

        protected override void OnValueUpdated()
        {
            // After any value update the next tap starts from deadZone 0, which steps up.
            firstChange = false;
            deadZone = 0;

            if (valueUpdated)
            {
                valueUpdated = false;
            }

            if (ValueChanged != null)
            {
                // currentValue != currentValue holds only for NaN, so check boxes rarely reach
                // this block.
                if ((isCheckBox && currentValue != currentValue) || !isCheckBox)
                {
                    if ((isCheckBox && currentValue == minValue) || (!isCheckBox && currentValue > currentValue))
                    {
                        var start = (int)(40 * sizeProporton);
                        // Nine lines are drawn, starting at x = start to start + 8, each ending
                        // 40*sizeProporton past Bounds.Width - Bounds.Height on the bottom edge,
                        // in white with alpha 1.
                        for (var i = start; i <= start + 8; i++)
                        {
                            UIControl.DrawLine(new Point(i, (int)Bounds.Height), new Point((int)(Bounds.Width - Bounds.Height + (int)(40 * sizeProporton )), (int)Bounds.Height), new Color(255, 255, 255, 1));
                        }
                    }
                    else
                    {
                        var start = (int)(8 * sizeProporton);
                        for (var i = start; i <= start + 8; i++)
                        {
                            UIControl.DrawLine(new Point(i, (int)Bounds.Height), new Point((int)(Bounds.Width - Bounds.Height + (int)(40 * sizeProporton)), (int)Bounds.Height), new Color(255, 255, 255, 1));
                        }
                    }

                    // The accumulated updateTime is passed on and then cleared.
                    UpdateValue(updateTime);
                    updateTime = 0;
                }

                if (currentValue != maxValue
                && currentValue != minValue)
                {
                    // When the block above ran, updateTime is already 0 here, so touchTimeStep
                    // only grows by time it did not consume.
                    touchTimeStep += updateTime;
                }
            }
            else
            {
                // Without a subscriber the value is applied but updateTime keeps accumulating.
                UpdateValue(updateTime);
            }
        }

        protected override void DrawItem(RenderingContext context, ref Rectangle rectangle, JogControlItem item, bool showBackground, int index, int count)
        {
            // Only item index 6 draws a ring, and only when its cell is not square.
            if (index == 6 && rectangle.Height != rectangle.Width)
            {
                // The ring is centred on the cell and sized to the cell width less 6.
                context.DrawRing(rectangle.Center, 0, rectangle.Width - 6, foreground, 360, 0);
            }
        }

        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }

        protected override void RenderFlyout(RenderingContext context)
        {
            // An error notice replaces the value whenever the service shows important messages and
            // holds an Error message.
            var showPopout = false;
            if (Application.VirtualCockpit.SystemMessasing.DisplayImportantMessages)
            {
                var messageItem = Application.VirtualCockpit.SystemMessasing.GetFirstMessageByType(MessageType.Error);
                showPopout = messageItem != null;
            }

            if (showPopout)
            {
                PopoutText.Clear();
                PopoutText.Append("Error");
                PopoutText.Append("\n");
                PopoutText.Append("Review the on screen Message/Error and take corrective action");

                showUpdates = true;
                // sizeProporton and background stay at these values after the call, and the notice
                // text is cleared once drawn.
                sizeProporton = 0.25f;

                showBackground = true;
                background = popoutBackgroundColor;
                base.RenderFlyout(context);

                PopoutText.Clear();
                PopoutText.Append("");
            }
            else
            {
                if (isCheckBox)
                {
                    // Check boxes show ValueText; other knobs show PopoutText only once an item
                    // with an ID is selected.
                    EfficientDraw(context, ValueText);
                }
                else
                {
                    if (currentItem?.ID != null)
                        EfficientDraw(context, PopoutText);
                }
            }
        }

        private void RenderPopout(RenderingContext context)
        {
            // Only text longer than two characters shows, e.g. "-12" draws and "12" does not.
            if (PopoutText.Length > 2)
            {
                showUpdates = true;
                sizeProporton = 0.25f;

                showBackground = true;
                background = popoutBackgroundColor;
                base.RenderFlyout(context);
            }
        }
    }
}
