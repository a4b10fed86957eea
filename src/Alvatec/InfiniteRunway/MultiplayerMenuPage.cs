/*
 * Shows the multiplayer menu only when AssetManager.Created is true; otherwise it pushes a login
 * page with the multiplayer prompt. On entry, the menu records its page view and limits the screen
 * to landscape before running the base menu setup.
 */
using Alvatec.Framework;
using Foundation;
using UIKit;
using Xamarin.Essentials;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Multiplayer menu page.
    /// </summary>
    public partial class MultiplayerMenuPage : MenuPageBase
    {
        public override void OnNavigatedTo()
        {
            if (AssetManager.Created == false)
            {
                var page = new LoginAuthPage(Language.Instance.GetTag("loginToMultiplayerPromptTag"), false, false);
                page.PreviousPage = this;

                AlvatecNavigator.NavigateForwards(page);
            }
            else
            {
                Analytics.TrackPage(AnalyticsPages.MultiplayerMenuPage);
                OrientationHelper.Orientations = UIInterfaceOrientationMask.Landscape;
                base.OnNavigatedTo();
            }
        }
    }
}
