/*
 * Shows live session results and a server list in one tab control, driven by the shared cloud
 * service. The constructor binds the results grid to the service's session list and empties the
 * server list. With no token, it also calls Game.ShowLoginSubscriptionPage and creates a
 * stopwatch. Each frame, Udpate calls UpdateControls, which picks the tab from the token state,
 * touches and a delayed server request; Udpate may then force the Update tab.
 */
using System;
using System.Diagnostics;

using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;


using Microsoft.Xna.Framework;


namespace Alvatec.InfiniteRunway
{
	/// <summary>
	/// Displays live flight and status.
	/// </summary>
	public class LiveStatusPage : PageBase
	{
		Grid connectionGrid;
		Grid connectedGrid;
		TextBlock authenticationTextBlock;
		TextBlock totalTimeTextBlock;
		Grid connectingGrid;
		DataGrid resultsDataGrid;
		/// <summary>
		/// Created only when the page is built without a token, so it stays null otherwise;
		/// UpdateControls checks for that before reading it.
		/// </summary>
		System.Diagnostics.Stopwatch dataRefreshWatch;
		TabControl mainTabControl;
		Cloud.RankingType CurrentType = Cloud.RankingType.FlightTime;
		Cloud.TimeScope CurrentTimeScope = Cloud.TimeScope.Global;
		DataGrid serversDataGrid;
		Button useServerButton;
		int imageGlyphFont;
		TextBlock descriptionTextBlock;
		UI.ContextMenu contextMenu;
		UI.ContextMenu typeContextMenu;
		/// <summary>
		/// True from a token-less construction until the first token-less UpdateControls call,
		/// which starts the stopwatch once and then clears this flag.
		/// </summary>
		bool awaitingAuthentication;

		/// <summary>
		/// Initializes a new instance of the <see cref="LiveStatusPage"/> class.
		/// </summary>
		public LiveStatusPage()
		{
			ignoreTranslation = true;
			file = "Pages/LiveStatusPage.xml";
			// Elements are looked up only after Initialize, and each direct cast throws if an id
			// resolves to another element type.
			Initialize();

			// Connection grid.
			connectionGrid = ((Grid)GetElementById("ConnectionGrid"));
			connectedGrid = ((Grid)GetElementById("ConnectedGrid"));
			authenticationTextBlock = ((TextBlock)GetElementById("AuthenticationTextBlock"));
			totalTimeTextBlock = ((TextBlock)GetElementById("TotalTimeTextBlock"));
			connectingGrid = ((Grid)GetElementById("ConnectingGrid"));
			mainTabControl = ((TabControl)GetElementById("MainTabControl"));
			serversDataGrid = ((DataGrid)GetElementById("ServersDataGrid"));
			descriptionTextBlock = ((TextBlock)GetElementById("DescriptionTextBlock"));

			resultsDataGrid = ((DataGrid)GetElementById("ResultsDataGrid"));
			// The grid shows the service's own list, so the Clear calls elsewhere on this page
			// empty the grid too.
			resultsDataGrid.ItemsSource = Game.CloudService.SessionList;

			// Clear the server's list as we're about to refresh or want to get a token
			Game.CloudService.Servers.Clear();

			// After the hand-off to login, the navigator's next page must be the login auth page
			// and the stack must hold a page to return to; otherwise construction throws.
			if (Game.CloudService.Token == null)
			{
				awaitingAuthentication = true;
				dataRefreshWatch = new Stopwatch();

				Game.ShowLoginSubscriptionPage();

				// Assert the next page is the login auth page.
				if (Game.Navigator.NextPage != "Pages/LoginAuthPage.xml")
					throw new Exception("The login page was expected but not set.");

				// Ensure the stack is available to navigate to.
				if (Game.Navigator.NavigationStack.Count == 0)
					throw new Exception("No pages are in the navigation stack to return to.");
			}

			// Attached to the shared cloud service here; Destroy detaches it.
			Game.CloudService.SessionListUpdated += CloudService_SessionListUpdated;

			SetupTabControl();	
		}

		void CloudService_SessionListUpdated (object sender, EventArgs e)
		{
            // The tab switch runs through InvokeOnMainThread, and an empty session list moves the
            // view to the Servers tab.
            InvokeOnMainThread(() =>
            {
                if (Game.CloudService.SessionList.Count == 0)
                    mainTabControl.SelectedPage = "Servers";
		    });
		}

