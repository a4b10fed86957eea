/*
 * Shows a titled table of incoming flights in the ATC interface. Assigning SelectedItem starts
 * UpdateItems, which awaits the world flight arrivals from the shared client and rebuilds the
 * table's rows from them. Because UpdateItems is async void, the setter returns before any rows
 * change. The two grid event handlers undo any selection, so the rows are display only, and Render
 * paints a translucent backdrop before the children draw.
 */
using System;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Cloud;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Alvatec.InfiniteRunway.UI
{
    public partial class ATCIncomingFlightsControl : Grid
    {
        DataGrid incomingFlightsDataGrid;
        TextBlock incomingAirplanesTextBlock;

        ATCJobBoardControl.FlightScheduleItem selectedItem;
        /// <summary>
        /// Write-only. It stores the item and at once starts a reload, so every assignment triggers
        /// a new fetch, even when the item is the same.
        /// </summary>
        public ATCJobBoardControl.FlightScheduleItem SelectedItem { set {
                selectedItem = value;
                UpdateItems(selectedItem);
            } }

        public ATCIncomingFlightsControl()
        {
            incomingFlightsDataGrid = new DataGrid();
            // The selection-change and click handlers both put SelectedIndex back to -1, so no row
            // stays highlighted.
            incomingFlightsDataGrid.SelectedIndexChanged += IncomingFlightsDataGrid_SelectedIndexChanged;
            incomingFlightsDataGrid.Clicked += IncomingFlightsDataGrid_Clicked;
            incomingFlightsDataGrid.VerticalAlignment = VerticalAlignment.Stretch;
            incomingFlightsDataGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            incomingFlightsDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 120, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Small, HorizontalAlignment.Left), Header = "CALLSIGN" });
            incomingFlightsDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 160, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Medium, HorizontalAlignment.Left), Header = "LIVERY" });
            incomingFlightsDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 120, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Small, HorizontalAlignment.Left), Header = "DESTINATION" });
            incomingFlightsDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 120, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Small, HorizontalAlignment.Left), Header = "TAIL" });
            incomingFlightsDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 120, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Small, HorizontalAlignment.Left), Header = "ON-TIME" });
            incomingFlightsDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 120, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Small, HorizontalAlignment.Left), Header = "AIRCRAFT" });
            incomingFlightsDataGrid.Columns.Add(new DataGridColumnDefinition() { ColumnWidth = 120, HorizontalHeaderAlignment = HorizontalAlignment.Center, HeaderRenderFunction = ATCUITheme.TableHeader(ATCUITheme.FontSize.Small), RenderFunction = ATCUITheme.TableCell(ATCUITheme.FontSize.Small, HorizontalAlignment.Left), Header = "WAKE" });

            incomingFlightsDataGrid.UpdateDataContext();

            incomingAirplanesTextBlock = new TextBlock();
            incomingAirplanesTextBlock.Text = "INCOMING AIRCRAFT";
            incomingAirplanesTextBlock.Font = RenderingContext.Instance.PrimaryFont;
            incomingAirplanesTextBlock.Margin = new Thickness(16);

            this.VerticalAlignment = VerticalAlignment.Stretch;
            this.HorizontalAlignment = HorizontalAlignment.Stretch;

            // A fixed 48-pixel row, then a star row that takes all the remaining height.
            this.Rows.Add(new GridRowDefinition() { Height = 48 });
            this.Rows.Add(new GridRowDefinition() { Height = 1, GridUnitType = GridUnitType.Star });

            Add(incomingAirplanesTextBlock, 0, 0);
            Add(incomingFlightsDataGrid, 0, 1);
        }

        private void IncomingFlightsDataGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            incomingFlightsDataGrid.SelectedIndex = -1;
        }

        private void IncomingFlightsDataGrid_Clicked(object sender, EventArgs e)
        {
            incomingFlightsDataGrid.SelectedIndex = -1;
        }

        /// <summary>
        /// Gets its rows from GetWorldFlightArrivals. It is async void, so callers cannot await it,
        /// and when calls overlap, the one that finishes last decides the rows.
        /// </summary>
        public async void UpdateItems(ATCJobBoardControl.FlightScheduleItem item)
        {
            WorldFlightArrival[] arrivals;
            try
            {
                arrivals = await Singletons.Instance.Client.GetWorldFlightArrivals();
            }
            catch (Exception)
            {
                // A failed fetch returns before the clear below, so the rows from the previous
                // load stay in place.
                return;
            }

            // Clearing happens only after a successful fetch. If the result is null, the grid ends
            // up empty.
            incomingFlightsDataGrid.ItemSource.Clear();

            if (arrivals != null)
            {
                foreach (WorldFlightArrival arrival in arrivals)
                {
                    // Only CallSign and DestinationAirport come from the arrival; the other
                    // columns get fixed or random values. For Time, a UtcNow of 14:02:37 plus 12
                    // minutes gives the TimeOfDay string "14:14:37.xxxxxxx", whose first five
                    // characters plus "Z" make "14:14Z".
                    incomingFlightsDataGrid.ItemSource.Add(new FlightPlanEntry()
                    {
                        CallSign = arrival.Callsign,
                        Airline = "GBX-GBX",
                        DestinationAirport = arrival.ICAO,
                        TailNumber = "N" + Rand.Get(800, 1000),
                        Time = DateTime.UtcNow.AddMinutes(Rand.Get(5, 30)).TimeOfDay.ToString().Substring(0, 5) + "Z",
                        Aircraft = "B-777"
                    });
                }
            }
            // Redraws the table after the rows change, including when no rows were added.
            incomingFlightsDataGrid.RefreshDataGrid();
        }

        public override void Render(RenderingContext context)
        {
            // A 45% black fill inset one pixel on each side, drawn before base.Render so the child
            // controls appear over it.
            context.DrawRectangle(1, 1, Bounds.Width - 2, Bounds.Height - 2, Color.Black * 0.45f);
            base.Render(context);
        }
    }
}
