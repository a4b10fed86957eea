/*
 * Shows a modal message overlay loaded from WaitDialog.xaml on the current page, and sets the game
 * HUD's opacity to 0 while the overlay is up. The constructor shows it at once. UpdateMessage and
 * Hide rely on the canvas and text block that Show stored; Hide removes the overlay, disposes the
 * canvas and sets the HUD opacity back to 1.
 */
using Alvatec.Framework;
using System;

namespace Alvatec.InfiniteRunway
{
    class WaitDialog
    {
        private Canvas canvas;
        private TextBlock message;

        public WaitDialog(string message, Framework.HorizontalAlignment horizontalAlignment = Framework.HorizontalAlignment.Center)
        {
            this.Show(message, horizontalAlignment);
        }

        public void Show(string messageText, Framework.HorizontalAlignment horizontalAlignment = Framework.HorizontalAlignment.Center)
        {
            if (Hud2.Instance != null)
            {
                Hud2.Instance.HudControl.Opacity = 0;
            }

            // The page loads under DPI scaling, after which the global scaling type is set back to
            // Resolution whatever it was before.
            UIUtils.ScalingType = ScalingType.Dpi;
            canvas = XamlLoader.LoadPage("UI/Pages/WaitDialog.xaml", false);
            UIUtils.ScalingType = ScalingType.Resolution;

            message = canvas.FindControl("message") as TextBlock;
            message.VerticalTextAlignment = Framework.VerticalAlignment.Center;
            message.TextAlignment = horizontalAlignment;
            message.Text = messageText;

            // The overlay is added to the page that is current at this moment, and Hide removes it
            // from whichever page is current then.
            WindowContainer.Instance.CurrentPage.UIManager.AddChild(canvas);
            WindowContainer.Instance.CurrentPage.UIManager.SetModal(canvas);
        }

        public void UpdateMessage(String newMessage)
        {
            message.Text = newMessage;
        }

        public void Hide()
        {
            WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(canvas);
            WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
            canvas.Dispose();

            if (Hud2.Instance != null)
            {
                Hud2.Instance.HudControl.Opacity = 1;
            }
        }
    }
}
