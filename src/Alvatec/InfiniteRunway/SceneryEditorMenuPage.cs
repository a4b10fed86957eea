/*
 * Menu page for scenery-editor play mode; building it turns the cloud service's controller, live
 * and replay flags off and its scenery-editor flag on.
 */
using Alvatec.Framework;

namespace Alvatec.InfiniteRunway
{
    public class SceneryEditorMenuPage : MenuPageBase
    {
        public SceneryEditorMenuPage() : base("UI/Pages/SceneryEditorMenuPage.xaml", PlayMode.SceneryEditor)
        {
            CloudService.ControllerMode = false;
            CloudService.LiveMode = false;
            CloudService.ReplayMode = false;
            CloudService.SceneryEditor = true;
        }

        public override void OnNavigatedTo()
        {
            base.OnNavigatedTo();
        }
    }
}
