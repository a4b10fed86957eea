/*
 * Draws a vertical value tape: a window from currentMin to currentMax, labelled ticks every six
 * intervals, minor ticks between them, and an optional projection marker at the current value.
 * Update moves the window edges to multiples of six intervals around the value within the min and
 * max bounds. Render maps any value v to a height of (Bounds.Height - 4) * (currentMax - v) /
 * (currentMax - currentMin) below the top. Render pushes six opacity and translation states and
 * pops all six at the end.
 */
using Alvatec.Framework;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System;

using System.Diagnostics;
using System.Text;
using XnaRectangle = Microsoft.Xna.Framework.Rectangle;

namespace Alvatec.InfiniteRunway
{
    public partial class ValueScaleControl : UIControl
    {
        /// <summary>
        /// min and max bound the window, currentMin and currentMax are the edges in use, interval
        /// is the unit whose sixfold is one major step, and visibleExtends and smallTicks feed tick
        /// thickness and minor spacing.
        /// </summary>
        double currentMin, currentMax, min, max, value, redTapeValue, interval, visibleExtends, smallTicks;
        HorizontalAlignment horizontalContentAlignment;

        public double Min
        {
            // Setting a bound also resets the matching window edge.
            set { min = value; currentMin = min; }
        }
        public double Max
        {
            set { max = value; currentMax = max; }
        }
        public double Value
        {
            set 
            {
                if (value != this.value)
                {
                    // lastDiff keeps the size of the latest change; it divides projectedValue in
                    // Render's projection label.
                    lastValue = this.value;
                    lastDiff = value - this.value;
                    this.value = value;
                }
            }
        }
        public double RedTapeValue
        {
            set { redTapeValue = value; }
        }
        public double Interval
        {
            set { interval = value; }
        }
        public double VisibleExtends
        {
            set { visibleExtends = value; }
        }
        public double SmallTicks
        {
            set { smallTicks = value; }
        }
        public HorizontalAlignment HorizontalContentAlignment
        {
            set { horizontalContentAlignment = value; }
        }

        double lastValue, lastDiff;
        double projectedValue, projectedIncrease, lastIncrease;
        Stopwatch projectionUpdateTimer;
        /// <summary>
        /// Optional label text per major tick value, looked up by exact double key.
        /// </summary>
        Dictionary<double, ValueData> values;

        Color inactiveItemTextColor;

        Color transparentBackground;

        StringBuilder stringBuilder;
        StringBuilder stringBuilder2;

        double projectedValueRefreshThreshold;

        public ValueScaleControl()
            : base()
        {
            values = new Dictionary<double, ValueData>();
            projectionUpdateTimer = Stopwatch.StartNew();

            sizeProporton = 0.095f;
            showBackground = true;

            inactiveItemTextColor = new Color(76, 83, 96, 256);
            transparentBackground = new Color(255, 255, 255, 0);
        }

