/*
 * Shows a two-button message box as a modal dialog and reports the choice through a callback. Show
 * builds a fixed-size canvas with the buttons along the bottom, a title split into one centered
 * line per word at the top, and the message in the middle. It then opens the canvas with UIManager
 * and blurs the camera. Both buttons and dismissing the dialog close it first and then call
 * completed: true for the right button, false for the left button or dismissal.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway {
    public class LongMessageBox
    {
        public LongMessageBox()
        {
        }

        /// <summary>
        /// completed may be null; every path checks before calling it.
        /// </summary>
        public static void Show(String message, String title, Action<bool> completed, string leftButton = "Cancel", string rightButton = "Continue")
        {
            Canvas canvas = new Canvas();
            canvas.HorizontalAlignment = HorizontalAlignment.Center;
            canvas.VerticalAlignment = VerticalAlignment.Center;
            canvas.Padding = new Thickness(40f, 40f, 40f, 50f);
            canvas.BorderThickness = new Thickness(2f);
            canvas.CornerRadius = new CornerRadius(25f);
            canvas.Width = 800f;
            canvas.Height = 450f;
            // The left button is added first, so it sits before the right one in the layout.
            ButtonLayout control = new ButtonLayout();
            Button button = new Button();
            button.Margin = new Thickness(10);
            button.Text = leftButton;
            button.ButtonClicked += delegate (object a, EventArgs b)
            {
                // The dialog is closed before completed runs, so the callback sees it already
                // gone.
                UIManager.CloseModalDialog();
                if (completed != null) completed(false);
            };
            control.Buttons.Add(button);
            button = new Button();
            button.Margin = new Thickness(10);
            button.Text = rightButton;
            button.ButtonClicked += delegate (object a, EventArgs b)
            {
                UIManager.CloseModalDialog();
                if (completed != null) completed(true);
            };
            control.Buttons.Add(button);
            control.Width = 750f;
            canvas.Add(control);
            control.VerticalAlignment = VerticalAlignment.Bottom;
            control.HorizontalAlignment = HorizontalAlignment.Center;

            StackLayout titleLayout = new StackLayout();
            titleLayout.Orientation = Orientation.Vertical;
            titleLayout.VerticalAlignment = VerticalAlignment.Top;
            // With the padding above this is 800 - 40 - 40 = 720.
            titleLayout.Width = canvas.Width - canvas.Padding.Left - canvas.Padding.Right;

            // Splitting on single spaces puts each word on its own line: "Flight Plan Error"
            // becomes three lines, and two spaces in a row give an empty line.
            String[] titleParts = title.Split(' ');

            for (var line = 0; line < titleParts.Length; line++)
            {
                TextBlock titleLineString = new TextBlock();
                titleLineString.TextStyle = Skin.Current.TitleTextStyle;
                titleLineString.Text = titleParts[line];
                titleLineString.HorizontalAlignment = HorizontalAlignment.Center;
                titleLayout.Add(titleLineString);
            }

            // Kept in a static field, so each call replaces the reference left by the previous
            // message box.
            infoTextBlock = new TextBlock();
            infoTextBlock.TextStyle = Skin.Current.MessageTextStyle;
            infoTextBlock.Text = message;
            infoTextBlock.Position = new Vector2(0f, 100f);
            infoTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            // 700 wide, inside the 720 left between the paddings.
            SetTextBlockSizes(infoTextBlock);
            infoTextBlock.Color = Color.White;

            canvas.Add(titleLayout);
            infoTextBlock.VerticalAlignment = VerticalAlignment.Center;
            infoTextBlock.VisualStyles = Skin.Current.MessageTextStateSet.GetState;
            infoTextBlock.TextStyle = Skin.Current.MessageTextStyle;
            canvas.Add(infoTextBlock);

            infoTextBlock.Padding = new Thickness(1f);

            canvas.Background = Skin.Current.Slate;
            canvas.BorderColor = Skin.Current.Palette.BorderColor;
            canvas.Color = Color.White;

            // The dismiss callback does what the left button does: close and report false.
            UIManager.ShowModalDialog(UIManager.OpenGridDialog, canvas, false, 1f, UIManager.DefaultAnimationSpeed,
                delegate (object a, EventArgs b)
                {
                    UIManager.CloseModalDialog();
                    if (completed != null) completed(false);
                });
            UIManager.Camera.BlurLevel = UIManager.DefaultBlurLevel;
        }

        private static TextBlock infoTextBlock;

        private static void SetTextBlockSizes(TextBlock textBlock)
        {
            textBlock.Width = 700f;
        }
    }
}
