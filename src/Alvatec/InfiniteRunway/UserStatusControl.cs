/*
 * A two-row, eight-column panel that shows a greeting to the signed-in user and a line about
 * premium status, with buttons that open settings and the account window. The constructor lays out
 * the controls and fills in the text. Update fills it in again every frame from UserSession, so
 * the text follows login and premium changes. The profile button opens an authentication window.
 * On success, that window either shows email verification or closes, depending on the
 * IsEmailVerified attribute.
 */
using Alvatec;
using Alvatec.Content;
using Alvatec.Framework;
using Alvatec.Graphics;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Services;
using Alvatec.Inputs;
using Microsoft.Xna.Framework;
using System;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public class UserStatusControl: Grid
    {
        Button settingsButton;
        Button profileButton;
        UpgradeButton upgradeButton;

        TextBlock titleTextBlock;
        TextBlock descriptionTextBlock;

        StringBuilder sb = new StringBuilder();

        PlayMode currentPlayMode;

        public int width;

        public UserStatusControl() : base()
        {
            ColumnCount = 8;
            RowCount = 2;

            // Column 0 gets 0.5 star and the other seven 0.25 each, a total of 2.25. Column 0
            // therefore takes about 22% of the width and each other column about 11%.
            ColumnDefinitions[0].Width = new GridLength(0.5f, GridUnitType.Star);
            ColumnDefinitions[1].Width = new GridLength(0.25f, GridUnitType.Star);
            ColumnDefinitions[2].Width = new GridLength(0.25f, GridUnitType.Star);
            ColumnDefinitions[3].Width = new GridLength(0.25f, GridUnitType.Star);
            ColumnDefinitions[4].Width = new GridLength(0.25f, GridUnitType.Star);
            ColumnDefinitions[5].Width = new GridLength(0.25f, GridUnitType.Star);
            ColumnDefinitions[6].Width = new GridLength(0.25f, GridUnitType.Star);
            ColumnDefinitions[7].Width = new GridLength(0.25f, GridUnitType.Star);

            settingsButton = new Button(this);
            settingsButton.TextureResource = Alvatec.Graphics.Textures.settingsIcon;
            settingsButton.BackgroundColor = Color.Transparent;
            settingsButton.ForegroundColor = GameBrightnessProvider.Shared.HighlightColor;

            // Settings covers columns 1 and 2, and profile covers columns 5 and 6. The title spans
            // all eight columns in row 0, and the description spans the first six in row 1.
            SetColumn(settingsButton, 1);
            SetColumnSpan(settingsButton, 2);

            profileButton = new Button(this);
            profileButton.TextureResource = Alvatec.Graphics.Textures.pilotIcon;
            profileButton.BackgroundColor = Color.Transparent;
            profileButton.ForegroundColor = GameBrightnessProvider.Shared.HighlightColor;

            SetColumn(profileButton, 5);
            SetColumnSpan(profileButton, 2);
            profileButton.Activated += (a, b) => OpenAccountPage();

            titleTextBlock = new TextBlock(this, "Invalid Account");
            titleTextBlock.FontSize = AppConfiguration.TitleFontSize;
            titleTextBlock.FontStyle = Graphics.FontStyle.Bold;
            titleTextBlock.FitToText = true;
            titleTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            titleTextBlock.VerticalAlignment = VerticalAlignment.Bottom;
            titleTextBlock.ShadowOffset = new Vector2(AppConfiguration.TitleShadowOffset, AppConfiguration.TitleShadowOffset);

            SetColumn(titleTextBlock, 0);
            SetColumnSpan(titleTextBlock, 8);
            SetRow(titleTextBlock, 0);

            descriptionTextBlock = new TextBlock(this, "To access special features\nthat only fly+ users have.");
            descriptionTextBlock.FontSize = AppConfiguration.SmallFontSize;
            descriptionTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
            descriptionTextBlock.VerticalAlignment = VerticalAlignment.Top;

            SetColumn(descriptionTextBlock, 0);
            SetColumnSpan(descriptionTextBlock, 6);
            SetRow(descriptionTextBlock, 1);

            upgradeButton = new UpgradeButton(descriptionTextBlock);
            upgradeButton.DockAlignment = DockAlignment.Right;

            settingsButton.Activated += (a, b) => {
                // The page is opened only when the parent has a frame; otherwise the tap does
                // nothing.
                if (Parent.Frame != null)
                {
                    Parent.Frame.Navigate(typeof(SettingsPage));
                }
            };

            // The text is filled in here so it is already set before the first Update.
            PrepareUserStatus();
        }

        void PrepareUserStatus()
        {
            // The greeting uses the last session's first name only when the session is valid.
            titleTextBlock.Text = UserSession.Shared.IsSessionValid ? "Hello, " + UserSession.Shared.LastSession.FirstName + "!" : "Invalid Account";

            if (UserSession.Shared.CurrentUser.Attributes.Any(a => a.Name == "IsPremium"))
            {
                // IsPremium is stored as a string. bool.Parse accepts True or False in any case
                // and throws on anything else, and with duplicate attributes First takes the
                // earliest.
                bool isPremium = bool.Parse(UserSession.Shared.CurrentUser.Attributes.First(a => a.Name == "IsPremium").Value);
                if (isPremium)
                {
                    descriptionTextBlock.Text = "Thank you for being a part\nof the Fly+ Community";
                }
                else
                {
                    descriptionTextBlock.Text = $"Start unlocking content for just {UserSession.Shared.ProductPrice}.\n\rYour support helps us improve the game everyday.";
                }
            }
            else
            {
                // Without the attribute, the text depends on brightness: DayBright gets the
                // feature line, and every other brightness gets the price line.
                descriptionTextBlock.Text = GameBrightnessProvider.Shared.CurrentBrightness switch
                {
                    Brightness.DayBright => "Customizable flights and enhanced\nflight recorder are just a few tabs away.",
                    Brightness.TwilightBright => $"Start unlocking content for just {UserSession.Shared.ProductPrice}.\n\rYour support helps us improve the game everyday.",
                    _ => $"Start unlocking content for just {UserSession.Shared.ProductPrice}.\n\rYour support helps us improve the game everyday.",
                };
            }
        }

        void OpenAccountPage()
        {
            var authenticationWindow = new AuthenticationWindow();
            authenticationWindow.OnAuthenticationSuccessfull += () => {
                // Only an attribute that parses as false shows the verification window; a missing
                // attribute or true closes the authentication window.
                if (UserSession.Shared.CurrentUser.Attributes.Any(a => a.Name == "IsEmailVerified"))
                {
                    if (!bool.Parse(UserSession.Shared.CurrentUser.Attributes.First(a => a.Name == "IsEmailVerified").Value))
                    {
                        var emailVerifyWindow = new EmailVerifyWindow();
                        authenticationWindow.Frame.ShowWindow(emailVerifyWindow);
                    }
                    else
                        authenticationWindow.Frame.CloseCurrentWindow();
                }
                else
                    authenticationWindow.Frame.CloseCurrentWindow();
            };
            // The window is shown on the main frame, not on this control's own Frame.
            Frame.MainFrame.ShowWindow(authenticationWindow);
        }

        public override void Render(RenderingContext context)
        {
            // While HidePremium is set nothing is drawn, but Update still runs and refreshes the
            // text.
            if (!HidePremium)
                base.Render(context);
        }

        public override void Update(float p)
        {
            base.Update(p);

            // The text is rebuilt every frame, so changes in UserSession show up without any
            // event.
            PrepareUserStatus();
        }

        private void Button_Activated(object a, EventArgs b)
        {
        }

        private void Button_FingerPressed(object a, TouchActionEventArgs b)
        {
            // While panning is active, a press does not change the status.
            if (PanningManager.Instance.IsPanning)
                return;

            SetStatus(AvailabilityStatus.Busy, AvailabilityMode.AvailableForPlay, false);
        }

        private void Button_FingerReleased(object a, TouchActionEventArgs b)
        {
            if (PanningManager.Instance.IsPanning)
                return;

            // The release repeats the press call with true as the last argument instead of false,
            // and is likewise skipped while panning.
            SetStatus(AvailabilityStatus.Busy, AvailabilityMode.AvailableForPlay, true);
        }
    }
}
