/*
 * Shows a statistics panel for airport scenery: a per-model table of instance counts, mesh and
 * polygon totals and each model's share of the overall polygon count, plus a list of scenery check
 * results. Refresh rebuilds the table from the airport manager's airports. It is called from the
 * constructor, whenever the panel is made visible, and from Render at most once every 100 ms.
 * Selecting a row and pressing a button sends matching object IDs to
 * AirportEditorControl.SelectItems, replacing the current selection. The check button runs
 * SceneryCheck.Check on a background task and hands the sorted results back through the
 * dispatcher.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alvatec.InfiniteRunway
{
    public class SceneryStatisticsControl : Grid
    {
        DataGrid mainStatsDataGrid;
        DataGrid errorsDataGrid;
        AirportEditorControl airportEditorControl;
        Button selectErrorItemsButton;
        Button checkSceneryButton;
        TextBlock infoTextBlock;
        /// <summary>
        /// Reused for every cell render and cleared first, so drawing a cell does not build a new
        /// string.
        /// </summary>
        StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Started at construction and restarted by Render each time it triggers a refresh, which
        /// limits refreshes to one per 100 ms.
        /// </summary>
        System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

        public SceneryStatisticsControl(AirportEditorControl airportEditorControl)
        {
            this.airportEditorControl = airportEditorControl;

            // UIUtils.ScalingType is a shared setting. It stays at Dpi while the XAML loads and
            // the grids are sized, so ScaleForCurrentDPI(28) is computed for DPI scaling. It is
            // switched to Resolution before Refresh runs.
            UIUtils.ScalingType = ScalingType.Dpi;
            var canvas = XamlLoader.Load("UI/Pages/SceneryStatisticsControl.xaml");
            // Only the first child of the loaded canvas is hosted in cell 0,0 of this grid, while
            // the named controls are still looked up on the canvas with FindControl.
            this.AddChild(0, 0, (UIControl)canvas.Children.First());

            var cancelButton = (Button)canvas.FindControl("cancelButton");
            // This button and closeButton2 both hide the panel through the same handler.
            cancelButton.ButtonClicked += CancelButton_ButtonClicked;

            var selectButton = (Button)canvas.FindControl("selectAllButton");
            selectButton.ButtonClicked += SelectAllButton_ButtonClicked;
         
            UIUtils.ScalingType = ScalingType.Dpi;
            mainStatsDataGrid = (DataGrid)canvas.FindControl("mainStatsDataGrid");
            mainStatsDataGrid.ShowHeader = true;
            // This height is overwritten on each Refresh, which sets ScaleForCurrentDPI(18) under
            // whatever scaling type is active at that time.
            mainStatsDataGrid.ListBox.ItemHeight = UIUtils.ScaleForCurrentDPI(28);
            mainStatsDataGrid.FontSize = 11;
            mainStatsDataGrid.FontFamily = "Consolas";
            // Each cell of the stats grid is drawn by MainStatsDataGrid_CellRendering, which
            // formats the row's StatsItem fields per column.
            mainStatsDataGrid.CellRendering += MainStatsDataGrid_CellRendering;

            infoTextBlock = (TextBlock)canvas.FindControl("infoTextBlock");

            errorsDataGrid = (DataGrid)canvas.FindControl("errorsDataGrid");
            errorsDataGrid.ShowHeader = true;
            errorsDataGrid.ListBox.ItemHeight = UIUtils.ScaleForCurrentDPI(28);
            errorsDataGrid.FontSize = 11;
            errorsDataGrid.FontFamily = "Consolas";
            // Selection changes decide whether the select-error-items button is enabled.
            errorsDataGrid.SelectedIndexChanged += ErrorsDataGrid_SelectedIndexChanged;

            var cancelButton2 = (Button)canvas.FindControl("closeButton2");
            cancelButton2.ButtonClicked += CancelButton_ButtonClicked;

            checkSceneryButton =(Button)canvas.FindControl("checkSceneryButton");
            checkSceneryButton.ButtonClicked += CheckSceneryButton_ButtonClicked1;

            selectErrorItemsButton = (Button)canvas.FindControl("selectErrorItemsButton");
            selectErrorItemsButton.ButtonClicked += SelectErrorItemsButton_ButtonClicked;

            UIUtils.ScalingType = ScalingType.Resolution;

            Refresh();
        }

        /// <summary>
        /// Enables the select button only when the selected check item carries at least one object
        /// ID. A null selection, null IDs or an empty array leave it disabled, which keeps
        /// SelectErrorItemsButton_ButtonClicked from running on items without IDs.
        /// </summary>
        void ErrorsDataGrid_SelectedIndexChanged(object sender, EventArgs e)
        {
            var item = errorsDataGrid.SelectedItem as SceneryCheckItem;
            selectErrorItemsButton.Enabled = false;

            if (item != null && item.IDs != null && item.IDs.Length > 0)
            {
                selectErrorItemsButton.Enabled = true;
            }
        }

        private void SelectErrorItemsButton_ButtonClicked(object sender, EventArgs e)
        {
            var item = errorsDataGrid.SelectedItem as SceneryCheckItem;

            if (item != null && airportEditorControl != null)
            {
                // Replace discards the editor's current selection and selects exactly the objects
                // listed by the check item.
                airportEditorControl.SelectItems(new SelectionInfo() { ObjectIDs = item.IDs.ToArray(), Type = SelectionType.Object }, AirportEditorControl.SelectionModifiers.Replace);
            }
        }

        /// <summary>
        /// Runs the scenery check on a background task while the control is disabled. The button
        /// reads Checking... until the finally block restores the label and re-enables the control,
        /// whether the check succeeded or threw.
        /// </summary>
        private void CheckSceneryButton_ButtonClicked1(object sender, EventArgs e)
        {
            checkSceneryButton.Text = "Checking...";
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                this.Enabled = false;

                try
                {
                    AirportPackageDataModel airport = SceneryEditor.CurrentAirport.sceneryDataModel;

                    var items = SceneryCheck.Check(airport);

                    // The grid is updated through Dispatcher.BeginInvoke, which queues the update
                    // without waiting for it, with items sorted by ascending Severity.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        errorsDataGrid.ItemsSource = items.OrderBy(x => x.Severity);
                    }));
                }
                catch (Exception)
                {
                    // Any exception from reading the airport or running the check ends in this
                    // alert, and the error grid keeps its previous contents.
                    ModalAlert.Show("Error checking scenery", HorizontalAlignment.Center);
                }
                finally
                {
                    checkSceneryButton.Text = "Check Scenery";
                    this.Enabled = true;
                }
            });
        }

        private void CheckSceneryButton_ButtonClicked(object sender, EventArgs e)
        {
            AirportPackageDataModel airport = SceneryEditor.CurrentAirport.sceneryDataModel;

            var indexChecked = new List<string>();
            var nameIssues = new StringBuilder();

            for (var i = 0; i < airport.Objects.Count; i++)
            {
                var item1 = airport.GetObjectInfo(airport.Objects[i]);

                for (var j = 0; j < airport.Objects.Count; j++)
                {
                    if (airport.Objects[i] != airport.Objects[j])
                    {
                        var item2 = airport.GetObjectInfo(airport.Objects[j]);

                        var key = string.Format("{0}-{1}", Math.Min(item1.ID, item2.ID), Math.Max(item1.ID, item2.ID));

                        if (item1.latitude == item2.latitude &&
                            item1.longitude == item2.longitude &&
                            item1.GetType() == item2.GetType())
                        {
                            if (item1 is SceneryManagerModelItem)
                            {
                                var item1b = item1 as SceneryManagerModelItem;
                                var item2b = item2 as SceneryManagerModelItem;

                                if (!indexChecked.Contains(key))
                                {
                                    indexChecked.Add(key);

                                    if (string.Compare(item1b.ModelRefName, item2b.ModelRefName) == 0)
                                    {
                                        nameIssues.AppendFormat("{0} [{1}] and {2} [{3}] or type {4} are overlapping\n", item1.Name, item1.ID, item2.Name, item2.ID, item1b.ModelRefName);
                                    }
                                }
                            }
                        }

                        if (item1.GetType() == item2.GetType())
                        {
                            if (item1 is SceneryManagerProceduralBuildingItem)
                            {
                                var item1b = item1 as SceneryManagerProceduralBuildingItem;
                                var item2b = item2 as SceneryManagerProceduralBuildingItem;

                                if (item1b.Coordinates.Count == item2b.Coordinates.Count)
                                {
                                    var failed = true;

                                    for (var k = 0; k < item1b.Coordinates.Count; k++)
                                    {
                                        if (item1b.Coordinates[k].Location.Latitude != item2b.Coordinates[k].Location.Latitude ||
                                            item1b.Coordinates[k].Location.Longitude != item2b.Coordinates[k].Location.Longitude)
                                        {
                                            failed = false;
                                        }
                                    }

                                    if (failed)
                                    {
                                        if (!indexChecked.Contains(key))
                                        {
                                            indexChecked.Add(key);

                                            nameIssues.AppendFormat("{0} [{1}] and {2} [{3}] are overlapping\n", item1.Name, item1.ID, item2.Name, item2.ID);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (nameIssues.Length == 0)
            {
                nameIssues.Append("No issues found\n");
            }

            // poly counts
            var polycount = 0;
            for (var i = 0; i < airport.Objects.Count; i++)
            {
                var tris = SceneryModelManager.GetPolygonCount(airport.GetObjectInfo(airport.Objects[i]).ModelID);
                polycount += tris;
            }

            nameIssues.AppendFormat("\nTotal Polygons: {0:n0}\nTotal Vertices: {1:n0}\n", polycount, polycount * 3);

            nameIssues.Append("Analysis Complete");
        }

        /// <summary>
        /// Collects the IDs of every object in the current airport whose ModelRefName equals the
        /// selected row's and makes them the editor selection; with no row selected nothing
        /// changes. Only SceneryEditor.CurrentAirport is searched, so when Refresh counts all
        /// airports the selection can hold fewer objects than the row's Instances.
        /// </summary>
        void SelectAllButton_ButtonClicked(object sender, EventArgs e)
        {
            if (mainStatsDataGrid.SelectedItem == null) return;

            var item = mainStatsDataGrid.SelectedItem as SceneryStatisticsControl.StatsItem;

            List<int> objectIDs = new List<int>();

            AirportPackageDataModel airport = SceneryEditor.CurrentAirport.sceneryDataModel;

            for (var i = 0; i < airport.Objects.Count; i++)
            {
                var item1 = airport.GetObjectInfo(airport.Objects[i]);

                if (item1 is SceneryManagerModelItem)
                {
                    var item1b = item1 as SceneryManagerModelItem;

                    if (item1b.ModelRefName == item.ModelRefName)
                    {
                        objectIDs.Add(item1b.ID);
                    }
                }
            }

            if (airportEditorControl != null)
            {
                airportEditorControl.SelectItems(new SelectionInfo() { ObjectIDs = objectIDs.ToArray(), Type = SelectionType.Object }, AirportEditorControl.SelectionModifiers.Replace);
            }
        }

        /// <summary>
        /// Showing the panel refreshes the table first, so it is current when it appears. The null
        /// check skips the refresh until the constructor has found the grid.
        /// </summary>
        public override bool Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                if (value == true && mainStatsDataGrid != null)
                {
                    Refresh();
                }

                base.Visibility = value;
            }
        }

        /// <summary>
        /// Rebuilds the statistics rows, grouping models by their bank ModelRefName. The first
        /// instance of a model creates a row with that model's mesh and polygon counts, and each
        /// further instance adds those stored counts again. For example, a 1,200 polygon model
        /// placed 3 times gives Instances 3 and PolyCount 3,600; with 12,000 polygons overall, its
        /// PercentageTotal is 30.
        /// </summary>
        void Refresh()
        {
            // With no airport manager, the table and info text keep their previous contents.
            if (InfiniteRunwayCore.Instance.AirportManager == null) return;

            mainStatsDataGrid.ListBox.ItemHeight = UIUtils.ScaleForCurrentDPI(18);

            var items = new List<StatsItem>();

            var totalPolyCount = 0;

            foreach (var airport in InfiniteRunwayCore.Instance.AirportManager.Airports)
            {
                // When CloudService.SceneryEditor is false, every loaded airport is counted; when
                // it is true, only the airport currently being edited is.
                if (!CloudService.SceneryEditor || SceneryEditor.CurrentAirport.Equals(airport))
                {
                    if (airport.sceneryDataModel != null)
                    {
                        foreach (var objectId in airport.sceneryDataModel.Objects)
                        {
                            var item = airport.GetObjectInfo(objectId);

                            if (item.ObjectType == SceneryObjectType.Model)
                            {
                                var sceneryModelInfo = item as SceneryManagerModelItem;

                                // The scenery item's ModelName is matched against the bank's
                                // ModelRefName. A model with no bank entry adds neither a row nor
                                // polygons to the total.
                                var modelInfo = ModelBankManager.Models.Where(x => x.ModelRefName == sceneryModelInfo.ModelName).FirstOrDefault();

                                if (modelInfo != null)
                                {
                                    var newItem = items.Where(x => x.ModelRefName == modelInfo.ModelRefName).FirstOrDefault();

                                    if (newItem != null)
                                    {
                                        newItem.Instances++;
                                        // Reuses the counts stored when the row was created rather
                                        // than querying SceneryModelManager again for each
                                        // instance.
                                        newItem.PolyCount += newItem.ModelPolyCount;
                                        newItem.TotalMeshCount += newItem.ModelMeshCount;
                                    }
                                    else
                                    {
                                        newItem = new StatsItem();
                                        newItem.ModelRefName = modelInfo.ModelRefName;
                                        newItem.Model = modelInfo.Name;
                                        newItem.ModelMeshCount = SceneryModelManager.GetPrimitiveCount(item.ModelID);
                                        newItem.ModelPolyCount = SceneryModelManager.GetPolygonCount(item.ModelID);
                                        newItem.ObjectType = SceneryObjectType.Model;
                                        newItem.Instances = 1;
                                        newItem.PolyCount += newItem.ModelPolyCount;
                                        newItem.TotalMeshCount += newItem.ModelMeshCount;

                                        items.Add(newItem);
                                    }

                                    totalPolyCount += newItem.ModelPolyCount;
                                }
                            }
                            else
                            {
                                // Non-model objects get no row but still count toward the total,
                                // so the row percentages can add up to less than 100.
                                var polyCount = SceneryModelManager.GetPolygonCount(item.ModelID);

                                totalPolyCount += polyCount;
                            }
                        }
                    }
                }
            }

            foreach (var item in items)
            {
                var percentageTotal = (float)item.PolyCount / (float)totalPolyCount * 100.0f;
                item.PercentageTotal = percentageTotal;
            }

            // The selection is restored by position, not by model. Because rows are resorted by
            // percentage, the same index can land on a different model after a refresh.
            var selectedIndex = mainStatsDataGrid.SelectedIndex;

            mainStatsDataGrid.ItemsSource = items.OrderByDescending(x => x.PercentageTotal);

            mainStatsDataGrid.SelectedIndex = selectedIndex;

            // Shows the polygon total with group separators, for example 12000 as 12,000 in an
            // English culture.
            infoTextBlock.Text = string.Format("Polygon Count: {0:n0}", totalPolyCount, totalPolyCount * 3);
        }

        /// <summary>
        /// Draws one stats cell from the row's StatsItem. Column 1 is left aligned and columns 2 to
        /// 8 are right aligned. Any other column, including 0, draws an empty string.
        /// </summary>
        void MainStatsDataGrid_CellRendering(DataGrid grid, RenderingContext context, object item, string value, DataGridColumnDefinition column, Microsoft.Xna.Framework.Rectangle rowBounds, int columnIndex, Microsoft.Xna.Framework.Rectangle cellBounds, Color foreground)
        {
            var i = item as SceneryStatisticsControl.StatsItem;

            stringBuilder.Clear();

            var style = TextFormatFlags.VerticalCenter;

            if (columnIndex == 1)
            {
                style |= TextFormatFlags.Left;

                stringBuilder.Append(i.Model);
            }
            else if (columnIndex == 2)
            {
                style |= TextFormatFlags.Right;

                if (i.ObjectType == SceneryObjectType.Model)
                {
                    stringBuilder.Append("Custom Model");
                }
                else
                {
                    stringBuilder.Append("Polygon Building");
                }
            }
            else if (columnIndex == 3)
            {
                style |= TextFormatFlags.Right;

                stringBuilder.Append(i.Instances.ToString("N0"));
            }
            else if (columnIndex == 4)
            {
                style |= TextFormatFlags.Right;

                stringBuilder.Append(i.ModelMeshCount.ToString("N0"));
            }
            else if (columnIndex == 5)
            {
                style |= TextFormatFlags.Right;

                stringBuilder.Append(i.ModelPolyCount.ToString("N0"));
            }
            else if (columnIndex == 6)
            {
                style |= TextFormatFlags.Right;

                stringBuilder.Append(i.PolyCount.ToString("N0"));
            }
            else if (columnIndex == 7)
            {
                style |= TextFormatFlags.Right;

                stringBuilder.AppendFixedPoint(i.PercentageTotal, 2);
                stringBuilder.Append("%");
            }
            else if (columnIndex == 8)
            {
                style |= TextFormatFlags.Right;

                stringBuilder.AppendDecimal(i.Rendered, 0, false);
            }

            // The font is looked up under Dpi scaling and the caller's scaling type is restored
            // afterwards, because UIUtils.ScalingType is shared with the rest of the UI.
            var scalingType = UIUtils.ScalingType;

            UIUtils.ScalingType = ScalingType.Dpi;

            var font = UIUtils.GetFontForCurrentDpi("Consolas", 10);

            UIUtils.ScalingType = scalingType;

            // Drawing first in black one pixel right and down, then in the row's foreground colour
            // at the cell origin, gives the text a drop shadow.
            context.DrawString(stringBuilder, cellBounds.X + 1.0f, cellBounds.Y + 1.0f, cellBounds.Width, cellBounds.Height, font, Microsoft.Xna.Framework.Color.Black, style);
            context.DrawString(stringBuilder, cellBounds.X, cellBounds.Y, cellBounds.Width, cellBounds.Height, font, foreground, style);
        }

        void CancelButton_ButtonClicked(object sender, EventArgs e)
        {
            this.Visibility = false;
        }

        /// <summary>
        /// Refreshes once more than 100 ms have passed since the last refresh, then renders the
        /// children. Because this runs on every render call, the statistics follow scenery edits
        /// while the panel is being drawn.
        /// </summary>
        public override void Render(RenderingContext context)
        {
            if (stopwatch.ElapsedMilliseconds > 100)
            {
                stopwatch.Restart();
                this.Refresh();
            }

            base.Render(context);
        }

        /// <summary>
        /// One table row per distinct model. Instances counts placements, and PolyCount and
        /// TotalMeshCount add the per-model counts once per instance. PercentageTotal is PolyCount
        /// as a share of all polygons counted in Refresh.
        /// </summary>
        class StatsItem
        {
            public int ModelID { get; set; }
            public string Model { get; set; }
            public int Instances { get; set; }
            public int PolyCount { get; set; }
            public float PercentageTotal { get; set; }

            public int ModelPolyCount { get; internal set; }

            public int[] IDs { get; internal set; }

            public int Rendered { get; set; }
            public int Hidden { get; set; }
            public int ModelMeshCount { get; internal set; }
            public SceneryObjectType ObjectType { get; internal set; }
            public string ModelRefName { get; internal set; }
            public int TotalMeshCount { get; internal set; }
        }
    }
}
