/*
 * Shows a modal report screen over a paused game page, offering to continue, end the flight or
 * open the user guide. Show pauses the game with the pause page hidden, loads the layout and
 * blanks the text fields. The title, message, reason and initiator are filled in only by a
 * deferred dispatcher call, and the alert grid stays nearly transparent until then. Each button
 * removes and disposes the dialog, clears modality, sets the pause state its choice needs and
 * shows the page's warning message again.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.Resources;
using System;
using Alvatec.InfiniteRunway;
namespace Alvatec.InfiniteRunway
{
    class ReportControl
    {
        /// <summary>
        /// Static and read by the deferred step when that step runs, so it refers to the alert grid
        /// from the most recent Show call.
        /// </summary>
        static Grid alert;
        public static void Show(string titleText, string messageText, string reason, string initiator, Color color)
        {
            // Scaling stays in DPI mode until after the dialog is added and made modal, and is
            // reset to resolution scaling further down.
            UIUtils.ScalingType = ScalingType.Dpi;
            Canvas messsageDialog = XamlLoader.LoadPage("UI/Pages/ReportControl.xaml", false);
            messsageDialog.ShowBackground = true;
            messsageDialog.BackgroundColor = Theme.DarkBlueColor * 0.8f;
            alert = messsageDialog.FindControl("alert") as Grid;

            Button topIconTextBlock = messsageDialog.FindControl("topIconTextBlock") as Button;
            topIconTextBlock.ShowBackground = false;
            topIconTextBlock.ShowOutline = false;
            topIconTextBlock.ImageGlyph = "\xE842";
            topIconTextBlock.ImageGlyphFontSize = Theme.TextSizes.SuperLarge;
            topIconTextBlock.IconAlignment = Dock.Center;
            topIconTextBlock.ForegroundColor = color;

            var topInfoTextBlock = messsageDialog.FindControl("topInfoTextBlock") as TextBlock;
            topInfoTextBlock.FontSize = Theme.TextSizes.SuperLarge;
            topInfoTextBlock.TextAlignment = Framework.HorizontalAlignment.Left;
            topInfoTextBlock.TextWrapping = TextWrapping.Wrap;
            topInfoTextBlock.VerticalTextAlignment = Framework.VerticalAlignment.Top;
            topInfoTextBlock.Shadow = true;

            var message = messsageDialog.FindControl("message") as TextBlock;
            message.VerticalTextAlignment = VerticalAlignment.Middle;
            message.FontSize = Theme.TextSizes.Medium;
            message.FitToContent = true;
            message.Text = string.Empty;

            var reasonTexBlock = messsageDialog.FindControl("reasonTexBlock") as TextBlock;
            reasonTexBlock.FontSize = Theme.TextSizes.Medium;
            reasonTexBlock.Text = string.Empty;

            var initiatorTextBlock = messsageDialog.FindControl("initiatorTextBlock") as TextBlock;
            initiatorTextBlock.FontSize = Theme.TextSizes.Medium;
            initiatorTextBlock.Text = string.Empty;

            var reasonTitleTextBlock = messsageDialog.FindControl("reasonTitleTextBlock") as TextBlock;
            reasonTitleTextBlock.FontSize = Theme.TextSizes.Medium;
            reasonTitleTextBlock.Text = AppResources.ReportControl_Reason;
            reasonTitleTextBlock.Foreground = color;

            var reportedByTextBlock = messsageDialog.FindControl("reportedByTextBlock") as TextBlock;
            reportedByTextBlock.Text = AppResources.ReportControl_ReportedBy;

            Button continueButton = messsageDialog.FindControl("continueButton") as Button;
            continueButton.Text = AppResources.ReportControl_ContinueOffline;

            Button endFlightButton = messsageDialog.FindControl("endFlightButton") as Button;
            endFlightButton.Text = AppResources.GameMenu_EndFlight;


            Button userGuideButton = messsageDialog.FindControl("userGuideButton") as Button;
            userGuideButton.Text = AppResources.Global_UserGuide;


            continueButton.BackgroundColor = Theme.OrangeColor;
            continueButton.ShowOutline = false;

            endFlightButton.ShowBackground = true;
            endFlightButton.ShowOutline = false;

            userGuideButton.ShowBackground = true;
            userGuideButton.ShowOutline = false;

            // The click handlers cast the current page to GamePage without a check, so the page
            // must still be a GamePage when a button is pressed.
            userGuideButton.ButtonClicked += (object sender, EventArgs e) =>
            {
                WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(messsageDialog);
                WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
                messsageDialog.Dispose();
                // Opens the guide link taken from the global configuration, then leaves the game
                // paused with the pause page visible.
                Platform.OpenUrl(InfiniteRunwayGame.Instance.GlobalConfiguration.GetValue("UserGuideViolationsUrl"));
                InfiniteRunwayCore.Instance.DisablePause = false;
                InfiniteRunwayCore.Instance.IsPaused = true;
                InfiniteRunwayCore.Instance.HidePausePage = false;

                ((WindowContainer.Instance.CurrentPage as GamePage)).ShowWarningMessage();
            };

            continueButton.ButtonClicked += (object sender, EventArgs e) =>
            {
                WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(messsageDialog);
                WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
                messsageDialog.Dispose();
                // Continuing resumes play and sets DisablePause to true, which no other handler
                // here does.
                InfiniteRunwayCore.Instance.DisablePause = true;
                InfiniteRunwayCore.Instance.IsPaused = false;
                InfiniteRunwayCore.Instance.HidePausePage = false;

                ((WindowContainer.Instance.CurrentPage as GamePage)).ShowWarningMessage();
            };

            endFlightButton.ButtonClicked += (object sender, EventArgs e) =>
            {
                WindowContainer.Instance.CurrentPage.UIManager.RemoveChild(messsageDialog);
                WindowContainer.Instance.CurrentPage.UIManager.ResetModal();
                messsageDialog.Dispose();
                // Ending the flight is deferred with a delay argument of 100, after the dialog is
                // already removed and disposed; HidePausePage is cleared inside that deferred
                // step.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    InfiniteRunwayCore.Instance.HidePausePage = false;
                    var gamePage = (WindowContainer.Instance.CurrentPage as GamePage);
                    gamePage.EndFlight();
                    gamePage.ShowWarningMessage();

                }), 100);
            };
            // Pause is forced on with the pause page hidden so the report shows over a paused
            // game; each button later clears HidePausePage.
            InfiniteRunwayCore.Instance.DisablePause = false;
            InfiniteRunwayCore.Instance.IsPaused = true;
            InfiniteRunwayCore.Instance.HidePausePage = true;

            WindowContainer.Instance.CurrentPage.UIManager.AddChild(messsageDialog);
            WindowContainer.Instance.CurrentPage.UIManager.SetModal(messsageDialog);

            UIUtils.ScalingType = ScalingType.Resolution;

            // Unlike the button handlers, this cast is null-checked, so Show itself still runs on
            // a page that is not a GamePage.
            var gamePageX = (WindowContainer.Instance.CurrentPage as GamePage);
            if (gamePageX != null)
            {
                gamePageX.HideWarningMessageControl();
            }
            // Opacity 0.01 keeps the alert almost invisible until the deferred step has sized it
            // and filled in its text.
            alert.Opacity = 0.01f;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                alert.Opacity = 1;

                var msgBounds = message.Bounds;
                // The message width is read from its parent's transformed bounds when the deferred
                // step runs, not when the layout was loaded.
                msgBounds.Width = message.Parent.TransformedBounds.Width;
                message.Bounds = msgBounds;
                topInfoTextBlock.Text = titleText;
                message.Text = messageText;

                reasonTexBlock.Text = reason;
                initiatorTextBlock.Text = initiator;

            }), 250);
        }
    }
}
