/*
 * Builds a logbook page with a tab strip on the left side. The first tab shows a paged grid of
 * cloud logbook flights and the second holds a user account control; a full-page
 * FlightDetailsControl is also created and kept hidden. GetFlightData fetches one page
 * asynchronously, fills the grid with LogbookEntryDataModel rows, writes the "index/total"
 * counter, and records in each paging button's Tag whether a neighbouring page exists. The button
 * handlers and the details-overlay handler read those Tags to enable the buttons again. Selecting
 * a row either requests the Details state on restricted devices or lays a new FlightDetailsControl
 * over the page. currentFlightData holds the last page loaded, and the paging handlers step from
 * its PageIndex; the paging buttons are enabled only after a load has set it.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.Core.States;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using static Alvatec.InfiniteRunway.Core.States.StateManager;

namespace Alvatec.InfiniteRunway
{
	public partial class LogbookPage : PageBase
	{
        /// <summary>
        /// Rows of the page last loaded; GetFlightData replaces its ItemsSource on every successful
        /// load.
        /// </summary>
        private DataGrid liveFlightsDataGrid;

        private Button previousPageButton;

        private Button nextPageButton;

        private TabControl tabControl;

        private int[] pageIndices;

        private TextBlock pageIndexTextBlock;

        /// <summary>
        /// The last page returned by the cloud. It is null until the first load succeeds and keeps
        /// its old value when a load throws.
        /// </summary>
        private PaginatedList<List<OnlineLogbookEntry>> currentFlightData;

        private Button detailsButton;

        private TextBlock detailsTextBlock;

        private FlightDetailsControl flightDetailsControl;

        private PageBase currentPage;

        public LogbookPage() : base()
		{
            var overlayContainer = new Grid();
            overlayContainer.SetRelativeBounds(0f, 0f, 1f, 1f);
            Controls.Add(overlayContainer);

            tabControl = new TabControl();
            tabControl.SetRelativeBounds(0, 0, 1, 1);
            // Set before any AddTab, since AddTab lays a tab out as a row only when the placement
            // is already Left or Right; with Left, TabHeaderSize 100 gives a strip 100 wide and a
            // 100-high row per tab.
            tabControl.TabStripPlacement = Dock.Left;
            tabControl.TabHeaderSize = 100;
            overlayContainer.Controls.Add(tabControl);

            // The live tab in rows: the title, the page counter with the details button and its
            // badge, the flights, the paging buttons.
            var liveFlightsGrid = new Grid();
            liveFlightsGrid.ColumnSizes = new double[] { -1, -1, -1 };
            liveFlightsGrid.RowSizes = new double[] { 60, 40, -1, 60 };
            // Removed again in Destroy.
            UIManager.ModalDialogChanged += UIManager_ModalDialogChanged;

            var titleTextBlock = new TextBlock();
            titleTextBlock.Text = this.GetLocalizedString("Lbl.Logbook");
            titleTextBlock.Alignment = TextAlignment.Center;
            // AddChild takes column, row, then column span and row span, so the title sits in
            // column 0 of row 0 and spans all three columns.
            liveFlightsGrid.AddChild(0, 0, 3, 1, titleTextBlock);

            // Stays 22 unless the first test matches: a tall or narrow width, or a compact height,
            // gives 16. The first test is checked first, so a compact-height screen gets 16 even
            // when its width is Wide.
            var pageIndexFontSize = 22;
            if (App.Instance.ScreenWidthSize == Framework.UI.InterfaceSizeClass.Tall ||
                App.Instance.ScreenWidthSize == Framework.UI.InterfaceSizeClass.Tall ||
                App.Instance.ScreenWidthSize == Framework.UI.InterfaceSizeClass.Narrow ||
                App.Instance.ScreenHeightSize == Framework.UI.InterfaceSizeClass.Compact)
            {
                pageIndexFontSize = 16;
            }
            else if (App.Instance.ScreenWidthSize == Framework.UI.InterfaceSizeClass.Wide ||
                App.Instance.ScreenHeightSize == Framework.UI.InterfaceSizeClass.Regular)
            {
                pageIndexFontSize = 22;
            }
            else if (App.Instance.ScreenWidthSize == Framework.UI.InterfaceSizeClass.Wide ||
                App.Instance.ScreenHeightSize == Framework.UI.InterfaceSizeClass.Regular)
            {
                pageIndexFontSize = 26;
            }

            pageIndexTextBlock = new TextBlock();
            pageIndexTextBlock.Font = UIUtils.GetFont(Theme.DefaultFontFamily, pageIndexFontSize);
            pageIndexTextBlock.Foreground = new Color(108, 108, 108);
            pageIndexTextBlock.Alignment = TextAlignment.Center;
            // Middle column of the counter row.
            liveFlightsGrid.AddChild(1, 1, pageIndexTextBlock);

            detailsButton = new Button();
            detailsButton.Font = this.detailsFont;
            detailsButton.StringID = "Btn.FlightDetails";
            detailsButton.CornerRadius = UIUtils.ScaleForCurrentDPI(2);
            detailsButton.InternalStringID = "detailButton";
            detailsButton.ButtonClicked += DetailsButton_ButtonClicked;
            liveFlightsGrid.AddChild(2, 1, detailsButton);

            // The badge in column 0 of the counter row. DetailsButton_ButtonClicked clears its
            // FrameTime and hides it, and clicking it runs the pruning in
            // DetailsTextBlock_Clicked.
            detailsTextBlock = new TextBlock();
            detailsTextBlock.Font = this.detailsFont;
            detailsTextBlock.Background = Color.Black;
            detailsTextBlock.Foreground = Color.White;
            detailsTextBlock.CornerRadius = UIUtils.ScaleForCurrentDPI(2);
            detailsTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            detailsTextBlock.StringID = "Lbl.New";
            detailsTextBlock.Clicked += DetailsTextBlock_Clicked;
            liveFlightsGrid.AddChild(0, 1, detailsTextBlock);

            liveFlightsDataGrid = new DataGrid();
            liveFlightsDataGrid.ItemSelected += LiveFlightsDataGrid_SelectedIndexChanged;
            liveFlightsDataGrid.CellRendering += LiveFlightsDataGrid_CellRendering;
            // A row's columns: the flight's date, aircraft, airports, day, night and total hours and
            // its violations, each drawn by the page's cell handler in the details font.
            liveFlightsDataGrid.Font = detailsFont;
            // Row height of 40 points, scaled to the screen's DPI.
            liveFlightsDataGrid.ListBox.ItemHeight = UIUtils.ScaleForCurrentDPI(40);
            foreach (var binding in new[] { "Date", "Airplane", "From", "To", "DayTime", "NightTime", "TotalTime", "ViolationsCount" })
            {
                // All eight columns get the same relative weight, and each column's binding names
                // the model property it shows.
                var column = new DataGridTextColumn(GridUnit.Relative, 1f) { Binding = binding };
                column.CellRendering += LiveFlightsDataGrid_CellRendering;
                liveFlightsDataGrid.Columns.Add(column);
            }
            // The flights span all three columns of row 2.
            liveFlightsGrid.AddChild(0, 2, 3, 1, liveFlightsDataGrid);

            previousPageButton = new Button();
            previousPageButton.Icon = App.Assets.BackIcon;
            previousPageButton.IconColor = Color.White;
            // Both paging buttons start disabled; GetFlightData sets their Tag and enables a button
            // when its Tag is non-null.
            previousPageButton.IsEnabled = false;
            previousPageButton.StringID = "Btn.Previous";
            previousPageButton.Pressed += PreviousPageButton_ButtonClicked;
            previousPageButton.Background = new Color(0x44, 0x9b, 0xd8);
            liveFlightsGrid.AddChild(0, 3, previousPageButton);

            nextPageButton = new Button();
            nextPageButton.Icon = App.Assets.ForwardIcon;
            nextPageButton.EnabledForegroundColor = Color.White;
            nextPageButton.IsEnabled = false;
            nextPageButton.StringID = "Btn.Next";
            nextPageButton.Pressed += NextPageButton_ButtonClicked;
            nextPageButton.Background = new Color(0x44, 0x9b, 0xd8);
            liveFlightsGrid.AddChild(2, 3, nextPageButton);

            var liveFlightsTab = new TabItem();
            // AddTab builds its own header TabItem. The live tab becomes index 0, and the tab
            // control's selected index starts at 0, so this tab's content is the one visible
            // first.
            tabControl.AddTab(GetLocalizedString("Lbl.Live"), liveFlightsGrid);
            liveFlightsTab.IconWidth = 64;
            liveFlightsTab.IconHeight = 64;
            liveFlightsTab.StringID = "Lbl.Live";

            var myFlightsTab = new TabItem();
            myFlightsTab.IconWidth = 64;
            myFlightsTab.IconHeight = 64;
            myFlightsTab.StringID = "Lbl.My";
            var userAccountControl = new UserAccountControl();
            // Index 1; its content stays hidden until its header is clicked.
            tabControl.AddTab(GetLocalizedString("Lbl.My"), userAccountControl);

            flightDetailsControl = new FlightDetailsControl();
            flightDetailsControl.SetRelativeBounds(0, 0, 1, 1);
            // Hidden until a selection shows it, and it covers the whole page once visible.
            flightDetailsControl.Visible = false;
            flightDetailsControl.OnHidden += FlightDetailsControl_OnHidden;
            flightDetailsControl.DetailsChanged += FlightDetailsControl_DetailsChanged;
            Controls.Add(flightDetailsControl);

            // Loads page 1 (the cloud counts pages from 1) on construction; the call is async void,
            // so the constructor returns before any data arrives.
            GetFlightData(1);
        }

        public override void Destroy()
        {
            base.Destroy();
            UIManager.ModalDialogChanged -= UIManager_ModalDialogChanged;
            liveFlightsDataGrid.ItemSelected -= LiveFlightsDataGrid_SelectedIndexChanged;
        }

        /// <summary>
        /// Stops any scroll in progress on the flights grid each time the modal dialog changes.
        /// </summary>
        private void UIManager_ModalDialogChanged(object sender, EventArgs e)
        {
            liveFlightsDataGrid.CancelScrolling();
        }

        /// <summary>
        /// Toggles the shared details overlay. When the overlay is hidden, it loads the sender into
        /// it and shows it only if SetItem returns true. When it is shown and not already leaving,
        /// it starts the out-animation. The paging buttons are turned off on the showing path even
        /// if SetItem returns false; otherwise they return to the state their Tags record.
        /// </summary>
        private void LiveFlightsDataGrid_SelectedIndexChanged1(object sender, EventArgs e)
        {
            var shouldRefresh = false;
            var isShowing = false;
            if (!flightDetailsControl.Visible)
            {
                shouldRefresh = flightDetailsControl.SetItem(sender, AppData.CurrentAppData);
                isShowing = true;
            }
            else if (!flightDetailsControl.AnimatingOut)
            {
                flightDetailsControl.AnimateOut();
            }

            if (shouldRefresh)
            {
                flightDetailsControl.RefreshTransform();
                flightDetailsControl.Visible = true;
                flightDetailsControl.AnimateIn();
                flightDetailsControl.SetRelativeBounds(0, 0, 1, 1);
            }

            if (isShowing)
            {
                nextPageButton.IsEnabled = false;
                previousPageButton.IsEnabled = false;
            }
            else
            {
                nextPageButton.IsEnabled = nextPageButton.Tag != null;
                previousPageButton.IsEnabled = previousPageButton.Tag != null;
            }
        }

        /// <summary>
        /// Drops stored entries that have no ApiFlightInfo and arrived more than 366 days before
        /// now in UTC. For example, such an entry that arrived 400 days ago is removed, while one
        /// from 300 days ago stays.
        /// </summary>
        private void DetailsTextBlock_Clicked(object sender, EventArgs e)
        {
            var logbookEntries = AppData.CurrentAppData.LogbookEntries;
            var storedAircraft = logbookEntries.Where(l => l.ApiFlightInfo == null).ToList();
            // A negative span, so adding it to now gives the moment 366 days back.
            var lastYear = TimeSpan.FromDays(-366);
            var currentDateTime = DateTime.UtcNow;
            storedAircraft = storedAircraft.Where(y => y.ActualArrivalDateTime < currentDateTime.Add(lastYear)).ToList();
            // The matches were copied with ToList first, so this loop does not enumerate the
            // collection it removes from.
            storedAircraft.ForEach(i => logbookEntries.Remove(i));
            AppData.CurrentAppData.LogbookEntries = logbookEntries;
        }

        /// <summary>
        /// The LogbookDetails state is requested only while the badge still has a FrameTime. The
        /// badge is then cleared and hidden in every case, so a second click changes nothing.
        /// </summary>
        private void DetailsButton_ButtonClicked(object sender, EventArgs e)
        {
            if (detailsTextBlock.FrameTime != null)
            {
                var logbookPageData = new LogbookPageData
                {
                    DetailButtonText = detailsButton.Text
                };
                App.Instance.StateManager.RequestStateChange(State.LogbookDetails, this, logbookPageData);
            }

            detailsTextBlock.FrameTime = null;
            detailsTextBlock.Visible = false;
        }

        private void ShowFlightDetails()
        {
        }

        private void LiveFlightsDataGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A negative SelectedIndex means no row is selected, and the handler does nothing.
            int? index = liveFlightsDataGrid.SelectedIndex < 0 ? (int?)null : liveFlightsDataGrid.SelectedIndex;
            if (index == null)
                return;

            if (DeviceInfo.IsRestricted)
            {
                // Rows are LogbookEntryDataModel objects, as GetFlightData wraps them, so the cast
                // matches what the grid holds.
                var vm = (LogbookEntryDataModel)liveFlightsDataGrid.GetItemAt(index.GetValueOrDefault());
                var logEntry = vm.ToLogbookEntry();
                var arguments = new LogbookPageData()
                {
                    AllowBack = true,
                    Flight = logEntry,
                    IsInteractingWithUserOwnedFlight = false
                };
                this.App.StateManager.RequestStateChange(State.Details, this, arguments);
            }
            else
            {
                // Each selection on an unrestricted device creates its own details control,
                // separate from the shared flightDetailsControl; the paging buttons are left as
                // they are.
                var flightControl = new FlightDetailsControl();
                var result = flightControl.SetItem(liveFlightsDataGrid.GetItemAt((int)index), AppData.CurrentAppData);
                if (result)
                {
                    flightControl.OnHidden += FlightDetailsControl_OnHidden;
                    // The details cover the page.
                    flightControl.Bounds = Bounds;
                    Controls.Add(flightControl);
                }
            }
        }

        /// <summary>
        /// Draws every cell's text centred both ways inside cellBounds, in the grid's font and the
        /// foreground the grid passes in.
        /// </summary>
        private void LiveFlightsDataGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition column, Microsoft.Xna.Framework.Rectangle rowBounds, int columnIndex, Microsoft.Xna.Framework.Rectangle cellBounds, Microsoft.Xna.Framework.Color foreground)
        {
            {
                context.DrawString(value, ref cellBounds, grid.Font, foreground, VerticalAlignment.Middle, HorizontalAlignment.Center, false);
            }
        }

        private void NextPageButton_ButtonClicked(object sender, EventArgs e)
        {
            // Cleared first, so the Tag reports no next page until the new page's HasNextPage sets
            // it again; stepping from PageIndex 2 asks for page 3.
            nextPageButton.Tag = null;
            GetFlightData(currentFlightData.PageIndex + 1);
        }

        private void PreviousPageButton_ButtonClicked(object sender, EventArgs e)
        {
            previousPageButton.Tag = null;
            // Same as the next button, one page back: from PageIndex 3 it asks for page 2.
            GetFlightData(currentFlightData.PageIndex - 1);
        }

        /// <summary>
        /// Any exception is swallowed, which leaves the grid, counter, currentFlightData and
        /// buttons as they were. Two loads started close together each write their results when
        /// they finish, so the one that finishes last is what shows.
        /// </summary>
        private async void GetFlightData(int page)
        {
            try
            {
                var data = await LogbookEntryToolbox.GetLogbookEntriesAsync(page);

                var entries = data.Data;

                // Each entry is wrapped in the model type that the selection handler casts back
                // to, and the rows are collected into a fixed list.
                liveFlightsDataGrid.ItemsSource = entries.Select(item => new LogbookEntryDataModel(item)).Cast<object>().ToList();
                // Updated only after the fetch succeeded, so the paging handlers always step from
                // a page that really loaded.
                currentFlightData = data;
                // The counter is one-based, as the cloud's pages are, e.g. PageIndex 1 of 5 pages shows "1/5".
                pageIndexTextBlock.Text = data.PageIndex.ToString() + "/" + data.TotalPages.ToString();
                // Any non-null object serves as the flag; only null versus non-null is ever read.
                nextPageButton.Tag = data.HasNextPage ? (object)new object() : null;
                previousPageButton.Tag = data.HasPreviousPage ? (object)new object() : null;
                nextPageButton.IsEnabled = nextPageButton.Tag != null;
                previousPageButton.IsEnabled = previousPageButton.Tag != null;
            }
            catch (Exception)
            {
                //Hopefully a lack of inertet connection or so.
            }
        }
    }
}
