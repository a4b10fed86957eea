/*
 * A jog control whose items are view-mode pages: three main pages and five sub-pages are defined
 * when the list starts empty. On iOS and Android, HandleRollover maps the horizontal touch
 * position into zones that select item 0 or 1 or record the NewFeatures rollover in
 * Game.IsRollover, then resets x to 0. DrawItem draws a ring around the selected item whose sweep
 * follows the fade transition's timer, then lays out the item's text three times with base draws
 * of Items[0] between them, shifting the context by platform-specific multiples of cellSize and
 * shifting back after each.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public class PageJogControl : JogControl
    {
        Color subitemColor;

        public PageJogControl()
            : base()
        {
            cascadeData = true;
            background = null;

            // ResetItems is called inside this block, so it runs only when this constructor filled
            // the list.
            if (Values.Count == 0)
            {
                // The Type flag separates the three main pages from the five sub-pages that
                // follow.
                Values.Add(new ValueDefinition<ViewMode>() { Description = "Dashboard", Value = ViewMode.Dashboard, Type=ValueType.Page });
                Values.Add(new ValueDefinition<ViewMode>() { Description = "Instruments/Systems", Value = ViewMode.Instruments, Type = ValueType.Page });
                Values.Add(new ValueDefinition<ViewMode>() { Description = "Flight Revision", Value = ViewMode.Flight, Type = ValueType.Page });

                Values.Add(new ValueDefinition<ViewMode>() { Description = "New IFATC", Value = ViewMode.NewIFATC, Type = ValueType.SubPage });
                Values.Add(new ValueDefinition<ViewMode>() { Description = "IFATC", Value = ViewMode.IFATC, Type = ValueType.SubPage });
                Values.Add(new ValueDefinition<ViewMode>() { Description = "Procedures", Value = ViewMode.Procedures, Type = ValueType.SubPage });
                Values.Add(new ValueDefinition<ViewMode>() { Description = "New Taxi Feature Complete!", Value = ViewMode.NewTaxi, Type = ValueType.SubPage });
                Values.Add(new ValueDefinition<ViewMode>() { Description = "Discovered New Features? Click Here!", Value = ViewMode.NewFeatures, Type = ValueType.SubPage });

                ResetItems();
            }

            UpdateFont();
            subitemColor = new Color(255,0,0,255);
        }

        /// <summary>
        /// Only iOS and Android act here; on other platforms x and y come back as passed. Zone
        /// edges are quarter-widths of the bounds multiplied by the integer value of ViewMode
        /// members, so their positions depend on how that enum is numbered.
        /// </summary>
        protected override void HandleRollover(ref int x, ref int y, bool rollover)
        {
            var rect = GetBounds();

            switch (Application.CurrentPlatform)
            {
                case PlatformType.iOS:
                case PlatformType.Android:
                    {
                        // The tests run in order, so each later zone sees only x beyond the
                        // previous edge; every branch sets x to 0 before the return.
                        if (x< (rect.Width/4)*(int)ViewMode.NewIFATC)
                        {
                            x = 0;
                        }
                        else if(x < (rect.Width/4)*(int)ViewMode.Instruments)
                        {
                            CurrentItem = Items[0];
                            x = 0;
                        }
                        else if (x < (rect.Width / 4) * (int)ViewMode.Procedures)
                        {
                            CurrentItem = Items[1];
                            x = 0;
                        }
                        else
                        {
                            // The rightmost zone changes no item; it records NewFeatures, which
                            // DrawItem checks to highlight its last text draw.
                            Game.IsRollover = ViewMode.NewFeatures;
                            x = 0;
                        }

                        return;
                    }
            }
        }

        protected override void DrawItem(RenderingContext context, ref Rectangle rectangle, JogControlItem item, bool showBackground, int index, int count)
        {
            var isSelected = CurrentItem == item;
            if (isSelected)
            {
                // The ring sweeps over 350 ms: when the fade starts from 0 it grows from 0
                // degrees, otherwise it shrinks from 360; at 175 ms both give 180. Transition must
                // be a TransitionFade or the cast throws.
                var angle = ((TransitionFade)Transition).From == 0 ? 360 * ((TransitionFade)Transition).FadeTimer.ElapsedMilliseconds / 350f : 360 - (360 * ((TransitionFade)Transition).FadeTimer.ElapsedMilliseconds / 350f);
                context.DrawRing(rectangle.Center, 0, rectangle.Height - 6, subitemColor, angle, 0);
            }

            // The caller's rectangle is replaced by a cellSize square at the origin, and the
            // caller sees the final rectangle through ref.
            rectangle = new Rectangle(0, 0, cellSize, cellSize);
            // Shifts right by the margin; each platform case ends with a backward Translate by
            // rectangle.Left plus the same margin.
            context.Translate(rectangle.Left + (margin*cellSize), 0);

            // The three cases run the same sequence and differ only in two offset factors: text
            // highlighted for the NewIFATC rollover, a zero-width base draw of Items[0], text
            // highlighted when selected, a second base draw, then text highlighted for the
            // NewFeatures rollover. Each forward Translate is followed by a backward one built
            // from the same expression.
            switch (Application.CurrentPlatform)
            {
                case PlatformType.iOS:
                    rectangle = item.DrawText(context, rectangle, this, true, isSelected && Game.IsRollover == ViewMode.NewIFATC);
                    // X is set to 0 after this text draw so the next offset is the margin plus the
                    // cellSize factor alone.
                    rectangle.X = 0;

                    context.Translate(rectangle.Left + (margin * cellSize) + (cellSize * 1.075f), 0);
                    // The base draw of Items[0] receives a zero width rectangle.
                    rectangle.Width = 0;
                    base.DrawItem(context, ref rectangle, Items[0], showBackground, index, count);
                    context.Translate(-(rectangle.Left + (margin * cellSize) + (cellSize * 1.075f)), 0);

                    // X is not reset after this draw, so the next offset includes whatever Left
                    // this text draw returns.
                    rectangle = item.DrawText(context, rectangle, this, false, isSelected);

                    context.Translate(rectangle.Left + (margin * cellSize) + (cellSize * 1.158f), 0);
                    rectangle.Width = 0;
                    base.DrawItem(context, ref rectangle, Items[0], showBackground, index, count);
                    context.Translate(-(rectangle.Left + (margin * cellSize) + (cellSize * 1.158f)), 0);

                    rectangle = item.DrawText(context, rectangle, this, true, isSelected && Game.IsRollover == ViewMode.NewFeatures);
                    rectangle.X = 0;

                    context.Translate(-(rectangle.Left + (margin * cellSize)), 0);
                    break;
                case PlatformType.Android:
                    rectangle = item.DrawText(context, rectangle, this, true, isSelected && Game.IsRollover == ViewMode.NewIFATC);
                    rectangle.X = 0;

                    context.Translate(rectangle.Left + (margin * cellSize) + (cellSize * 1.049f), 0);
                    rectangle.Width = 0;
                    base.DrawItem(context, ref rectangle, Items[0], showBackground, index, count);
                    context.Translate(-(rectangle.Left + (margin * cellSize) + (cellSize * 1.049f)), 0);

                    rectangle = item.DrawText(context, rectangle, this, false, isSelected);

                    context.Translate(rectangle.Left + (margin * cellSize) + (cellSize * 1.115f), 0);
                    rectangle.Width = 0;
                    base.DrawItem(context, ref rectangle, Items[0], showBackground, index, count);
                    context.Translate(-(rectangle.Left + (margin * cellSize) + (cellSize * 1.115f)), 0);

                    rectangle = item.DrawText(context, rectangle, this, true, isSelected && Game.IsRollover == ViewMode.NewFeatures);
                    rectangle.X = 0;

                    context.Translate(-(rectangle.Left + (margin * cellSize)), 0);
                    break;
                default:
                    rectangle = item.DrawText(context, rectangle, this, true, isSelected && Game.IsRollover == ViewMode.NewIFATC);
                    rectangle.X = 0;

                    context.Translate(rectangle.Left + (margin * cellSize) + (cellSize * 1.065f), 0);
                    rectangle.Width = 0;
                    base.DrawItem(context, ref rectangle, Items[0], showBackground, index, count);
                    context.Translate(-(rectangle.Left + (margin * cellSize) + (cellSize * 1.065f)), 0);

                    rectangle = item.DrawText(context, rectangle, this, false, isSelected);

                    context.Translate(rectangle.Left + (margin * cellSize) + (cellSize * 1.13f), 0);
                    rectangle.Width = 0;
                    base.DrawItem(context, ref rectangle, Items[0], showBackground, index, count);
                    context.Translate(-(rectangle.Left + (margin * cellSize) + (cellSize * 1.13f)), 0);

                    rectangle = item.DrawText(context, rectangle, this, true, isSelected && Game.IsRollover == ViewMode.NewFeatures);
                    rectangle.X = 0;
                    context.Translate(-(rectangle.Left + (margin * cellSize)), 0);
                    break;
            }

            context.Translate(-rectangle.Left, 0);
        }
    }
}
