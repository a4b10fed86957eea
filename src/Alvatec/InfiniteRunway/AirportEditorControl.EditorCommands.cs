/*
 * Editor commands for the airport scenery editor, most of which act on the shared static
 * SceneryDataModel and the current selection in CurrentSelectionInfo. Path edits (straighten,
 * reverse, split) change node coordinates and then run UpdateObjectShape, RebuildObjectCenter and,
 * for straighten and reverse, Invalidate, so the drawn shape and its pick center follow the data.
 * Satellite imagery lives in three parallel lists on the model (tiles, bounds, paths):
 * LoadOverlayTilesSource refills them from a zip of KML overlays, and UpdateImageryOffset shifts
 * the bounds. Altitude reset works through a queue: ResetAltitude fills elevationQueryObjectIDs,
 * QueryNext keeps at most one planet elevation query open for the head, and CheckElevationQuery
 * polls it and moves on. Dispose detaches every handler hooked to long-lived singletons and clears
 * the static model, after which SetDirty does nothing.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using GeoJSON.Net.Feature;
using GeoJSON.Net.Geometry;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Input;
using Alvatec.InfiniteRunway.UI;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportEditorControl : Grid
    {

        /// <summary>
        /// Runs when the core pause state changes. While paused every popup is hidden. On resume,
        /// popups are shown again from the checked state of the CheckBox or JogControl in their
        /// Tag, and the loop stops at the first one that becomes visible. Popups after it keep
        /// their current visibility, so at most one popup is re-shown by this pass.
        /// </summary>
        private void Instance_Paused(object sender, EventArgs e)
        {
            for (int i = 0; i < this.popupControls.Count; i ++)
            {
                if (InfiniteRunwayCore.Instance.IsPaused)
                {
                    this.popupControls[i].Visibility = false;
                }
                else
                {
                    // A popup whose Tag is neither a CheckBox nor a JogControl stays hidden on
                    // resume.
                    var isVisible = false;
                    if (this.popupControls[i].Tag is CheckBox)
                    {
                        isVisible = (this.popupControls[i].Tag as CheckBox).Checked;
                    }
                    if (this.popupControls[i].Tag is JogControl)
                    {
                        isVisible = (this.popupControls[i].Tag as JogControl).Checked;
                    }
                    this.popupControls[i].Visibility = isVisible; ;

                    if (isVisible)
                    {
                        break;
                    }
                }
            }

            // Both facade panels are hidden on pause, but on resume only the assignment control
            // comes back, and only while the texturing button is checked. The facade editor stays
            // hidden.
            if (InfiniteRunwayCore.Instance.IsPaused)
            {
                if (this.facadeEditor != null)
                {
                    this.facadeEditor.Visibility = false;
                }
                if (this.facadeAssignmentControl != null)
                {
                    this.facadeAssignmentControl.Visibility = false;
                }
            }    
            else if (this.facadeAssignmentControl != null && this.texturingButton.Checked)
            {
                this.facadeAssignmentControl.Visibility = true;
            }
        }

        /// <summary>
        /// Moves every node strictly between two selected nodes of one path onto the straight line
        /// through those two nodes. The projection is done in world space, with all points placed
        /// at the airport elevation. Only the first and last selected indices matter: for
        /// PointIndices [5, 3, 2] the end nodes are 2 and 5, and nodes 3 and 4 are moved even
        /// though 3 was also selected.
        /// </summary>
        private void StraightenLine()
        {
            if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null && CurrentSelectionInfo.ObjectIDs.Length == 1 &&
                CurrentSelectionInfo.PointIndices != null && CurrentSelectionInfo.PointIndices.Length >= 2 && CurrentSelectionInfo.Type == SelectionType.Point)
            {
                var pathBasedItem = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) as PathBasedSceneryItem;

                if (pathBasedItem != null)
                {
                    // Min and max make the order of selection irrelevant, so selecting node 5
                    // before node 2 still gives the range 2 to 5.
                    var firstIndex = Math.Min(CurrentSelectionInfo.PointIndices[0], CurrentSelectionInfo.PointIndices[CurrentSelectionInfo.PointIndices.Length - 1]);
                    var secondIndex = Math.Max(CurrentSelectionInfo.PointIndices[0], CurrentSelectionInfo.PointIndices[CurrentSelectionInfo.PointIndices.Length - 1]);
                    var firstNode = pathBasedItem.Coordinates[firstIndex];
                    var secondNode = pathBasedItem.Coordinates[secondIndex];
                    // normal is only an out target; the surface normal is not used here.
                    Vector3D firstWorld = default(Vector3D), secondWorld = default(Vector3D), normal = default(Vector3D);

                    Geodesy.LatLonToWorld(Ellipsoid.Default, firstNode.Location.LatitudeRad, firstNode.Location.LongitudeRad, (double)SceneryDataModel.AirportProperties.Elevation, out firstWorld, out normal);
                    Geodesy.LatLonToWorld(Ellipsoid.Default, secondNode.Location.LatitudeRad, secondNode.Location.LongitudeRad, (double)SceneryDataModel.AirportProperties.Elevation, out secondWorld, out normal);

                    for (int i = firstIndex + 1; i < secondIndex; i++)
                    {
                        var currentNode = pathBasedItem.Coordinates[i];
                        Vector3D currentWorld = default(Vector3D), translatedWorld;

                        Geodesy.LatLonToWorld(Ellipsoid.Default, currentNode.Location.LatitudeRad, currentNode.Location.LongitudeRad, (double)SceneryDataModel.AirportProperties.Elevation, out currentWorld, out normal);
                        // The closest point on the line through the two end nodes is the node's
                        // new position. A node that already lies on that line keeps its place.
                        translatedWorld = MathUtils.ClosestPointOnLine(ref firstWorld, ref secondWorld, ref currentWorld);

                        double lat = 0, lon = 0, elev = 0;
                        // The elevation returned here is dropped, because only latitude and
                        // longitude are stored back into the node.
                        Geodesy.WorldToLatLon(Ellipsoid.Default, ref translatedWorld, out lat, out lon, out elev);
                        pathBasedItem.Coordinates[i].Location = Coordinate.FromRad(lat, lon);
                    }

                    // Shape, center and invalidation run once, after all nodes are moved, and in
                    // this order, as in the other path edits in this file.
                    SceneryUtils.UpdateObjectShape(pathBasedItem);
                    SceneryEditor.RebuildObjectCenter(pathBasedItem);
                    SceneryDataModel.Invalidate();
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then renames the selected taxi lines to "APRON". Objects of any
        /// other type in the selection are left as they are. Nothing changes on Cancel.
        /// </summary>
        private void SetAsApron()
        {
            ModalAlert.Show("RenleLix", "Rename all selected taxiway lines as APRON?", "OK", "Cancel", (result) =>
            {
                if (result == ModalAlert.ModalAlertResult.Ok)
                {
                    if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length > 0)
                    {
                        for (int i = 0; i < CurrentSelectionInfo.ObjectIDs.Length; i++)
                        {
                            var manager = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[i]);
                            if (manager.ObjectType == SceneryObjectType.TaxiLine)
                            {
                                manager.Name = "APRON";
                            }
                        }
                    }
                }
            });
        }

        private void CheckScenery()
        {
            SceneryCheck.Check(SceneryDataModel);
        }

        /// <summary>
        /// Toggles the clicked entry in the filter menu's selected set, so each click switches that
        /// filter on or off. The items list is rebuilt after every click.
        /// </summary>
        private void ItemsListFilterMenu_ItemClicked(object sender, EventArgs e)
        {
            if (this.itemsListFilterMenu.SelectedItems.Contains(sender))
            {
                this.itemsListFilterMenu.SelectedItems.Remove(sender);
            }    
            else
            {
                this.itemsListFilterMenu.SelectedItems.Add(sender);
            }
            this.UpdateItemsList();  
        }

        /// <summary>
        /// Reverses the node order of a single selected path item. The same shape, center and
        /// invalidate sequence then brings the rendered path in line with the new order.
        /// </summary>
        private void ReversePointsOrder()
        {
            if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null && CurrentSelectionInfo.ObjectIDs.Length == 1)
            {
                var pathBasedItem = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) as PathBasedSceneryItem;

                if (pathBasedItem != null)
                {
                    pathBasedItem.Coordinates.Reverse();
                    SceneryUtils.UpdateObjectShape(pathBasedItem);
                    SceneryEditor.RebuildObjectCenter(pathBasedItem);
                    SceneryDataModel.Invalidate();
                }
            }    
        }

        /// <summary>
        /// Splits one taxiway line at the single selected node. The node is kept in both halves, so
        /// the two lines still meet. With 6 nodes and pointIndex 2, the original keeps nodes 0 to 2
        /// and the new line gets copies of nodes 2 to 5 (an array of 6 - 2 = 4).
        /// </summary>
        private void SplitSelectedLine()
        {
            if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null && CurrentSelectionInfo.ObjectIDs.Length == 1 &&
                CurrentSelectionInfo.PointIndices != null && CurrentSelectionInfo.PointIndices.Length == 1 && CurrentSelectionInfo.Type == SelectionType.Point)
            {
                var taxiLine = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) as SceneryManagerTaxiwayLine;

                if (taxiLine != null)
                {
                    var pointIndex = CurrentSelectionInfo.PointIndices[0];

                    // The tail is built from new PathNode instances holding only the Location, so
                    // the new line gets none of the other node data.
                    var coords = new PathNode<Coordinate>[taxiLine.Coordinates.Count - pointIndex];

                    var j = 0;
                    for (int i = pointIndex; i < taxiLine.Coordinates.Count; i ++)
                    {
                        coords[j ++] = new PathNode<Coordinate> { Location = taxiLine.Coordinates[i].Location };
                    }

                    // Take(pointIndex + 1) keeps the node at the split point as the last node of
                    // the original line.
                    var updatedPointList = taxiLine.Coordinates.Take(pointIndex + 1).ToList();
                    taxiLine.Coordinates = updatedPointList;
                    SceneryUtils.UpdateObjectShape(taxiLine);
                    SceneryEditor.RebuildObjectCenter(taxiLine);

                    // The new line copies the name and paint type, but its lights are set to None
                    // and its usage to Unknown, not taken from the original. The new line then
                    // replaces the current selection.
                    var newID = SceneryDataModel.AddTaxiwayLine(coords.ToList(), taxiLine.Name, taxiLine.PaintLineType, TaxiwayLightType.None, Usage.Unknown);
                    var selectionInfo = new SelectionInfo { ObjectIDs = new int[] { newID }, Type = SelectionType.Object };
                    this.SelectItems(selectionInfo, AirportEditorControl.SelectionModifiers.Replace);

                    // The new line is looked up again by its ID so its shape and center can be
                    // built the same way as the shortened original.
                    taxiLine = SceneryDataModel.GetObjectInfo(newID) as SceneryManagerTaxiwayLine;
                    SceneryUtils.UpdateObjectShape(taxiLine);
                    SceneryEditor.RebuildObjectCenter(taxiLine);
                }
            }
        }

        /// <summary>
        /// Moves every satellite tile's bounds by the change since the last call, so the offset
        /// controls work as absolute values and each call applies only the difference. Example:
        /// lastLatOffsetValue 0 and latValue 2 give latChange -2, which is passed as the distance
        /// for the 180-degree (southward) step. X is longitude and Y is latitude, matching how
        /// LoadOverlayTilesSource builds the bounds.
        /// </summary>
        private void UpdateImageryOffset(float latValue, float lonValue)
        {
            var latChange = this.lastLatOffsetValue - latValue;
            var lonChange = lastLonOffsetValue - lonValue;

            for (int i = 0; i < SceneryDataModel.CurrentSatelliteTileBounds.Count; i++)
            {
                var bounds = SceneryDataModel.CurrentSatelliteTileBounds[i];
                var currentCoord = new Coordinate(bounds.X, bounds.Y);

                double lat1;
                double lon1;
                double lat;
                double lon;

                // The longitude comes from the 90-degree (eastward) step and the latitude from the
                // 180-degree (southward) step. Each step starts from the tile's original corner,
                // so the two shifts do not build on each other.
                Geodesy.Destination(currentCoord.LatitudeRad, currentCoord.LongitudeRad, lonChange, 90, out lat1, out lon1);
                Geodesy.Destination(currentCoord.LatitudeRad, currentCoord.LongitudeRad, latChange, 180, out lat, out lat1);
                bounds.X = MathHelperD.ToDegrees(lon1);
                bounds.Y = MathHelperD.ToDegrees(lat);
                SceneryDataModel.CurrentSatelliteTileBounds[i] = bounds;
            }

            // Saving the new values makes the next call measure its change from here. Calling
            // twice with the same values moves nothing the second time.
            this.lastLatOffsetValue = latValue;
            this.lastLonOffsetValue = lonValue;
            SceneryDataModel.Invalidate();
        }

        private async void LoadImageryPackage()
        { 
            Platform.OpenFilePickerAsync(new string[] { "application/*" }, "Select a .zip file");
        }

        /// <summary>
        /// Unpacks an imagery zip into a fixed temp folder and replaces the current satellite tiles
        /// with one tile per KML overlay found there. Any exception, such as a bad zip, missing KML
        /// elements or an unparsable number, is caught, and a generic alert is shown instead.
        /// </summary>
        public static void LoadOverlayTilesSource(string zipFilename)
        {
            try
            {
                var tempPath = System.IO.Path.Combine(FileSystem.GetTempFolder(), "if_zip_output");
                // Output from an earlier package is removed first, so files from that package
                // can't be picked up as tiles now.
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }

                var extractRoot = System.IO.Path.GetFullPath(tempPath);
                // The trailing separator makes the prefix test exact. Without it, a path inside a
                // sibling folder such as "if_zip_output2" would also start with the root.
                if (!extractRoot.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    extractRoot += System.IO.Path.DirectorySeparatorChar;
                }

                using (ZipArchive archive = ZipFile.OpenRead(zipFilename))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Entries with no bytes, such as folder entries, are skipped. Folders are
                        // created from each file's own path.
                        if (entry.Length > 0)
                        {
                            var extractPath = tempPath + System.IO.Path.DirectorySeparatorChar + entry.FullName;
                            extractPath = FileSystem.FixPathForPlatform(extractPath);
                            // GetFullPath resolves ".." segments in the entry name. An entry whose
                            // resolved path falls outside the extract root is skipped rather than
                            // written.
                            extractPath = System.IO.Path.GetFullPath(extractPath);
                            if (!extractPath.StartsWith(extractRoot, StringComparison.Ordinal))
                            {
                                continue;
                            }
                            FileSystem.CreateDirectory(System.IO.Path.GetDirectoryName(extractPath));
                            entry.ExtractToFile(extractPath, true);
                        }
                    }
                }

                // The old tiles are disposed before the three parallel lists are cleared together,
                // so they stay index-aligned and empty if no overlay is found below.
                foreach (var tile in SceneryDataModel.CurrentSatelliteTiles)
                {
                    tile.Dispose();
                }
                SceneryDataModel.CurrentSatelliteTiles.Clear();
                SceneryDataModel.CurrentSatelliteTileBounds.Clear();
                SceneryDataModel.CurrentSatelliteTilePaths.Clear();

                // Only KML files directly in the extract root are read; GetFiles is not asked to
                // search subfolders.
                var files = Directory.GetFiles(tempPath, "*.kml");
                foreach (var file in files)
                {
                    var root = XDocument.Load(file).Element("kml").Element("GroundOverlay").Element("LatLonBox");
                    var northValue = root.Element("north").Value;
                    var southValue = root.Element("south").Value;
                    var eastValue = root.Element("east").Value;
                    var westValue = root.Element("west").Value;
                    // Parsing with the invariant culture makes "47.5" read the same whatever the
                    // device's regional settings.
                    var south = double.Parse(southValue, CultureInfo.InvariantCulture);
                    var west = double.Parse(westValue, CultureInfo.InvariantCulture);
                    var north = double.Parse(northValue, CultureInfo.InvariantCulture);
                    var east = double.Parse(eastValue, CultureInfo.InvariantCulture);

                    // string.Replace changes every "kml" in the full path, not only the extension.
                    // So "/tmp/if_zip_output/tile1.kml" becomes ".../tile1.png", then ".jpg" is
                    // tried, then the bare name without ".kml".
                    var texturePath = file.Replace("kml", "png");

                    if (!FileSystem.FileExists(texturePath))
                    {
                        texturePath = file.Replace("kml", "jpg");
                    }

                    if (!FileSystem.FileExists(texturePath))
                    {
                        texturePath = file.Replace(".kml", string.Empty);
                    }

                    // A bounds entry and a path are added together only if the texture file
                    // exists, so the lists stay the same length.
                    if (FileSystem.FileExists(texturePath))
                    {
                        SceneryDataModel.CurrentSatelliteTileBounds.Add(RectangleD.FromMinMax(west, south, east, north));
                        SceneryDataModel.CurrentSatelliteTilePaths.Add(texturePath);
                        // The tile itself is added as a null entry, so the tiles list keeps the
                        // same length as the bounds and paths added with it.
                        SceneryDataModel.CurrentSatelliteTiles.Add(null);
                        SceneryEditor.ShowSatelliteBackground = true;
                        SceneryDataModel.Invalidate();
                    }
                }
            }
            catch (Exception ex)
            {
                ModalAlert.Show("Error loading the imagery package", HorizontalAlignment.Center);
            }         
        }

        /// <summary>
        /// Draws one row of an enum dropdown in the property grid. Rows alternate between two dark
        /// greys by index parity. LineType values also get a preview of their marking taken from
        /// the markings texture atlas, drawn on the right half of the row, and the title is
        /// narrowed to the left half.
        /// </summary>
        private void ObjectPropertyGrid_EnumContextMenuRenderingItem(ListBox list, RenderingContext context, object menuItem, Microsoft.Xna.Framework.Rectangle bounds, Microsoft.Xna.Framework.Color foreground, int rowIndex)
        {
            var value = (menuItem as ContextMenuItemEx).DataContext;
            
            var backgroundColor = rowIndex % 2 == 0 ? new Microsoft.Xna.Framework.Color(16, 16, 16) : new Microsoft.Xna.Framework.Color(32, 32, 32);

            context.DrawRectangle(new Microsoft.Xna.Framework.Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height), backgroundColor, Microsoft.Xna.Framework.Color.Black, 1, 0);
            context.DrawLine(new Vector2(bounds.X + 10, bounds.Y + bounds.Height), new Vector2(bounds.X + bounds.Width, bounds.Y + bounds.Height), Microsoft.Xna.Framework.Color.Gray, 1); // Bottom border
           
            var icoFont = UIUtils.GetFontForCurrentDpi("RenleLix", Theme.TextSizes.Large);

            // The buffer is a fifth of the row height on each side. Example: a 50-pixel row gives
            // buffer 10 and a 30-pixel square.
            var buffer = bounds.Height / 5;
            var imageSize = bounds.Height - (buffer * 2);
            var imagerect = new Microsoft.Xna.Framework.Rectangle(bounds.X + bounds.Width - imageSize, bounds.Y + buffer, imageSize, imageSize);

            var fontSize = UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Medium);

            RectangleD titleRect = new RectangleD(bounds.X + bounds.Height / 3, bounds.Y, bounds.Width, bounds.Height);

            if (value.GetType() == typeof(LineType))
            {
                var uvRect = TaxiwayBuilder.GetMarkingUV((LineType)value);

                var width = TaxiwayBuilder.markingsTextureAlbedo.Width;
                var height = TaxiwayBuilder.markingsTextureAlbedo.Height;

                // The UV rectangle is scaled to texture pixels, and only its left half of the
                // width is sampled. Example: uv X 0.25, width 0.125 on a 1024-wide texture gives x
                // 256 and width 128 / 2 = 64.
                var markingRect = new Microsoft.Xna.Framework.Rectangle((int)(uvRect.X * width), (int)(uvRect.Y * height), (int)(uvRect.Width * width) / 2, (int)(uvRect.Height * height));
                var imageRect = new Microsoft.Xna.Framework.Rectangle(bounds.X + bounds.Width / 2, bounds.Y, bounds.Width / 2, bounds.Height);
                // The preview is shrunk by a DPI-scaled 10 units on every side so it doesn't touch
                // the row edges.
                imageRect.Inflate(-UIUtils.ScaleForCurrentDPI(10), -UIUtils.ScaleForCurrentDPI(10));

                context.DrawImage(TaxiwayBuilder.markingsTextureAlbedo, imageRect, markingRect, Microsoft.Xna.Framework.Color.White);

                titleRect = new RectangleD(bounds.X + bounds.Height / 3, bounds.Y, (bounds.Width / 2 - bounds.Height / 3), bounds.Height);
            }

            // The title defaults to the enum value's name. If LineType has a member with that name
            // carrying a PropertyGridAttribute, that attribute's Name is shown instead.
            var title = value.ToString();
            Type enumType = typeof (LineType);
            MemberInfo[] memInfo = enumType.GetMember(value.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo.FirstOrDefault(m => m.DeclaringType == enumType).GetCustomAttributes(typeof(PropertyGridAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    title = ((PropertyGridAttribute)attrs[0]).Name;
                }
            }

            context.DrawString(title, (float)titleRect.X, (float)titleRect.Y, (float)titleRect.Width, (float)titleRect.Height, fontSize,
                Microsoft.Xna.Framework.Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }

        /// <summary>
        /// Disables both right-hand panels while a long action runs. EndAsyncAction turns them back
        /// on, so the two calls must be paired.
        /// </summary>
        private void StartAsyncAction()
        {
            this.rightSection.Enabled = false;
            this.rightSideControls.Enabled = false;
        }

        private void EndAsyncAction()
        {
            this.rightSection.Enabled = true;
            this.rightSideControls.Enabled = true;
        }

        /// <summary>
        /// Builds the taxiway layout on a thread-pool task. The graph is hidden during the build
        /// and shown again only when the build finishes without an exception. The finally block
        /// clears BuildingTaxiwayGraph whatever the outcome, so a failed build still ends the busy
        /// state.
        /// </summary>
        private void BuildTaxiwayGraphAsync()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    this.BuildingTaxiwayGraph = true;
                    SceneryEditor.ShowTaxiwayGraph = false;
                    SceneryDataModel.BuildTaxiwayLayout();
                    SceneryEditor.ShowTaxiwayGraph = true;
                }
                catch (Exception ex)
                {                  
                }
                finally
                {
                    this.BuildingTaxiwayGraph = false;
                }
            });
        }

        /// <summary>
        /// Same pattern as the graph build. Start locations are hidden while CheckTaxiwayGraph runs
        /// on a background task and shown again only on success. CheckingTaxiwayNetwork is cleared
        /// in finally.
        /// </summary>
        private void CheckTaxiwayGraphAsync()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    this.CheckingTaxiwayNetwork = true;
                    SceneryEditor.ShowStartLocations = false;
                    SceneryDataModel.CheckTaxiwayGraph();
                    SceneryEditor.ShowStartLocations = true;
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    this.CheckingTaxiwayNetwork = false;
                }
            });
        }

        /// <summary>
        /// Copies each start location from the loaded airport's definition into the scenery model.
        /// The second string argument is passed as an empty string and the last argument as null.
        /// </summary>
        private void ImportStartLocations()
        {
            var airport = SceneryDataModel.Airport;

            for (int i = 0; i < airport.Definition.StartLocations.Count; i++)
            {
                var startLocation = airport.Definition.StartLocations[i];
                SceneryDataModel.AddStartLocation(startLocation.Location.Latitude, startLocation.Location.Longitude, startLocation.Name, string.Empty, startLocation.OperationType,
                    startLocation.Orientation, startLocation.Size, startLocation.StartType, startLocation.EquipmentTypes, null);
            }                       
        }

        private async void ImportGeojsonFile(SceneryObjectType forceObjectType)
        {
            Platform.OpenFilePickerAsync(new string[] { "application/*" }, "Select a .geojson file");
        }

        private async void ImportKMLFile(SceneryObjectType forceObjectType)
        {
            Platform.OpenFilePickerAsync(new string[] { "application/*" }, "Select a .geojson file");
        }

        /// <summary>
        /// Marks the model as changed for both auto-save and the normal modified check. When no
        /// model is loaded, as after Dispose, the call does nothing.
        /// </summary>
        internal static void SetDirty()
        {
            if (SceneryDataModel != null)
            {
                SceneryDataModel.AutoSaveModified = true;
                SceneryDataModel.Modified = true;
            }
        }

        /// <summary>
        /// Deletes the selected model bundle after confirmation, then refreshes the list. The
        /// selected item is read again inside the callback, so the bundle deleted is whichever one
        /// is selected when OK is pressed.
        /// </summary>
        private void DeleteBundle()
        {
            if (this.modelsFlowControl.SelectedItem is ModelBundle)
            {
                ModalAlert.Show("Scenery Editor", "Delete Bundle?", "OK", "Cancel", (result) =>
                {
                    if (result == ModalAlert.ModalAlertResult.Ok)
                    {
                        ModelBankManager.DeleteBundle(this.modelsFlowControl.SelectedItem as ModelBundle);
                        this.RefreshModelList();
                    }
                });
            }
        }

        /// <summary>
        /// Sets each selected object's altitude from what stands at its location. If another item
        /// shares the spot, the altitude becomes the highest roof base among procedural buildings
        /// there. Example: altitude 10, height 12, roof depth 3 gives 19. Neighbours that are not
        /// procedural buildings count as found but add nothing, so with only such neighbours the
        /// altitude becomes 0.
        /// </summary>
        private void ResetAltitude()
        {
            if (CurrentSelectionInfo != null)
            {
                bool scheduleAsyncForTerrain = false;
                // found is reset for each selected object, so only objects without a neighbour
                // are queued for a terrain query.
                bool found = false;
                for (int i = 0; i < CurrentSelectionInfo.ObjectIDs.Length; i++)
                {
                    found = false;
                    var objectID = CurrentSelectionInfo.ObjectIDs[i];
                    var selectedObject = SceneryDataModel.GetObjectInfo(objectID);

                    if (selectedObject != null)
                    {
                        // The lookup includes the object itself, so it is skipped by ID below. If
                        // nothing else is at the spot, found stays false and the object is sent to
                        // the terrain query.
                        var savedItems = SceneryEditor.GetItemsAtLocation(selectedObject.latitude, selectedObject.longitude);

                        if (savedItems.Length > 0)
                        {
                            double maxElevation = 0.0;
                            for (int z = 0; z < savedItems.Length; z++)
                            {
                                if (savedItems[z] != objectID)
                                {
                                    var neighborObject = SceneryDataModel.GetObjectInfo(savedItems[z]);

                                    if (neighborObject is SceneryManagerProceduralBuildingItem)
                                    {
                                        var neighborProceduralObject = neighborObject as SceneryManagerProceduralBuildingItem;
                                        maxElevation = Math.Max(neighborObject.Altitude + neighborProceduralObject.Height - neighborProceduralObject.RoofDepth, maxElevation);
                                    }

                                    found = true;
                                }
                            }

                            if (found)
                            {
                                selectedObject.Altitude = (float)maxElevation;
                            }

                            // Model items only need their transform rebuilt. Any other type sets
                            // scheduleAsyncForTerrain, so buildings are invalidated once after the
                            // loop rather than once per object.
                            if (selectedObject is SceneryManagerModelItem)
                            {
                                SceneryEditor.CurrentAirport.sceneryDataModel.UpdateTransform(selectedObject.ID);
                            }
                            else
                            {
                                scheduleAsyncForTerrain = true;
                            }
                        }
                    }

                    // An ID whose object no longer exists is also queued; CheckElevationQuery
                    // drops such entries when it reaches them.
                    if (!found)
                    {
                        this.elevationQueryObjectIDs.Add(objectID);
                    }
                }

                // Every selected ID without a neighbour has been queued. QueryNext tears down
                // any pending query and starts one for the head of the queue.
                if (this.elevationQueryObjectIDs.Count > 0)
                {
                    this.QueryNext();
                }

                if (scheduleAsyncForTerrain)
                {
                    InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                }
            }
        }

        /// <summary>
        /// Keeps at most one elevation query open. Any existing query is destroyed before a new one
        /// is made for the head of the queue, and the handle is set to null once the queue is
        /// empty, which stops CheckElevationQuery from doing anything.
        /// </summary>
        private void QueryNext()
        {
            var planet = InfiniteRunwayGame.Instance.Services.GetService<Planet>();
            if (this.elevationQuery != null)
            {
                planet.DestroyElevationQuery(this.elevationQuery.Value);
            }

            if (this.elevationQueryObjectIDs.Count > 0)
            {
                this.elevationQuery = planet.CreateElevationQuery();
            }
            else
            {
                this.elevationQuery = null;
            }
        }

        /// <summary>
        /// Polls the open elevation query for the object at the head of the queue. When
        /// QueryElevation returns false the entry stays, so the next call tries again. On success
        /// the altitude is stored, the entry is removed and the next query is started, which works
        /// through the queue one object per successful poll.
        /// </summary>
        public void CheckElevationQuery()
        {
            if (this.elevationQuery != null)
            {
                var manager = SceneryDataModel.GetObjectInfo(elevationQueryObjectIDs[0]);

                // An object deleted while queued is dropped, and the queue moves on without
                // querying it.
                if (manager == null)
                {
                    elevationQueryObjectIDs.RemoveAt(0);
                    QueryNext();
                    return;
                }

                var planet = InfiniteRunwayGame.Instance.Services.GetService<Planet>();
                
                float elevation = 0.0f;
                // The model keeps degrees while the planet query takes radians, hence the
                // conversions.
                if (planet.QueryElevation(this.elevationQuery.Value, MathHelperD.ToRadians(manager.latitude), MathHelperD.ToRadians(manager.longitude), ref elevation))
                {
                    manager.Altitude = elevation;

                    if (manager is SceneryManagerModelItem)
                    {
                        SceneryEditor.CurrentAirport.sceneryDataModel.UpdateTransform(manager.ID);
                    }
                    else
                    {
                        InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                    }

                    elevationQueryObjectIDs.RemoveAt(0);
                    QueryNext();
                }
            }
        }

        /// <summary>
        /// Teardown for the editor control. Clearing the static model makes later SetDirty calls do
        /// nothing. Unhooking from the JoystickPanningArea and core singletons stops them from
        /// calling into a disposed control. The editor command delegates are nulled so those
        /// commands no longer run this editor's code.
        /// </summary>
        public override void Dispose()
        {
            AirportEditorControl.SceneryDataModel = null;

            // The custom display multiplier is reset to 0 when the editor closes.
            DisplayInformation.CustomMultiplier = 0;
            JoystickPanningArea.Instance.FingerReleased -= this.Instance_FingerReleased;
            JoystickPanningArea.Instance.FingerPressed -= this.Instance_FingerPressed;
            JoystickPanningArea.Instance.JoystickPanningAreaFingerMoved -= this.Instance_FingerMoved;
            JoystickPanningArea.Instance.LongPress -= this.Instance_LongPress;

            InfiniteRunwayCore.Instance.Paused -= this.Instance_Paused;
            if (facadeSelectionMenu != null)
            {          
                this.facadeSelectionMenu.ItemClicked -= this.FacadeSelectionMenu_ItemClicked;
                this.facadeSelectionMenu.Dispose();
            }
            if (this.facadeAssignmentControl != null)
            {
                this.facadeAssignmentControl.Dispose();
            }
            if (this.facadeEditor != null) 
            {
                this.facadeEditor.Dispose();
            }
            if (this.itemsListFilterMenu != null)
            {
                this.itemsListFilterMenu.ItemClicked -= this.ItemsListFilterMenu_ItemClicked;
                this.itemsListFilterMenu.Dispose();
            }
            if (this.selectionMenu != null)
            {
                this.selectionMenu.ItemClicked -= this.SelectionMenu_ItemClicked;
                this.selectionMenu.RenderingItem -= this.SelectionMenu_RenderingItem;
                this.selectionMenu.Dispose();
            }
            // The models flow control is only unhooked here, not disposed.
            if (this.modelsFlowControl != null)
            {
                this.modelsFlowControl.SelectedItemChanged -= this.ModelsFlowControl_SelectedIndexChanged;
            }

            InfiniteRunwayGame.Instance.CommandManager.EditorSelectMode.Executing = null;
            InfiniteRunwayGame.Instance.CommandManager.EditorTranslateMode.Executing = null;
            InfiniteRunwayGame.Instance.CommandManager.EditorDeleteSelection.Executing = null;

            base.Dispose();
        }

        /// <summary>
        /// Writes the selected bundle as JSON to "tmp.bundle" in a new GUID-named temp folder and
        /// hands it to the platform share sheet. The fresh folder for each share keeps one share's
        /// file from overwriting another's.
        /// </summary>
        private void ShareSelectedBundle()
        {
            if (this.modelsFlowControl.SelectedItem is ModelBundle)
            {
                var bundle = (this.modelsFlowControl.SelectedItem as ModelBundle);
                var destPath = FileSystem.GetTempFolder() + Guid.NewGuid().ToString();

                if (!FileSystem.DirectoryExists(destPath))
                {
                    FileSystem.CreateDirectory(destPath);
                }

                var output = Path.Combine(destPath, Path.GetFileName("tmp.bundle"));            
                Serializer.SerializeJsonToFile<ModelBundle>(output, bundle);
                Platform.ShareFileAsync(output, "application/json");
            }    
        }

        /// <summary>
        /// Switches between building texturing and normal mode, syncs the texturing button to the
        /// result, then opens the facade assignment control.
        /// </summary>
        private void ToggleTexturingMode()
        {
            if (SceneryEditor.CurrentMode == EditorMode.BuildingTexturing)
            {
                SceneryEditor.CurrentMode = EditorMode.Normal;
            }
            else
            {
                SceneryEditor.CurrentMode = EditorMode.BuildingTexturing;
            }

            this.texturingButton.Checked = SceneryEditor.CurrentMode == EditorMode.BuildingTexturing;

            this.OpenFacadeAssignmentControl();
        }

        /// <summary>
        /// Resets the editor to normal selection and clears the selection first, then enters
        /// taxiway shape editing in add mode. An empty taxiway line is created and selected, named
        /// "APRON" for the APRON line type and "A" otherwise, with no lights and the given usage.
        /// </summary>
        private void EnterTaxiCreationMode(LineType lineType, Usage usage = Usage.Aircraft)
        {
            SceneryEditor.ShapeEditingMode = ShapeEditingMode.None;
            SceneryEditor.CurrentMode = EditorMode.Normal;
            SceneryEditor.ShapeModifierMode = ShapeModifierMode.Selection;
            this.ClearSelection();

            SceneryEditor.ShapeEditingMode = ShapeEditingMode.Taxiway;
            SceneryEditor.CurrentMode = EditorMode.ShapeEditing;
            SceneryEditor.ShapeModifierMode = ShapeModifierMode.Add;
            this.cursorAction = CursorAction.Manipulate;

            if (this.editorModeButton != null)
            {
                // The mode was just set to ShapeEditing, so this comparison leaves the button
                // unchecked.
                this.editorModeButton.Checked = SceneryEditor.CurrentMode == EditorMode.BuildingTexturing;
            }

            var nodes = new List<PathNode<Coordinate>>();
            var objectID = SceneryDataModel.AddTaxiwayLine(nodes, lineType == LineType.APRON ? "APRON" : "A", lineType, TaxiwayLightType.None, usage);
            var selectionInfo = new SelectionInfo { ObjectIDs = new int[] { objectID }, Type = SelectionType.Object };
            this.SelectItems(selectionInfo, AirportEditorControl.SelectionModifiers.Replace);
        }

        /// <summary>
        /// Sets holeStart when the first selected object exists and switches to pavement add mode.
        /// Unlike the creation modes, this keeps the current selection and creates no new object.
        /// With no selection nothing changes.
        /// </summary>
        private void EnterPavementHoleMode()
        {
            if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null && CurrentSelectionInfo.ObjectIDs.Length >= 1)
            {
                var manager = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]);
                if (manager != null)
                {
                    holeStart = true;
                }
                SceneryEditor.ShapeEditingMode = ShapeEditingMode.Pavement;
                SceneryEditor.CurrentMode = EditorMode.ShapeEditing;
                SceneryEditor.ShapeModifierMode = ShapeModifierMode.Add;
            }
        }

        /// <summary>
        /// Clears the selection, enters pavement add mode and creates an empty hard-surface
        /// pavement named "new pavement", then selects it so it is the current object.
        /// </summary>
        private void EnterPavementCreationMode()
        {
            this.ClearSelection();

            SceneryEditor.ShapeEditingMode = ShapeEditingMode.Pavement;
            SceneryEditor.CurrentMode = EditorMode.ShapeEditing;
            SceneryEditor.ShapeModifierMode = ShapeModifierMode.Add;
            this.cursorAction = CursorAction.Manipulate;

            if (this.editorModeButton != null)
            {
                this.editorModeButton.Checked = SceneryEditor.CurrentMode == EditorMode.BuildingTexturing;
            }

            var nodes = new List<PathNode<Coordinate>>();
            var objectID = SceneryDataModel.AddPavement("new pavement", nodes, SurfaceType.Hard, 0);
            var selectionInfo = new SelectionInfo { ObjectIDs = new int[] { objectID }, Type = SelectionType.Object };
            this.SelectItems(selectionInfo, AirportEditorControl.SelectionModifiers.Replace);
        }

        /// <summary>
        /// Clears the selection, enters building add mode and creates an empty polygon building
        /// with the "Generic Building 01" facade at the airport elevation, converted from feet to
        /// meters, then selects it.
        /// </summary>
        private void EnterBuildingCreationMode()
        {
            this.ClearSelection();

            SceneryEditor.ShapeEditingMode = ShapeEditingMode.Building;
            SceneryEditor.CurrentMode = EditorMode.ShapeEditing;
            SceneryEditor.ShapeModifierMode = ShapeModifierMode.Add;
            this.cursorAction = CursorAction.Manipulate;

            if (this.editorModeButton != null)
            {
                this.editorModeButton.Checked = SceneryEditor.CurrentMode == EditorMode.BuildingTexturing;
            }

            var nodes = new List<PathNode<Coordinate>>();
            var properties = new RenleLixGeojsonProperties { Facade = "Generic Building 01", ObjectType = SceneryObjectType.PolygonBasedBuilding };
            OSMLoadStatus status = OSMLoadStatus.OK;
            var objectID = SceneryDataModel.AddSceneryObject(nodes, FlightSimUtils.ConvertFeetToMeters(this.CurrentAirport.ElevationInFeet), "new building", 10.0f, properties, -1, null, ref status);
            var selectionInfo = new SelectionInfo { ObjectIDs = new int[] { objectID }, Type = SelectionType.Object };
            this.SelectItems(selectionInfo, AirportEditorControl.SelectionModifiers.Replace);
        }

        /// <summary>
        /// Toggles between shape editing and normal mode. Leaving resets the shape editing and
        /// modifier modes. Entering only sets the selection modifier, so any ShapeEditingMode set
        /// earlier is kept.
        /// </summary>
        private void ToggleEditorMode()
        {
            if (SceneryEditor.CurrentMode == EditorMode.ShapeEditing)
            {
                SceneryEditor.CurrentMode = EditorMode.Normal;
                SceneryEditor.ShapeEditingMode = ShapeEditingMode.None;
                SceneryEditor.ShapeModifierMode = ShapeModifierMode.Selection;
            }
            else
            {
                SceneryEditor.CurrentMode = EditorMode.ShapeEditing;
                SceneryEditor.ShapeModifierMode = ShapeModifierMode.Selection;
                this.cursorAction = CursorAction.Manipulate;
            }

            if (this.editorModeButton != null)
            {
                this.editorModeButton.Checked = SceneryEditor.CurrentMode == EditorMode.BuildingTexturing;
            }
        }

        /// <summary>
        /// Shows the newly selected model bundle or model in the property grid, replacing whatever
        /// it showed before.
        /// </summary>
        private void ModelsFlowControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.objectPropertyGrid != null)
            {
                this.objectPropertyGrid.SelectedObjects = new object[] { this.modelsFlowControl.SelectedItem };
            }
        }
    }
}
