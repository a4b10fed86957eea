using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Server chooser: the live sessions the cloud offers, each with its region and its users of
    /// its capacity; the session tapped is the one the flights join, and the preferred one.
    /// </summary>
    public class MultiplayerServerPage : PageBase
    {
        private GroupedListBox sessionsListbox;
        private Button backButton;
        private Cloud.SessionInfo[] sessions = new Cloud.SessionInfo[0];

        public MultiplayerServerPage()
        {
            Load("UI/Pages/MultiplayerServerPage.xml");

            sessionsListbox = FindElement<GroupedListBox>("sessionsListbox");
            backButton = FindElement<Button>("backButton");

            sessionsListbox.ItemTapped += (s, e) => ValidateSessionSelection();
            backButton.ButtonClicked += (s, e) => OnBackClicked();

            ShowSessionList();
        }

        /// <summary>
        /// The sessions the cloud offers now.
        /// </summary>
        public static Task<Cloud.SessionInfo[]> GetSessions()
        {
            return ApiCall.GetSessions(new Cloud.SessionsRequest { UserID = InfiniteRunwayGame.Instance.AuthManager.Status.User?.Id ?? Guid.Empty });
        }

        /// <summary>
        /// Without an answer from the cloud the list stays empty under the error alert.
        /// </summary>
        async void ShowSessionList()
        {
            try
            {
                var list = await GetSessions();
                Dispatcher.BeginInvoke(() =>
                {
                    sessions = list;
                    sessionsListbox.ItemsSource = sessions.Select(x => new GroupedListBox.ListItem { Item = x.Name + "   " + x.ServerRegion + "   " + x.UserCount + "/" + x.MaxUsers }).ToList();
                });
            }
            catch (HttpRequestException e)
            {
                Dispatcher.BeginInvoke(() => runway.CloudService.DefaultErrorCallback(null, e.Message));
            }
        }

        void ValidateSessionSelection()
        {
            var selected = sessions.ElementAtOrDefault(sessionsListbox.SelectedIndex);
            if (selected == null)
                return;

            RenleLixCloudService.CurrentSession = selected;
            ApplicationSettings.Instance.PreferredSession = Guid.Parse(selected.Id);
            runway.SaveSettings();
        }
    }
}