        public override void Update(float p)
        {
            // Tick thickness comes from the visible extent and the major step of six intervals,
            // e.g. extent 31 and interval 1 gives 9/6 = 1.5.
            regionStyle.ItemHeight = (float)(1f*((((float)visibleExtends-1f) / 3f)-1f)/(interval*6f));

            // The window low edge snaps down to a multiple of six intervals and only ever widens
            // downward.
            if(0>=Math.Floor(value / (interval * 6f)) * (interval * 6f)
                || Math.Floor(value / (interval * 6f)) * (interval * 6f)<max)
            {
                // Example with interval 1: value 20 gives floor(20/6)*6 = 18, so currentMin drops
                // to 18 unless it is already lower.
                var newMin = Math.Floor(value / (interval * 6f)) * (interval * 6f);
                // This case is reached only when newMin is 0 or below, since the outer test
                // otherwise needs newMin < max; the edge is then held at max.
                if (newMin >= max)
                {
                    newMin = max;
                    if (currentMin > newMin)
                        currentMin = newMin;
                }
                else
                {
                    // A snapped low edge above the current high edge first pulls currentMin up to
                    // currentMax.
                    if (newMin > currentMax)
                        currentMin = currentMax;

                    if (currentMin > newMin)
                        currentMin = newMin;
                }
            }

            // The high edge snaps up to a multiple of six intervals and only widens upward.
            if(32768<=Math.Ceiling(value / (interval * 6f)) * (interval * 6f)
                || Math.Ceiling(value / (interval * 6f)) * (interval * 6f)>min)
            {
                // The same value 20 gives ceil(20/6)*6 = 24, raising currentMax to 24 if it is
                // lower.
                var newMax = Math.Ceiling(value / (interval * 6f)) * (interval * 6f);
                // When newMax is at or below min, the high edge is held at min.
                if (newMax <= min)
                {
                    newMax = min;
                    if (currentMax < newMax)
                        currentMax = newMax;
                }
                else
                {
                    if (newMax < currentMin)
                        currentMax = currentMin;

                    if (currentMax < newMax)
                        currentMax = newMax;
                }
            }

            base.Update(p);
        }

