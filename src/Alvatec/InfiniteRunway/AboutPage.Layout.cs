/*
 * Exposes the about page's named layout controls as properties that each look their control up by
 * name, loading the layout the first time one of them is read.
 */
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The about page's controls, from its layout UI/Pages/AboutPage.xml, loaded on first use.
    /// </summary>
    public partial class AboutPage
    {
        /// <summary>
        /// Calls LoadFromXaml only while resizeGrid is null, then looks the control up in
        /// resizeGrid by name on every call, so no control is cached per property.
        /// </summary>
        private T Element<T>(string name) where T : UIControl
        {
            if (resizeGrid == null)
                LoadFromXaml("UI/Pages/AboutPage.xml");
            return resizeGrid.Get<T>(name);
        }

        /// <summary>
        /// nameof ties each lookup to the property name, so renaming a property also changes which
        /// layout element it finds.
        /// </summary>
        private TextBlock dynamicAircraftQuotaUsageLabel => Element<TextBlock>(nameof(dynamicAircraftQuotaUsageLabel));
        private Image QuotaCircle => Element<Image>(nameof(QuotaCircle));
        private ScrollViewer ScrollViewer => Element<ScrollViewer>(nameof(ScrollViewer));
        private TextBlock VersionTextBlock => Element<TextBlock>(nameof(VersionTextBlock));
        private Button facebookButton => Element<Button>(nameof(facebookButton));
        private Button twitterButton => Element<Button>(nameof(twitterButton));
        private Button instagramButton => Element<Button>(nameof(instagramButton));
        private Button youtubeButton => Element<Button>(nameof(youtubeButton));
        private Button crashReportButton => Element<Button>(nameof(crashReportButton));
        private Button creditsButton => Element<Button>(nameof(creditsButton));
        private Button licenseAgreementButton => Element<Button>(nameof(licenseAgreementButton));
        private Button privacyPolicyButton => Element<Button>(nameof(privacyPolicyButton));
        private Button termsOfServiceButton => Element<Button>(nameof(termsOfServiceButton));
        private Button twitchButton => Element<Button>(nameof(twitchButton));
        private Button discordButton => Element<Button>(nameof(discordButton));
        private Button backButton => Element<Button>(nameof(backButton));
    }
}
