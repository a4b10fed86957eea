/*
 * Sets up the about page so each button plays the click sound and then opens a social link, opens
 * a web page, navigates to another page or goes back. The handlers are wired once, in the
 * constructor, through InitializeButtons. The privacy button carries two handlers: a tap opens the
 * policy page, while a long press shows a modal alert. Which alert appears depends on the storage
 * permission flag, and only a confirmed OK in the first alert calls ResetPrivacyPolicy.
 */
using System;
using System.Diagnostics.Tracing;
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    #region AboutPage
    /// <summary>
    /// Page with social, legal and support links, and a long press on the privacy button that
    /// resets privacy consent.
    /// </summary>
    public partial class AboutPage : PageBase
    {
        /// <summary>
        /// InitializeButtons runs before the text is assigned, so the label is already flagged
        /// TextLocalized when it receives the localized quota string.
        /// </summary>
        public AboutPage()
        {
            InitializeButtons();

            dynamicAircraftQuotaUsageLabel.Text = Localizer.Instance.GetString("$lcl_cockpit_quotaLabel");
        }

        private void VersionTextBlock_LongPress(object sender, TouchActionEventArgs e)
        {
        }

        /// <summary>
        /// Uses += for every subscription, so calling this a second time would attach each handler
        /// again and make every tap fire it twice.
        /// </summary>
        private void InitializeButtons()
        {
            dynamicAircraftQuotaUsageLabel.TextLocalized = true;

            // The stream is only open during the load; the texture is assigned to Bitmap directly
            // rather than through Source.
            using (var stream = InfiniteRunway.Instance.ContentManager.SourceOpenStream("QuotaCircle.png"))
            {
                QuotaCircle.Source = "QuotaCircle.png";
                QuotaCircle.Bitmap = InfiniteRunway.Instance.ContentManager.LoadTexture2D(stream);
                QuotaCircle.CurrentResourceType = ResourceType.Local;
            }
            
            // Keeps the scroll viewer layered above the other page controls.
            ScrollViewer.Z = 2;

            VersionTextBlock.LongPress += VersionTextBlock_LongPress;
            // The four social buttons differ only in the Link value passed to OpenSocials, and
            // each plays the click before opening.
            facebookButton.ButtonClicked += (s, e) => { InfiniteRunway.Instance.PlayClick(); InfiniteRunway.Instance.ApgCode.OpenSocials(ApgCodeService.Link.Facebook); };
            twitterButton.ButtonClicked += (s, e) => { InfiniteRunway.Instance.PlayClick(); InfiniteRunway.Instance.ApgCode.OpenSocials(ApgCodeService.Link.Twitter); };
            instagramButton.ButtonClicked += (s, e) => { InfiniteRunway.Instance.PlayClick(); InfiniteRunway.Instance.ApgCode.OpenSocials(ApgCodeService.Link.Instagram); };
            youtubeButton.ButtonClicked += (s, e) => { InfiniteRunway.Instance.PlayClick(); InfiniteRunway.Instance.ApgCode.OpenSocials(ApgCodeService.Link.YouTube); };

            crashReportButton.ButtonClicked += (s, e) =>
            {
                InfiniteRunway.Instance.PlayClick();
                // Pushes the crash report page with an empty launch argument; CreditsPage below is
                // opened the same way.
                InfiniteRunway.Instance.UIManager.Navigate<CrashReportPage>(new LaunchData(LaunchType.Push, ""));
            };

            creditsButton.ButtonClicked += (s, e) =>
            {
                InfiniteRunway.Instance.PlayClick();
                InfiniteRunway.Instance.UIManager.Navigate<CreditsPage>(new LaunchData(LaunchType.Push, ""));
            };

            licenseAgreementButton.ButtonClicked += (s, e) =>
            {
                InfiniteRunway.Instance.PlayClick();
            };

            privacyPolicyButton.ButtonClicked += (s, e) =>
            {
                InfiniteRunway.Instance.PlayClick();
                // Every OpenWebUrl call here passes a short name first, then a display title, then
                // the address.
                InfiniteRunway.Instance.ApgCode.OpenWebUrl("Privacy", "Privacy Policy: Infinite Runway", "https://www.flightsim.example/privacy/policy");
            };

            // The long press opens a reset dialog, while a plain tap only opens the policy page.
            privacyPolicyButton.LongPress += PrivacyButton_LongPress;

            termsOfServiceButton.ButtonClicked += (s, e) =>
            {
                InfiniteRunway.Instance.PlayClick();
                InfiniteRunway.Instance.ApgCode.OpenWebUrl("Terms of Service", "Terms of Service: Infinite Runway", "https://www.flightsim.example/content/EULA.txt");
            };

            twitchButton.ButtonClicked += (s, e) =>
            {
                InfiniteRunway.Instance.PlayClick();
                InfiniteRunway.Instance.ApgCode.OpenWebUrl("Twitch", "Twitch", "https://www.twitch.tv/examplechannel");
            };

			discordButton.ButtonClicked += (s, e) =>
				{
					InfiniteRunway.Instance.PlayClick();
					InfiniteRunway.Instance.ApgCode.OpenWebUrl("Discord", "Discord", "https://www.discordapp.com/invite/EXAMPLE");
				};

            backButton.ButtonClicked += (s, e) =>
            {
                InfiniteRunway.Instance.PlayClick();
                // Leaves this page with LaunchType.Pop, the counterpart of the Push used to open
                // the crash report and credits pages.
                InfiniteRunway.Instance.UIManager.Back(new LaunchData(LaunchType.Pop, ""));
            };
        }
		
        /// <summary>
        /// A reset is offered only when storage permission is granted; otherwise a warning with
        /// only an OK button is shown.
        /// </summary>
        private void PrivacyButton_LongPress(object sender, TouchActionEventArgs e)
        {
            // The click plays before the permission check, so it sounds on both branches.
            InfiniteRunway.Instance.PlayClick();

            // Any value other than true takes the else branch and shows the warning alert.
            if (InfiniteRunway.Instance.DeviceStoragePerissionGranted == true)
            {
                ModalAlert resetAlert = new ModalAlert();

                resetAlert.Instruction = Localizer.Instance.GetString("$lcl_alert_resetPrivacy");
                resetAlert.Message = Localizer.Instance.GetString("$lcl_alert_resetPrivacyInstruction");
                resetAlert.OKButtonText = Localizer.Instance.GetString("$lcl_alert_resetPrivacyOk");
                resetAlert.CancelButtonText = Localizer.Instance.GetString("$lcl_alert_resetPrivacyCancel");
                resetAlert.OKButtonColor = InfiniteRunway.Instance.RedColor;
                resetAlert.CancelButtonColor = InfiniteRunway.Instance.GrayColor;

                // The result callback plays a second click whenever the dialog closes, whatever
                // button was chosen.
                resetAlert.Show(new Action<ModalAlert.ModalAlertResult>((res) =>
                {
                    InfiniteRunway.Instance.PlayClick();
                    switch (res)
                    {
                        case ModalAlert.ModalAlertResult.Ok:
                            // Only an OK answer resets; Cancel and any other result change
                            // nothing.
                            InfiniteRunway.Instance.ResetPrivacyPolicy();
                            break;
                        case ModalAlert.ModalAlertResult.Cancel:
                            break;
                    }
                }));
            }
            else
            {
                // This alert sets no cancel text and calls Show without a callback, so closing it
                // has no effect beyond dismissing the dialog.
                ModalAlert resetAlert = new ModalAlert();
                resetAlert.Instruction = Localizer.Instance.GetString("$lcl_warning_phoneStorage");
                resetAlert.Message = Localizer.Instance.GetString("$lcl_warning_phoneStoragePrivacyReset");
                resetAlert.OKButtonText = Localizer.Instance.GetString("$lcl_button_Ok");
                resetAlert.OKButtonColor = InfiniteRunway.Instance.RedColor;
                resetAlert.Show();
            }
        }
    }
    #endregion
}