        public override void Render(RenderingContext context)
        {
            background = transparentBackground;

            // First of the six pushes that the loop at the end pops.
            context.PushOpacity(Opacity);

            // The scale draws inside its own bounds.
            context.Translate(Bounds.X, Bounds.Y);

            // The width of six digits sets the label column, and the height sets the tick and ring
            // size.
            var size = context.Resources.CalendarFont.MeasureString("000000");

            // The vertical offset puts the current value on the scale, where currentMax is the top
            // and currentMin the bottom.
            context.Translate(GetRenderableBounds().Height, (float)((double)(Bounds.Height - 4f) * ((currentMax - value) / (currentMax - currentMin))) - 4);

            // For the offset above, height 104, window 18 to 24 and value 20 give 100 * 4/6 - 4,
            // about 62.7 pixels down; a marker is drawn there only for a positive projectedValue.
            if (projectedValue > 0)
            {
                context.DrawCircleRing(new XnaRectangle(0, 0, (int)(size.Y * 0.6f) - 1,(int)(size.Y * 0.6f) - 1), 5, color: new Color(0, 180, 0, 255), antiAliasing: true);

                // The {0,4} format pads to at least four characters, so Substring(0, 4) always has
                // enough and longer numbers are cut to four.
                context.DrawString(
                    context.Resources.CalendarFont,
                    string.Format("{0,4}", (projectedValue / lastDiff) * projectedIncrease).Substring(0, 4),
                    new Vector2(1, 0),
                    new Color(0, 200, 0, 200),
                    drawBorder: true
                );

                // The yellow ring's angle shows the projection's place inside a major step, e.g.
                // interval 1 and projectedValue 9 give 9 % 6 = 3, half of 6, so 180 degrees.
                context.DrawCircleRing(new XnaRectangle(0, 0, (int)(size.Y * 0.6f) - 1, (int)(size.Y * 0.6f) - 1), 5, color: new Color(255, 255, 0, 255), angle: ((projectedValue % (interval * 6)) / (interval * 6)) * 360);
            }

            // This is a second translation, not a pop, so it counts toward the six pops.
            context.Translate(0, -(float)((double)(Bounds.Height - 4f) * ((currentMax - value) / (currentMax - currentMin))) + 4);

            // currentMin is printed at the bottom and currentMax at the top, both truncated to
            // int.
            context.DrawString(
                context.Resources.CalendarFont,
                ((int)currentMin).ToString(),
                new Vector2((int)size.X, (int)GetRenderableBounds().Height - 4),
                new Color(150, 150, 150, 255),
                drawBorder: true
            );
            context.DrawString(
                context.Resources.CalendarFont,
                ((int)currentMax).ToString(),
                new Vector2((int)size.X, 0),
                new Color(150, 150, 150, 255),
                drawBorder: true
            );

            // Major labels run from the top multiple down to one step below the window.
            for (double i = currentMax - (currentMax%(interval*6)); i>=(currentMin-(interval*6)); i-=(interval*6))
            {
                // Example: currentMax 25 with interval 1 starts the loop at 24 and, with
                // currentMin 18, visits 24, 18 and 12.
                ValueData valueData;
                string valueText;
                // A label from values replaces the number's own text, and is drawn in black only
                // while its tick lies fully above the bottom edge; other ticks use the inactive
                // color.
                if (values.ContainsKey(i))
                {
                    valueData = values[i];
                    valueText = valueData.value;
                }
                else
                {
                    valueData = null;
                    valueText = i.ToString();
                }

                var startY = (Bounds.Height-4f) * ((currentMax - i) / (currentMax - currentMin));

                var height = 2;
                var newheight = ((int)(size.Y * 0.6f) - 1);
                // Each tick is a rounded bar starting at x = Bounds.Height, six digits wide,
                // placed 2 pixels above its value's height.
                var rect = new XnaRectangle((int)(Bounds.Height), (int)(startY - height), (int)size.X, newheight);
                context.DrawRoundRect(rect, new Color(255, 255, 255, 200), (float)(height / 2));

                if(valueData!=null && rect.Bottom<Bounds.Height)
                {
                    context.DrawString(
                        context.Resources.CalendarFont,
                        valueText,
                        new Vector2((int)size.X, (int)startY),
                        new Color(0, 0, 0, 255),
                        drawBorder: true
                    );
                }
                else
                {
                    context.DrawString(
                        context.Resources.CalendarFont,
                        valueText,
                        new Vector2((int)size.X, (int)startY),
                        inactiveItemTextColor,
                        drawBorder: true
                    );
                }
            }

            // Minor ticks are drawn to the right of the label column.
            context.Translate(GetRenderableBounds().Height + size.X + 2, 0);

            // Minor ticks split each major step into interval/smallTicks parts; a smallTicks of 0
            // gives an infinite step.
            for (double i = (interval * 6);i >= (interval / smallTicks);i -= (interval/smallTicks))
            {
                // The wider seven-digit measure sets where the short second line of each minor
                // tick begins.
                var size2 = context.Resources.CalendarFont.MeasureString("0000000");

                // Each minor tick draws a full line from x 0 and a shorter one from 1.5 times that
                // width, both at currentMax % (6*interval) + i window units down; interval 1 and
                // smallTicks 2 give twelve offsets from 6 down to 0.5.
                context.DrawLine(
                    new Vector2(0, (float)((Bounds.Height-4f) * (((currentMax % (interval * 6)) + i) / (currentMax - currentMin))) - 4),
                    new Vector2(Bounds.Height, (float)((Bounds.Height - 4f) * (((currentMax % (interval * 6)) + i) / (currentMax - currentMin))) - 4),
                    new Color(200, 200, 200, 150),
                    regionStyle.ItemHeight);

                context.DrawLine(
                    new Vector2(size2.X * 1.5f, (float)((Bounds.Height-4f) * (((currentMax % (interval * 6)) + i) / (currentMax - currentMin))) - 4),
                    new Vector2(Bounds.Height, (float)((Bounds.Height - 4f) * (((currentMax % (interval * 6)) + i) / (currentMax - currentMin))) - 4),
                    new Color(200, 200, 200, 150),
                    regionStyle.ItemHeight);
            }

            context.Translate(-(GetRenderableBounds().Height + size.X + 2), 0);

            // The opacity and the five moves of the origin are taken back for later draws.
            for (int i = 0; i < 6; i++)
                context.Pop();
        }

        public double ProjectedValueRefreshThreshold
        {
            set { projectedValueRefreshThreshold = value; }
        }

        /// <summary>
        /// Holds a tick's replacement label text.
        /// </summary>
        private class ValueData
        {
            public string value;
        }
    }
}
