/*
 * Builds a job board of active sessions, with one grid row per destination giving its region,
 * flight count and staffed ATC positions, plus a list of center frequencies. RefreshDashboard
 * fetches the sessions and the first session's facilities from the shared client and filters the
 * sessions. It then samples a region texture at each session's latitude and longitude and adds
 * FlightScheduleItem rows. Update reruns it once 300 seconds have passed since the last completed
 * refresh, the refresh button forces one, and updatePending stops refreshes from overlapping.
 * Tapping a cell shows the ContextMenuEx below it; FillList sets the menu's items after each
 * refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Device = Alvatec.Framework.Device;

namespace Alvatec.InfiniteRunway.UI
{
  public partial class ATCJobBoardControl : Grid
    {
        /// <summary>
        /// One grid row. Every property is write-only and stores into a private field; Region and
        /// DestinationAirport also normalize the value on the way in.
        /// </summary>
        public class FlightScheduleItem
        {
            string region;
            string destinationAirport;
            int airplaneCount;
            bool ground;
            bool tower;
            bool approach;
            bool departure;
            bool center;
            bool atis;
            string airplaneList;

            /// <summary>
            /// Maps short region codes to display names. Any other value, such as "OCEN" or "UNKN",
            /// is stored unchanged, and null stays null.
            /// </summary>
            public string Region { set {
                    region = value;

                    if (region == "NAM")
                        region = "NORTH AMERICA";
                    else if (region == "SAM")
                        region = "SOUTH AMERICA";
                    else if (region == "EUR")
                        region = "EUROPE";
                    else if (region == "AF")
                        region = "AFRICA";
                    else if (region == "ASIA")
                        region = "ASIA";
                    else if (region == "AU")
                        region = "OCEANIA";
                    else if (region == "ME")
                        region = "MIDDLE EAST";
                } }
            public string DestinationAirport { set {
                    // Keeps only the text before the first '!', so "KSFO, Et Al!abc" becomes
                    // "KSFO, Et Al". A value without '!' is kept whole, and null throws.
                    destinationAirport = value.Split('!')[0];
                } }
            public int AirplaneCount { set { airplaneCount = value; } }

            public bool Ground { set { ground = value; } }
            public bool Tower { set { tower = value; } }
            public bool Approach { set { approach = value; } }
            public bool Departure { set { departure = value; } }
            public bool Center { set { center = value; } }
            public bool ATIS { set { atis = value; } }

            public string AirplaneList { set {
                    airplaneList = value;
                } }

            /// <summary>
            /// Counts staffed positions, from 0 to 5. ATIS is not included, so ground plus tower
            /// with ATIS on gives 2.
            /// </summary>
            public int ATCRank {
                get {
                    return
                    (ground ? 1 : 0) +
                    (tower ? 1 : 0) +
                    (approach ? 1 : 0) +
                    (departure ? 1 : 0) +
                    (center ? 1 : 0);
                }
            }
        }

        /// <summary>
        /// Per-airport summary built during a refresh. The first session with a given airport name
        /// supplies it; later sessions with the same name are not added.
        /// </summary>
        private class AirportStats
        {
            string airportName;
            List<ActiveATCFacility> facilities;
            int flightCount;

            public string AirportName { set {
                    airportName = value;
                } }
            public List<ActiveATCFacility> Facilities { set { facilities = value; } }
            public int FlightCount { set { flightCount = value; } }
        }

        /// <summary>
        /// Started at construction and restarted only when a refresh completes without an
        /// exception. Update therefore measures the time since the last completed refresh, or since
        /// construction.
        /// </summary>
        private Stopwatch dataRefreshWatch = Stopwatch.StartNew();
        public DataGrid DestinationAirportDataGrid;
        private Button refreshButton;
        private Grid noItemsGrid;
        /// <summary>
        /// True while a RefreshDashboard call is awaiting. The guard at the top of RefreshDashboard
        /// and the check in Update both read it.
        /// </summary>
        bool updatePending = false;

        ContextMenuEx menu;

        bool awaitingAuthentication = false;

        public event EventHandler SelectedItemChanged;
        object selectedItem;
        /// <summary>
        /// Raises SelectedItemChanged on every assignment, even when the value does not change.
        /// </summary>
        public object SelectedItem { get { return selectedItem; } set {
                selectedItem = value;
                if (SelectedItemChanged != null)
                    SelectedItemChanged(this, EventArgs.Empty);
            } }

        string sessionID = "";
        public string currentSessionID { set {
                sessionID = value;
            } }

        double timeLimit = 300.0;

        /// <summary>
        /// Divides by 1.8, rounds down to a multiple of 25 and enforces a floor of 75. For example,
        /// 300 gives 166.7 and then 150, while 100 gives 55.6, then 50, which is raised to 75. The
        /// int cast truncates toward zero, so a negative input also ends at 75.
        /// </summary>
        public double TimeLimit { set {
                timeLimit = value / 1.8;
                timeLimit = (25 * ((int)(timeLimit / 25)));

                if (timeLimit < 75)
                    timeLimit = 75;

            } }

        public event EventHandler JobBoardRefreshed;

        ListBox centerList;
        TextBlock centerStatusTextBlock;
        object centerRenderedItem;
        List<TextBlock> centerItemBlocks = new List<TextBlock>();

        public ATCJobBoardControl()
        {
            DestinationAirportDataGrid = new DataGrid();
            DestinationAirportDataGrid.VerticalAlignment = VerticalAlignment.Stretch;
            DestinationAirportDataGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            // Ten columns: first an unheaded 25-pixel color column, then destination, region and
            // flight count, then one 80-pixel column for each position flag.
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 25, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableRowColor(true), Margin = new Thickness(0, 0, 0, 0) });
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 155, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Left), Header = "DESTINATION", Margin = new Thickness(0, 6, 0, 0) });
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 120, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Left), Header = "REGION" });
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 90, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Center), Header = "FLIGHTS" });
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 80, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Center), Header = "GND", Margin = new Thickness(0, 16, 0, 0) });
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 80, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Center), Header = "TWR", Margin = new Thickness(0, 16, 0, 0) });
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 80, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Center), Header = "APP", Margin = new Thickness(0, 16, 0, 0) });
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 80, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Center), Header = "DEP", Margin = new Thickness(0, 16, 0, 0) });
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 80, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Center), Header = "CTR", Margin = new Thickness(0, 16, 0, 0) });
            DestinationAirportDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 80, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Center), Header = "ATIS", Margin = new Thickness(0, 16, 0, 0) });
            DestinationAirportDataGrid.SelectedIndexChanged += destinationAirportDataGrid_SelectedIndexChanged;
            DestinationAirportDataGrid.CellTapped += destinationAirportDataGrid_CellTapped;
            DestinationAirportDataGrid.CellRendering += destinationAirportDataGrid_CellRendering;

            DestinationAirportDataGrid.UpdateDataContext();

            refreshButton = new Button();
            refreshButton.VerticalAlignment = VerticalAlignment.Bottom;
            refreshButton.HorizontalAlignment = HorizontalAlignment.Right;
            refreshButton.Margin = new Thickness(0, 0, 0, 16);
            refreshButton.MinimumButtonWidth = 0;
            refreshButton.ButtonClicked += refreshButton_ButtonClicked;
            refreshButton.ApplyStyle(ATCUITheme.NeutralButton);
            // The button starts disabled. RefreshDashboard enables it once a refresh either
            // returns sessions or fails.
            refreshButton.Content = new string[] { "Refreshing...", "Refresh All Facilities" };
            refreshButton.Height = 45;
            refreshButton.IsEnabled = false;

            // destinationAirportDataGrid_CellTapped shows this menu, and FillList sets its items.
            menu = new ContextMenuEx();
            menu.ItemClicked += Menu_ItemClicked;

            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;

            // A fixed 48-pixel header, a star row that takes the remaining height, and a fixed
            // 96-pixel footer.
            this.Rows.Add(new GridRowDefinition() { Height = 48 });   // Jobs Header
            this.Rows.Add(new GridRowDefinition() { GridUnitType = GridUnitType.Star, Height = 1 });   // Jobs Grid
            this.Rows.Add(new GridRowDefinition() { Height = 96 }); // Footer


            // A hidden grid with three star rows, a fixed 32-pixel row and a final star row.
            noItemsGrid = new Grid();
            noItemsGrid.Hidden = true;

            noItemsGrid.Rows.Add(new GridRowDefinition() { Height = 1, GridUnitType = GridUnitType.Star });
            noItemsGrid.Rows.Add(new GridRowDefinition() { Height = 1, GridUnitType = GridUnitType.Star });
            noItemsGrid.Rows.Add(new GridRowDefinition() { Height = 1, GridUnitType = GridUnitType.Star });
            noItemsGrid.Rows.Add(new GridRowDefinition() { Height = 32 });
            noItemsGrid.Rows.Add(new GridRowDefinition() { Height = 1, GridUnitType = GridUnitType.Star });

            Add(noItemsGrid, 1, 0);

            // centerList
            centerList = new ListBox();
            centerStatusTextBlock = new TextBlock();
            centerStatusTextBlock.Text = "OFFLINE";
            centerStatusTextBlock.Font = RenderingContext.Instance.TimesNewRoman;
            centerStatusTextBlock.FontSize = 45;
            centerStatusTextBlock.HorizontalAlignment = HorizontalAlignment.Right;
            centerStatusTextBlock.Color = ATCUITheme.OFFLINERed;
            centerStatusTextBlock.Margin = new Thickness(10, 0, 0, 10);
            centerStatusTextBlock.VerticalAlignment = VerticalAlignment.Top;
            centerList.RenderingItem += CenterList_RenderingItem;
            // The center list starts hidden. Each refresh gives it one item, the list of center
            // facilities, which CenterList_RenderingItem draws.
            centerList.Hidden = true;

            // Add to content area
            this.Add(DestinationAirportDataGrid, 0, 1);
            this.Add(centerList, 1, 1);
            this.Add(menu);

        }

        /// <summary>
        /// Called for each rendered row. The item is the List&lt;ActiveATCFacility&gt; that
        /// RefreshDashboard places as the list's only entry, and the cast throws for any other
        /// type.
        /// </summary>
        private void CenterList_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            List<ActiveATCFacility> facilities = (List<ActiveATCFacility>)item;

            // Text blocks are built once per item; later frames reuse them.
            if (item == centerRenderedItem)
                return;
            // This is a reference comparison. Each refresh builds a new list with ToList, so the
            // blocks are rebuilt once after every refresh and reused until the next.
            centerRenderedItem = item;
            // Removes the previous item's blocks before adding new ones, so the list never shows
            // both sets at once.
            foreach (var old in centerItemBlocks)
                (this.centerList as IList).Remove(old);
            centerItemBlocks.Clear();

            // Adds one right-aligned green block per center facility, showing its Frequency.
            foreach(var facility in facilities)
            {
                TextBlock t = new TextBlock();
                t.Margin = new Thickness(15, 0, -55, 0);
                t.Text = $"{facility.Frequency}";
                t.Font = ATCUITheme.UntitledSans(ATCUITheme.FontSize.Medium);
                t.HorizontalAlignment = HorizontalAlignment.Right;

                t.Color = ATCUITheme.ONLINEGreen;
                t.VerticalAlignment = VerticalAlignment.Center;
                (this.centerList as IList).Add(t);
                centerItemBlocks.Add(t);
            }

            // When no center facility is online, a single grey "----" block is shown instead.
            if(facilities.Count == 0)
            {
                TextBlock t = new TextBlock();
                t.Text = $"----";
                t.Margin = new Thickness(15, 0, -55, 0);
                t.Font = ATCUITheme.UntitledSans(ATCUITheme.FontSize.Medium);
                t.HorizontalAlignment = HorizontalAlignment.Right;

                t.Color = Color.Gray;
                t.VerticalAlignment = VerticalAlignment.Center;
                (this.centerList as IList).Add(t);
                centerItemBlocks.Add(t);
            }

        }

        private void Menu_ItemClicked(object sender, EventArgs e)
        {

        }

        private void destinationAirportDataGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            DestinationAirportDataGrid.SelectedIndex = -1;
        }

        private void refreshButton_ButtonClicked(object sender, EventArgs e)
        {
            RefreshDashboard(true);
        }

        private void destinationAirportDataGrid_CellTapped(object sender, CellTappedEventArgs e)
        {

            // A tap outside any row carries no item and opens nothing.
            if (e.Item == null)
                return;

            Rectangle rect = e.Bounds;

            // For the destination column, the rectangle moves 9 pixels up and grows 19 taller, so
            // its bottom edge, where the menu opens, lies 10 pixels lower. For example, a cell at
            // Y 100 with height 40 puts the menu at Y 150 instead of 140.
            if (e.ColumnIndex == 1)
                rect = new Rectangle(e.Bounds.X, e.Bounds.Y - 9, e.Bounds.Width, e.Bounds.Height + 19);

            // Shows the menu by setting Visible and Position directly. The menu sits at the
            // rectangle's bottom-left corner and is at least as wide as the rectangle.
            menu.Visible = true;
            menu.Position = new Vector2(rect.X, rect.Y + rect.Height);
            menu.MinWidth = rect.Width;
            menu.HideSelectedIconColor = false;
        }

        private void destinationAirportDataGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition column, Rectangle rowBounds, int columnIndex, Rectangle cellBounds, Color foreground)
        {
        }

        public override void Render(RenderingContext context)
        {
            // A 45% black fill inset one pixel from the control's bounds, drawn before the
            // children.
            context.DrawRectangle(Bounds.X + 1, Bounds.Y + 1, Bounds.Width - 2, Bounds.Height - 2, Color.Black * 0.45f);
            base.Render(context);
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // 300 * 1000 ms is five minutes. After a failed refresh the watch is not restarted, so
            // the next Update starts another attempt.
            if (!updatePending && dataRefreshWatch.Elapsed.TotalMilliseconds > 300 * 1000)
                RefreshDashboard(false);
        }

        /// <summary>
        /// This is async void, so callers such as the button handler do not wait for it. When force
        /// is true, the refresh button is not hidden during the fetch.
        /// </summary>
        public async void RefreshDashboard(bool force)
        {
            // A call made while another refresh is awaiting returns at once and is not queued.
            if (updatePending)
                return;

            updatePending = true;

            // For an automatic refresh when rows already exist, the button is hidden and disabled
            // until the fetch ends. A first load or a forced refresh leaves the button as it is.
            if(force == false && DestinationAirportDataGrid.ItemSource != null && DestinationAirportDataGrid.ItemSource.Count > 0)
            {
                refreshButton.IsEnabled = false;
                refreshButton.Hidden = true;
            }

            try
            {
                // If this returns null or no Sessions, the grid keeps its old rows and the button
                // keeps its state. The completion steps further down still run.
                ActiveSessions sessions = await Singletons.Instance.Client.GetSessions(null, null, null, 0);

                if(sessions != null && sessions.Sessions != null)
                {
                    DestinationAirportDataGrid.ItemSource.Clear();

                    List<ActiveATCFacility> activeFacilities = new List<ActiveATCFacility>();
                    
                    try
                    {
                        // Facilities are read only for the first session. Any failure here,
                        // including an empty Sessions, is swallowed and leaves the list empty; a
                        // null result also keeps the empty list.
                        activeFacilities = await Singletons.Instance.Client.GetSessionFacilities(sessions.Sessions[0].Id) ?? activeFacilities;
                        
                    }
                    catch (Exception ex)
                    {

                    }
                    centerList.ItemSource.Clear();

                    // The list gets exactly one entry, a new list of the center facilities, which
                    // CenterList_RenderingItem turns into text blocks.
                    centerList.ItemSource = new List<object>() { activeFacilities.Where(a => { return a.Type == FacilityType.Center;  }).ToList() };
                    // If no center frequencies online, centerStatusTextBlock to "OFFLINE"
                    if (activeFacilities.Any(a => { return a.Type == FacilityType.Center; }) != true)
                        centerStatusTextBlock.Text = "OFFLINE";
                    else
                        centerStatusTextBlock.Text = "ONLINE";

                    if (sessions != null && sessions.Sessions != null)
                    {
                        // The texture is loaded and all its pixels are copied into textureColor on
                        // every refresh that returns sessions.
                        Texture2D regionTexture = RenderingContext.Instance.LoadAsset<Texture2D>(ATCSelectorControl.ContentRegionsFile);
                        Rectangle rect = new Rectangle(0, 0, regionTexture.Width, regionTexture.Height);
                        Color[] textureColor = new Color[regionTexture.Width * regionTexture.Height];
                        regionTexture.GetData(0, rect, textureColor, 0, regionTexture.Width * regionTexture.Height);

                        Dictionary<string, AirportStats> stats = new Dictionary<string, AirportStats>();

                        foreach (ActiveSession session in sessions.Sessions)
                        {
                            var airplaneCount = session.InProgressFlights;

                            // Sessions with fewer than two in-progress flights, or with no
                            // CreatedByUser, are left off the board.
                            if (airplaneCount < 2)
                                continue;

                            if (session.CreatedByUser == null)
                                continue;

                            if (activeFacilities == null)
                                continue;

                            // If no facility has a four-character Identifier, every session is
                            // skipped.
                            if (activeFacilities.Where(a => { return a.Identifier.Length == 4; }).Any() == false)
                                continue;

                            // Replaces the shared list with its four-character entries. Later
                            // sessions see the already narrowed list, which the same filter leaves
                            // unchanged.
                            activeFacilities = activeFacilities.Where(a => { return a.Identifier.Length == 4; }).ToList();

                            string airportName = "";

                            // "KSFO,KOAK" becomes "KSFO, Et Al", while a single "KSFO" stays as it
                            // is.
                            if (session.Airports.Split(',').Length > 1)
                            {
                                airportName = session.Airports.Split(',')[0] + ", Et Al";
                            }
                            else
                            {
                                airportName = session.Airports.Split(',')[0];
                            }

                            // The first session for a name wins. A repeated name does not replace
                            // the entry, but its row is still added below.
                            if (stats.Keys.Contains(airportName) == false)
                            {
                                stats.Add(airportName, new AirportStats()
                                {
                                    AirportName = airportName,
                                    Facilities = activeFacilities.Where(a => { return a.Identifier.Length == 4; }).ToList(),
                                    FlightCount = (int)airplaneCount
                                });
                            }

                            int regionEntry = 0;

                            try
                            {
                                // Latitude -90 maps to row 0 and longitude -180 to column 0,
                                // scaled across the texture, and the red channel is read. On a 360
                                // by 180 texture, latitude 0 and longitude 0 give row 90 and
                                // column 180, so the index is 90 * 360 + 180 = 32580. Latitude
                                // exactly 90 or longitude exactly 180 produces an index past the
                                // end.
                                regionEntry = textureColor[(int)((session.Location.Latitude + 90d) / 180d * regionTexture.Height) * regionTexture.Width + (int)((session.Location.Longitude + 180d) / 360d * regionTexture.Width)].R;
                            }
                            catch (Exception err)
                            {
                                // A location that indexes outside the pixel array drops that
                                // session instead of failing the whole refresh.
                                continue;

                            }

                            string region = "UNKN";

                            // A red value of 0 gives "OCEN". Any other value is cast to
                            // ATCSelectorControl.RegionTypes and its name is used, or its number
                            // if the enum defines no such value.
                            if (regionEntry == 0)
                            {
                                region = "OCEN";
                            }
                            else
                            {
                                region = ((ATCSelectorControl.RegionTypes)regionEntry).ToString();
                            }

                            string list = "";

                            // The session Id is appended after '!', and the DestinationAirport
                            // setter strips it off again.
                            DestinationAirportDataGrid.ItemSource.Add(new FlightScheduleItem()
                            {
                                Region = region,
                                DestinationAirport = airportName + "!" + session.Id,
                                AirplaneCount = (int)airplaneCount,

                                Ground = session.GroundPos,
                                Tower = session.TowerPos,
                                Approach = session.ApproachPos,
                                Departure = session.DeparturePos,
                                Center = session.CenterPos,
                                ATIS = (session.AtisAvailable == 1),

                                AirplaneList = list,
                            });
                        }
                    }

                    // Reached only when sessions came back. It re-enables a button that was hidden
                    // at the start.
                    refreshButton.Hidden = false;
                    refreshButton.IsEnabled = true;
                }

                // Cleared before JobBoardRefreshed is raised, so a refresh started from a handler
                // is not rejected by the guard.
                updatePending = false;

                FillList();
                DestinationAirportDataGrid.RefreshDataGrid();

                if (JobBoardRefreshed != null)
                    JobBoardRefreshed(this, EventArgs.Empty);

                // Restarted last, so if any step above throws, the five-minute timer keeps running
                // from the previous refresh.
                dataRefreshWatch.Restart();
            }
            catch (Exception e)
            {
                // A failure in the fetch or while building rows restores the button and clears the
                // flag so the next refresh can run. Rows added before the failure stay in the
                // grid, and the grid is not redrawn here.
                refreshButton.Hidden = false;

                refreshButton.IsEnabled = true;

                updatePending = false;

            }
        }

        private void FillList()
        {
            // Authenticated clients get an "Authenticating..." item and all others a "Sign in"
            // item. The menu's list is replaced on each call.
            if (Singletons.Instance.Client.IsAuthenticated == true)
            {

                menu.ItemsSource = new string[] { "Authenticating..." };
            }
            else
            {
                menu.ItemsSource = new string[] { "Sign in" };
            }
        }
    }
}
