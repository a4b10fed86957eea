/*
 * Shows a modal notice over the UI. It is a half-transparent black canvas holding a centred panel,
 * with a localized message that embeds the given duration and an OK button. Show builds the
 * controls and adds the canvas to the UI system's root canvas. Pressing OK removes that canvas and
 * calls completed with true. SetTextBlockSizes supplies a line limit and a height when the text
 * block has none.
 */
using Alvatec.Framework;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

using Foundation;

using UIKit;

namespace Alvatec.InfiniteRunway
{    
    public class PurchaseInfoControl
    {
        /// <summary>
        /// Shared by all calls; each Show replaces it with a new text block.
        /// </summary>
        static TextBlock infoTextBlock;
        public PurchaseInfoControl()
        {
        }
        public static void Show(string duration, Action<bool> completed)
        {
            Canvas canvas = new Canvas();

            canvas.BackgroundColor = new Color(0, 0, 0, 0.5f);

            // The panel is 180 px tall and vertically centred: for a screen height of 1080, y is
            // 540 - 90 = 450.
            Panel panel = new Panel()
            {
                BackgroundColor = ThemeColors.BackgroundColor,
                Padding = new ControlPadding(8),
                AutoSize = false,
                Size = new Point2(ThreePanel.middle.centerPanelWidth - 16, 180),
                Position = new Point2(8, (Screen.Instance.Height) / 2 - 180 / 2)
            };

            infoTextBlock = new TextBlock(Theme.GetFont(FontSize.Large, false), Theme.PrimaryTextColor)
            {
                Alignment = TextBlock.TextAlignment.Center,
                VerticalAlignment = TextBlock.VertialTextAlignment.Top,
                Text = "PREMIUM_INFO1_NEXT2".LocalizeFormat(duration),
                Margin = new ControlMargin(0, 8),
            };
            Theme.SetScrollingText(infoTextBlock);
            SetTextBlockSizes(infoTextBlock);

            Button button = new Button(Theme.Button, false)
            {                                
                Alignment = TextBlock.TextAlignment.Center,
                VerticalAlignment = TextBlock.VertialTextAlignment.Bottom,
                Text = "PREMIUM_WARN_OK".Localize()            
            };

            
            // The overlay removes itself before completed runs, so the callback already sees the
            // UI without it.
            button.ButtonClicked += (a, b) => {
                UISystem.Instance.Canvas.Children.Remove(canvas);
                completed(true);
            };

            panel.Controls.Add(infoTextBlock);
            panel.Controls.Add(button);
            canvas.Controls.Add(panel);

            UISystem.Instance.Canvas.Children.Add(canvas);
        }

        static void SetTextBlockSizes(TextBlock textBlock)
        {
            if (textBlock == null)
            {
                return;
            }

            // A limit of 0 counts as unset and becomes 5 lines.
            if (textBlock.MaximumLines == 0)
            {
                textBlock.MaximumLines = 5;
            }

            // Only an unset height is filled, at the panel's inner width. The height allows one 45
            // px line per permitted line plus one, so 5 lines give 6 * 45 = 270 px.
            if (textBlock.Size.Y == 0)
            {
                Point2 size = new Point2(ThreePanel.middle.centerPanelWidth - 16, 45);

                textBlock.Size = new Point2(size.X, (textBlock.MaximumLines + 1) * size.Y);
            }
        }
    }
}