		void serversDataGrid_CellRendering(DataGrid grid,
			RenderingContext context,
			object item,
			string value,
			DataGridColumnDefinition column,
			Microsoft.Xna.Framework.Rectangle rowBounds,
			int columnIndex,
			Microsoft.Xna.Framework.Rectangle cellBounds,
			Microsoft.Xna.Framework.Color foreground)
		{
		}

		void SetupTabControl()
		{
			mainTabControl.PageSelected += delegate
			{
				if (mainTabControl.SelectedPage == "Servers")
				{
					// Entering Servers with no servers known also empties the session list, and
					// with it the results grid.
					if (Game.CloudService.Servers.Count == 0)
						Game.CloudService.SessionList.Clear();
				}
			};

			if (GetElementById("TimeFrameComboBox") is ComboBox)
			{
				var comboBox = GetElementById("TimeFrameComboBox") as ComboBox;
				comboBox.Items.Clear();
				comboBox.Items.Add(new ComboBoxItem() { Label = Utilities.Language.Instance.GetTag("allTimeTag"), Tag = "AllTime" });
				comboBox.Items.Add(new ComboBoxItem() { Label = Utilities.Language.Instance.GetTag("todayTag"), Tag = "LastDay" });
				comboBox.Items.Add(new ComboBoxItem() { Label = Utilities.Language.Instance.GetTag("thisWeekTag"), Tag = "LastWeek" });
				comboBox.Items.Add(new ComboBoxItem() { Label = Utilities.Language.Instance.GetTag("thisMonthTag"), Tag = "LastMonth" });
				comboBox.Items.Add(new ComboBoxItem() { Label = Utilities.Language.Instance.GetTag("thisYearTag"), Tag = "LastYear" });
				comboBox.SelectedPage = "AllTime";
				comboBox.SelectedPageChanged += delegate {

					// Each item Tag must name a Cloud.TimeScope member, since Enum.Parse throws
					// for any other string. A change clears the results and requests sessions for
					// the new scope with CurrentType, which keeps its FlightTime value in this
					// class.
					CurrentTimeScope = (Cloud.TimeScope)Enum.Parse(typeof(Cloud.TimeScope), comboBox.SelectedPage);
					Game.CloudService.SessionList.Clear();
					Game.CloudService.GetSessionsAsync(CurrentTimeScope, CurrentType);
				};
			}
		}

		public override void Destroy()
		{
			Game.CloudService.SessionListUpdated -= CloudService_SessionListUpdated;
			base.Destroy();
		}

		private void UpdateControls()
		{
            if (Game.CloudService.Token == null)
            {
                if (awaitingAuthentication)
                {
                    dataRefreshWatch.Start();
                    awaitingAuthentication = false;
                }
                mainTabControl.SelectedPage = "Connecting";
            }
			else
			{
				descriptionTextBlock.Text = "";
				if (Game.CloudService.Token != null)
				{
					if (mainTabControl.SelectedPage == "Connecting")
					{
						// Elapsed.Seconds is the seconds component, so 4.2 s elapsed reads 4 and
						// sends one server request. Reset then stops and zeroes the watch, so the
						// request does not repeat unless the watch is started again.
						if (dataRefreshWatch != null)
						    if (dataRefreshWatch.Elapsed.Seconds > 3)
						    {
						        Game.CloudService.GetServersAsync();
						        dataRefreshWatch.Reset();
						    }

						((TextBlock)GetElementById("MessageTextBlock")).Text = "Connecting";
					}

					// Touching a grid switches to its tab; for the servers grid, the selected
					// server's description is shown as well.
					if (resultsDataGrid.IsTouching)
						mainTabControl.SelectedPage = "Items";

					if (serversDataGrid.IsTouching)
					{
						mainTabControl.SelectedPage = "Servers";
						descriptionTextBlock.Text = ((Cloud.Server)serversDataGrid.SelectedItem).Description;
					}
				}
			}
		}
    
		public override void Udpate(float dt)
		{
			UpdateControls();
			base.Udpate(dt);

			// This check runs after UpdateControls, so a first server with Ver below 20 (e.g. 19)
			// shows the Update tab every frame, overriding any tab chosen earlier in that frame.
			if (Game.CloudService.Token != null)
			{
				if (Game.CloudService.Servers.Count > 0 && Game.CloudService.Servers[0].Ver < 20)
					mainTabControl.SelectedPage = "Update";
			}
		}
	}
}
