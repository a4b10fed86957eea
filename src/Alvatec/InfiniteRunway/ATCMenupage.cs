/*
 * Gates the ATC menu on AssetManager.Created. When it is false, the page pushes a login page
 * carrying the ATC prompt instead of showing the menu. Otherwise it records the page view, unlocks
 * every orientation and runs the base menu setup.
 */
using Alvatec.Framework;
using Foundation;
using UIKit;
using Xamarin.Essentials;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// ATC menu page.
    /// </summary>
    public partial class ATCMenuPage : MenuPageBase
    {
        public override void OnNavigatedTo()
        {
            if (AssetManager.Created == false)
            {
                var page = new LoginAuthPage(Language.Instance.GetTag("loginToAtcPromptTag"), false, false);
                page.PreviousPage = this;

                AlvatecNavigator.NavigateForwards(page);
            }
            else
            {
                Analytics.TrackPage(AnalyticsPages.AtcMenuPage);
                OrientationHelper.Orientations = UIInterfaceOrientationMask.All;
                base.OnNavigatedTo();
            }
        }
    }
}
