/*
 * Builds one row of a system status list: a service name text block and a status button, both
 * docked right. Assigning Item stores the source and copies its service and status names into the
 * row. It also picks the button's fill, border and shadow from the CurrentStatus string. A click
 * on the button is forwarded to OnButtonClick. The glyph constants are characters from the Unicode
 * private use area.
 */
using System;
using Alvatec.Framework;
using Alvatec.Framework.Input;
using Alvatec.InfiniteRunway;
using Microsoft.Xna.Framework;

namespace Alvatec.InfiniteRunway
{
    public partial class SystemStatusControlItem : Grid
    {
        Button statusButton;
        public const string warning = "\uE842";
        public const string connecting = "\uE843";
        public const string ok = "\uE841";
        public const string error = "\uE840";
        public const string unknown = "\uE813";
        public event EventHandler ButtonClicked;
        TextBlock textBlock;

        SystemStatusItem Source;

         public SystemStatusControlItem()
        {
            statusButton = new Button(false);
            statusButton.Dock = DockStyle.Right;
            statusButton.AutoSize = false;
            statusButton.Size = new Point2(135, 44);
            statusButton.Margin = new ControlMargin(8f, 0f, 8, 0f);
            statusButton.GlyphFont = 2;
            statusButton.FontSize = FontSize.Normal;
            statusButton.ButtonClicked += statusButton_ButtonClicked;
            statusButton.ButtonColor = ThemeColors.transparent2;
            // This text is a placeholder until Item is set, which overwrites it with the status
            // name.
            statusButton.Text ="TO_PAGE".Localize()+" <";
            // Replaces the 8/0/8/0 margin set above; this is the margin the button keeps.
            statusButton.Margin = new Thickness(16, 8, 8, 8);

            this.Controls.Add(statusButton);

            textBlock = new TextBlock();
            textBlock.HorizontalAlignment = Alignment.Near;
            textBlock.VerticalAlignment = TextBlock.VertialTextAlignment.Center;
            textBlock.Margin = new Thickness(16,0,16,0);
            textBlock.Dock = DockStyle.Right;
            this.Controls.Add(textBlock);
        }
        void statusButton_ButtonClicked(object sender, EventArgs e)
        {
            OnButtonClick();
        }
        public override void Render(RenderingContext context)
        {
            base.Render(context);
        }
        public SystemStatusItem Item
        {
            set
            {
                // A null value throws at the first property read below, after Source has already
                // been set to null.
                this.Source = value;

                textBlock.Text = value.ServiceName;
                statusButton.Text = value.StatusName;

                // Matching is exact and case-sensitive. Each named status sets DisabledTextColor
                // to whiteIsh. OK alone gets a transparent border; the others use the button
                // colour as the border.
                switch (value.CurrentStatus)
                {
                    case "OK":
                        statusButton.ButtonColor = ThemeColors.transparent4;
                        statusButton.BorderColor = ThemeColors.transparent;
                        statusButton.DropShadow = true;
                        statusButton.DisabledTextColor = ThemeColors.whiteIsh;
                        break;
                    // Same colours as DEGRADED, but without a drop shadow.
                    case "MAINTENANCE":
                        statusButton.ButtonColor = ThemeColors.warning;
                        statusButton.BorderColor = statusButton.ButtonColor;
                        statusButton.DropShadow = false;
                        statusButton.DisabledTextColor = ThemeColors.whiteIsh;
                        break;
                    case "STABLE":
                        statusButton.ButtonColor = ThemeColors.orange;
                        statusButton.BorderColor = statusButton.ButtonColor;
                        statusButton.DropShadow = true;
                        statusButton.DisabledTextColor = ThemeColors.whiteIsh;
                        break;
                    case "DEGRADED":
                        statusButton.ButtonColor = ThemeColors.warning;
                        statusButton.BorderColor = statusButton.ButtonColor;
                        statusButton.DropShadow = true;
                        statusButton.DisabledTextColor = ThemeColors.whiteIsh;
                        break;
                    case "DOWN":
                        statusButton.ButtonColor = ThemeColors.errorRed;
                        statusButton.BorderColor = statusButton.ButtonColor;
                        statusButton.DropShadow = true;
                        statusButton.DisabledTextColor = ThemeColors.whiteIsh;
                        break;
                    // Any other status, lowercase forms included, uses OK's fill with a matching
                    // border. It leaves DisabledTextColor unchanged, so a reused row keeps the
                    // value set by its previous status.
                    default:
                        statusButton.ButtonColor = ThemeColors.transparent4;
                        statusButton.BorderColor = statusButton.ButtonColor;
                        statusButton.DropShadow = true;
                        break;
                }
            }
        }
    }
}
