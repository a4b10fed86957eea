/*
 * Shows a small engine readout: an "ENG:" label, the first engine's thrust-limit state with one
 * decimal, and the first jet engine's N1 with no decimals. The layout is built only when the
 * aircraft's first engine is a throttled jet; otherwise the text blocks stay null and Render draws
 * nothing. Render rewrites both texts only when the thrust-limit state differs from the last value
 * shown, so N1 is refreshed only alongside a thrust-limit change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Alvatec.Shapes;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class HudGauge : Grid
    {
        TextBlock labelTextBlock;
        TextBlock valueTextBlock;
        JetEngine firstEngine;

        StringBuilder cache;
        /// <summary>
        /// Starts at 0, so a thrust-limit state of 0 on the first frames leaves the initial "0.0"
        /// label and empty N1 text until the state changes.
        /// </summary>
        double lastValue=0.0;

        JetEngine[] engines;

        public HudGauge()
            : base()
        {
            // Only jet engines are kept, so a non-jet engine leaves the gauge empty.
            engines = Game.Aircraft.Dynamics.Engines.OfType<JetEngine>().ToArray();
            // Non-null only when the very first engine is a jet, and in that case it is the same
            // engine as engines[0].
            firstEngine = Game.Aircraft.Dynamics.Engines.FirstOrDefault() as JetEngine;
            if(firstEngine != null && firstEngine.Type == JetEngineType.Throttled)
            {
                switch(Application.CurrentPlatform)
                {
                    case PlatformType.iOS:
                    case PlatformType.Android:
                        sizeProporton = 0.03f;
                        break;
                    default:
                        {
                            // A missing MinSide becomes 0 and falls in the first band; for example
                            // a min side of 1080 gets 0.0311, and anything above 1799 or below 0
                            // gets 0.0255.
                            var minSide = Application.MinSide.GetValueOrDefault();
                            if (minSide >= 0 && minSide <= 899)
                                sizeProporton = 0.0425f;
                            else if (minSide >= 900 && minSide <= 1799)
                                sizeProporton = 0.0311f;
                            else
                                sizeProporton = 0.0255f;
                        }
                        break;
                }

                var tb1 = new TextBlock { Text = "ENG:", Margin = new Framework.Thickness(0, 0, 0, 1) };
                labelTextBlock = new TextBlock { Text = "0.0", Margin = new Framework.Thickness(2, 0, 0, 1), Alignment = HorizontalAlignment.Center };
                valueTextBlock = new TextBlock { Text = string.Empty, Margin = new Framework.Thickness(2, 1), Alignment = HorizontalAlignment.Right };

                // Two half-height rows; the columns split the width 67.5, 20 and 12.5 percent, and
                // only row 0 receives children.
                AddRow(from: 0, to: 0.5f); //ENG:
                AddRow(from: 0.5f, to: 1f);

                AddColumn(from: 0f, to: 0.675f);
                AddColumn(from: 0.675f, to: 0.875f);
                AddColumn(from: 0.875f, to: 1f);

                Add(tb1, 0, 0);
                Add(labelTextBlock, 0, 1);
                Add(valueTextBlock, 0, 2);
            }
        }

        public override void Render(RenderingContext context)
        {
            if (firstEngine != null && engines.Length > 0 && labelTextBlock != null)
            {
                // Exact comparison of the double against the last shown state decides whether any
                // text is rebuilt.
                if (lastValue != (double)firstEngine.ThrustLimitState)
                {
                    labelTextBlock.Text = string.Format("{0:F1}", firstEngine.ThrustLimitState);
                    valueTextBlock.Text = string.Format("{0:F0}", engines[0].N1);
                    lastValue = firstEngine.ThrustLimitState;
                }

                base.Render(context);
            }
        }
    }
}
