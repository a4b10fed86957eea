/*
 * Lays out a status panel as a grid, with a list box docked to the top and 96 px left free below
 * it, and an overlay grid docked to the bottom. The constructor also builds a background rectangle
 * and a left-aligned info text block in the secondary text colour. Clicking the background
 * rectangle toggles this control's visibility.
 */
using System;
using Alvatec.Framework;
using Alvatec.Framework.Input;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public class SystemStatusControl : Grid
    {
        ControlsListBox listControl;
        Grid infoGrid;
        TextBlock infoTextBlock;
        Button statusButton;
        UIControl backgroundRectangle;

        SystemStatusItem selectedItem;
        TextBlock itemDescriptionTextBlock;

        Grid listGrid;

        public SystemStatusControl()
        {
            listControl = new ControlsListBox();
            listControl.ItemMargin = new ControlMargin(0, 4);
            listControl.Margin = new ControlMargin(0, 0, 0, 96);
            listControl.Dock = DockStyle.Top;
            this.Controls.Add(listControl);

            infoGrid = new Grid();
            infoGrid.LayoutMode = LayoutMode.Overlay;
            infoGrid.Dock = DockStyle.Bottom;
            infoGrid.AutoSize = false;
            // The height is three times the grid's own height as read before this assignment. The
            // width is this control's width at construction time.
            infoGrid.Size = new Point2(Width, infoGrid.Height * 3);
            this.Controls.Add(infoGrid);

            backgroundRectangle = new UIControl();
            backgroundRectangle.Clicked += backgroundRectangle_Clicked;
            backgroundRectangle.BackgroundColor = ThemeColors.transparent2;
            backgroundRectangle.Dock = DockStyle.Top;

            infoTextBlock = new TextBlock();
            infoTextBlock.HorizontalAlignment = Alignment.Near;
            infoTextBlock.VerticalAlignment = TextBlock.VertialTextAlignment.Top;
            infoTextBlock.Margin = new ControlMargin(32, 0);
            infoTextBlock.BorderWidth = 0;
            infoTextBlock.Foreground = Theme.SecondaryTextColor;
            infoTextBlock.Dock = DockStyle.Fill;
            infoTextBlock.Font = ThemeFonts.mainNormal;
        }
        void backgroundRectangle_Clicked(object sender, EventArgs e)
        {
            // Clicking flips the whole control, so a click while it is shown hides it.
            this.Visible = !this.Visible;
        }

        void control_ButtonClicked(object sender, EventArgs e)
        {
        }                           
        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }
    }
}
