/*
 * Gives the airport editor its clipboard, deletion, saving, object placement, popup and dialog
 * setup, and its own 2D drawing. Copy keeps only object IDs in clipboardItem. Paste later looks
 * each ID up in SceneryDataModel and rebuilds the object around the current cursor location
 * through the data model's Add methods. Both AddObject and the procedural-building branch of Paste
 * write the shared currentlyEditedObjectID and replace the selection. Deletions go through action
 * objects, and point deletions are pushed onto UndoRedoStack. Render draws the scenery view, the
 * ruler and a dashed rectangle-selection overlay before the base grid draws its children on top.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Alvatec.InfiniteRunway
{
    public partial class AirportEditorControl : Grid
    {
        /// <summary>
        /// Tells SelectItems how a new selection combines with the current one; every call in this
        /// part of the class passes Replace.
        /// </summary>
        public enum SelectionModifiers
        {
            Clear,
            Replace,
            Add,
            Remove
        }

        /// <summary>
        /// Builds a hidden popup of 8 columns by 3 rows of control cells and registers it in
        /// popupControls. Its top-left corner sits at the bottom-right corner of parentButton, 4
        /// DPI-scaled pixels lower. MaxBounds confines it to the area right of the button, out to
        /// the page width and down to this editor's bottom edge. The group string serves as both
        /// the root path and the path shown at first.
        /// </summary>
        public ContainerPopupControl CreatePopupPage(string group, string uiName, UIControl parentButton = null)
        {
            int itemCount = 8;
            int width = controlsWidth * itemCount;
            int height = controlsHeight * 3;
            var container = new ContainerPopupControl(new Rectangle(parentButton.TransformedBounds.Right, parentButton.TransformedBounds.Bottom + UIUtils.ScaleForCurrentDPI(4), width, height), controlsWidth, controlsHeight, buttonMargin);
            container.Visibility = false;
            popupControls.Add(container);
            container.HeaderText.Append(uiName);
            container.MaxBounds = new Rectangle(parentButton.TransformedBounds.Right + (int)buttonMargin.Right, 0, WindowContainer.Instance.CurrentPage.Bounds.Width, TransformedBounds.Bottom);
            container.RootPath = group;
            container.ShowPath(group);
            container.PopoutAlignment = ContainerPopupControl.PopoutAlignmentType.Right;
            return container;
        }

        /// <summary>
        /// Draws one row of the current-items list, where each item is a boxed scenery object ID.
        /// Rows are left blank while no data model is bound or when the ID has no object info.
        /// </summary>
        private void CurrentItemsListbox_RenderingItem(ListBox list, RenderingContext context, object item, Rectangle bounds, Color foreground, int rowIndex)
        {
            if (SceneryDataModel == null)
                return;

            var obj = SceneryDataModel.GetObjectInfo((int)item);
            if (obj != null)
            {
                int smallFont = UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Small);
                int tinyFont = UIUtils.GetFontForCurrentDpi("SegoeWP", Theme.TextSizes.Tiny);

                // The shared stringBuilder is reused for every row and for the render overlay, so
                // it has to be cleared before each use.
                stringBuilder.Clear();
                stringBuilder.AppendFormat("[{0}]: {1}", obj.ID, string.IsNullOrEmpty(obj.Name) ? "Unknown" : obj.Name);

                context.DrawString(stringBuilder, bounds.X, bounds.Y, bounds.Width, bounds.Height, smallFont, foreground, TextFormatFlags.Left | TextFormatFlags.WordEllipsis | TextFormatFlags.VerticalCenter);

                // Frozen objects get a glyph drawn right-aligned on top of the same row bounds as
                // the text.
                if (obj.Frozen)
                {
                    context.DrawString("\uE854", bounds.X, bounds.Y, bounds.Width, bounds.Height, glyphFont, foreground, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
                }
            }
        }

        /// <summary>
        /// Recreates every clipboard object around the cursor. It takes the mean latitude and
        /// longitude of the originals as their center and keeps each object's offset from that
        /// center. For example, originals at latitudes 10 and 12 give a center of 11. With the
        /// cursor at latitude 50, the copies land at 49 and 51, so the group keeps its layout.
        /// </summary>
        private void Paste()
        {
            // With nothing copied there is no center to average, so the method does nothing.
            if (clipboardItem.Length == 0)
                return;

            double origLat = 0;
            double origLong = 0;
            // First pass: it sums the anchor positions of every object that still exists.
            // Path-based items also add their anchor here, even though the second pass offsets
            // each of their nodes separately.
            for (int i = 0; i < clipboardItem.Length; i++)
            {
                var origItemID = clipboardItem[i];
                var obj = SceneryDataModel.GetObjectInfo(origItemID);
                if (obj != null)
                {
                    origLat += obj.latitude;
                    origLong += obj.longitude;
                }
            }

            double origCenterLat = origLat / clipboardItem.Length;
            double origCenterLong = origLong / clipboardItem.Length;

            var newSelection = new List<int>();

            // Second pass: each item type is rebuilt with its own Add call. IDs of successful
            // copies are gathered into newSelection so they can all be selected together at the
            // end.
            for (int i = 0; i < clipboardItem.Length; i++)
            {
                var origItemID = clipboardItem[i];
                var obj = SceneryDataModel.GetObjectInfo(origItemID);
                var modelObj = obj as SceneryManagerModelItem;

                if (modelObj != null)
                {
                    // Difference from original center to model center.
                    var origDiffLat = origCenterLat - obj.latitude;
                    var origDiffLong = origCenterLong - obj.longitude;

                    // The cursor minus the offset (center minus original) equals the cursor plus
                    // (original minus center), which moves the object by the same amount as the
                    // center.
                    var newLat = SceneryEditor.CursorLocation.Latitude - origDiffLat;
                    var newLong = SceneryEditor.CursorLocation.Longitude - origDiffLong;

                    string name = obj.Name;
                    // A name that already ends in "Copy" keeps it, so copying a copy does not
                    // stack the suffix.
                    if (!obj.Name.EndsWith("Copy"))
                    {
                        name = obj.Name + "Copy";
                    }

                    // AddObject also replaces the selection with this single object each time; the
                    // final SelectItems call after the loop overrides that.
                    var newObjectID = AddObject(modelObj.ModelName, newLat, newLong, obj.Altitude, modelObj.Orientation, name);
                    if (newObjectID != -1)
                        newSelection.Add(newObjectID);

                    // A failed add returns -1, and looking that up yields no model item, so the
                    // animation and scale copying below is skipped.
                    var newObj = SceneryDataModel.GetObjectInfo(newObjectID) as SceneryManagerModelItem;
                    if (newObj != null && modelObj.Animations != null)
                    {
                        // Builds a new array with one new AnimationState per source entry, filled
                        // field by field from the source's index, name and percentage.
                        newObj.Animations = new AnimationState[modelObj.Animations.Length];
                        for (int animIndex = 0; animIndex < modelObj.Animations.Length; animIndex++)
                        {
                            newObj.Animations[animIndex] = new AnimationState
                            {
                                AnimationIndex = modelObj.Animations[animIndex].AnimationIndex,
                                Name = modelObj.Animations[animIndex].Name,
                                Percentage = modelObj.Animations[animIndex].Percentage
                            };
                        }
                    }
                    if (newObj != null)
                        newObj.Scale = modelObj.Scale;
                }
                else if (obj is SceneryManagerProceduralBuildingItem)
                {
                    var buildingObj = obj as SceneryManagerProceduralBuildingItem;
                    List<PathNode<Coordinate>> proceduralBuildingCoordinates = new List<PathNode<Coordinate>>();

                    // Each outline node is shifted by its own offset from the shared center, which
                    // preserves the building's shape and its position within the group.
                    for (int bi = 0; bi < buildingObj.Coordinates.Count; bi++)
                    {
                        var origNode = buildingObj.Coordinates[bi];
                        var origDiffLatOrig = origCenterLat - origNode.Location.Latitude;
                        var origDiffLong = origCenterLong - origNode.Location.Longitude;

                        var newLat = SceneryEditor.CursorLocation.Latitude - origDiffLatOrig;
                        var newLong = SceneryEditor.CursorLocation.Longitude - origDiffLong;

                        var newNode = new PathNode<Coordinate>
                        {
                            Location = new Coordinate(newLong, newLat),
                            NodeType = origNode.NodeType
                        };
                        proceduralBuildingCoordinates.Add(newNode);
                    }

                    OSMLoadStatus proceduralBuildingAddStatus = OSMLoadStatus.OK;
                    // The building name always gets "Copy" appended, without the ends-with check
                    // used for models. The result is stored in currentlyEditedObjectID and then
                    // selected on its own.
                    currentlyEditedObjectID = SceneryDataModel.AddSceneryObject(proceduralBuildingCoordinates, (float)buildingObj.Altitude, buildingObj.Height, buildingObj.Name + "Copy", buildingObj.FacadeDefinition.RefName, -1, ref proceduralBuildingAddStatus, true);
                    var selectionInfo = new SelectionInfo();
                    selectionInfo.ObjectIDs = new int[] { currentlyEditedObjectID };
                    selectionInfo.Type = SelectionType.Object;
                    SelectItems(selectionInfo, SelectionModifiers.Replace);

                    var newObj = SceneryDataModel.GetObjectInfo(currentlyEditedObjectID) as SceneryManagerProceduralBuildingItem;
                    if (newObj != null)
                    {
                        // Facade definition and roof settings are copied onto the new item after
                        // it is added. Only the definition's RefName is passed to AddSceneryObject
                        // itself.
                        newObj.FacadeDefinition = buildingObj.FacadeDefinition;

                        // The facade assignments are rebuilt entry by entry. When the source has
                        // none, the copy gets an empty array rather than null.
                        List<FacadeAssignmentItem> newFacadeAssignments = new List<FacadeAssignmentItem>();
                        if (buildingObj.FacadeAssignmemts != null)
                        {
                            for (int fi = 0; fi < buildingObj.FacadeAssignmemts.Length; fi++)
                            {
                                var fa = buildingObj.FacadeAssignmemts[fi];
                                newFacadeAssignments.Add(new FacadeAssignmentItem
                                {
                                    FacadeIndex = fa.FacadeIndex,
                                    Length = fa.Length,
                                    StartIndex = fa.StartIndex
                                });
                            }
                        }

                        newObj.FacadeAssignmemts = newFacadeAssignments.ToArray();
                        newObj.RoofDepth = buildingObj.RoofDepth;
                        newObj.RoofOrientation = buildingObj.RoofOrientation;
                        newSelection.Add(currentlyEditedObjectID);
                    }
                }
                else if (obj is SceneryManagerTaxiwayLine)
                {
                    var taxiwayObj = obj as SceneryManagerTaxiwayLine;
                    List<PathNode<Coordinate>> taxiwayCoordinates = new List<PathNode<Coordinate>>();

                    // The taxiway line nodes are moved the same way as the building nodes; each
                    // keeps its NodeType.
                    for (int bi = 0; bi < taxiwayObj.Coordinates.Count; bi++)
                    {
                        var origNode = taxiwayObj.Coordinates[bi];
                        var origDiffLatOrig = origCenterLat - origNode.Location.Latitude;
                        var origDiffLong = origCenterLong - origNode.Location.Longitude;

                        var newLat = SceneryEditor.CursorLocation.Latitude - origDiffLatOrig;
                        var newLong = SceneryEditor.CursorLocation.Longitude - origDiffLong;

                        var newNode = new PathNode<Coordinate>
                        {
                            Location = new Coordinate(newLong, newLat),
                            NodeType = origNode.NodeType
                        };
                        taxiwayCoordinates.Add(newNode);
                    }

                    // The paint line, lights, usage, direction and category all carry over from
                    // the source line.
                    int newTaxiwayID = SceneryDataModel.AddTaxiwayLine(taxiwayCoordinates, taxiwayObj.Name + "Copy", taxiwayObj.PaintLineType, taxiwayObj.LightsType, taxiwayObj.Usage, taxiwayObj.Direction, taxiwayObj.Category, -1, false);
                    newSelection.Add(newTaxiwayID);
                }
                else if (obj is SceneryManagerPavementItem)
                {
                    var taxiObj = obj as SceneryManagerPavementItem;

                    List<PathNode<Coordinate>> taxiwayCoordinates = new List<PathNode<Coordinate>>();

                    // The pavement outline is offset node by node around the shared center, as for
                    // buildings.
                    for (int bi = 0; bi < taxiObj.Coordinates.Count; bi++)
                    {
                        var origNode = taxiObj.Coordinates[bi];
                        var origDiffLatOrig = origCenterLat - origNode.Location.Latitude;
                        var origDiffLong = origCenterLong - origNode.Location.Longitude;

                        var newLat = SceneryEditor.CursorLocation.Latitude - origDiffLatOrig;
                        var newLong = SceneryEditor.CursorLocation.Longitude - origDiffLong;

                        var newNode = new PathNode<Coordinate>
                        {
                            Location = new Coordinate(newLong, newLat),
                            NodeType = origNode.NodeType
                        };
                        taxiwayCoordinates.Add(newNode);
                    }

                    int newPavementID = SceneryDataModel.AddPavement(taxiObj.Name + "Copy", taxiwayCoordinates, taxiObj.SurfaceType, taxiObj.TextureGrainOrientation);
                    newSelection.Add(newPavementID);
                }
                else if (obj is SceneryManagerStartLocation)
                {
                    var gateObj = obj as SceneryManagerStartLocation;

                    // Difference from original center to model center.
                    var origDiffLat = origCenterLat - obj.latitude;
                    var origDiffLong = origCenterLong - obj.longitude;

                    var newLat = SceneryEditor.CursorLocation.Latitude - origDiffLat;
                    var newLong = SceneryEditor.CursorLocation.Longitude - origDiffLong;

                    string name = obj.Name;
                    if (!obj.Name.EndsWith("Copy"))
                    {
                        name = obj.Name + " Copy";
                    }

                    // The stops are rebuilt with new GateStop objects and new Types arrays, filled
                    // element by element.
                    var newStops = new GateStop[gateObj.Stops.Length];
                    for (int stopIndex = 0; stopIndex < gateObj.Stops.Length; stopIndex++)
                    {
                        var curr = gateObj.Stops[stopIndex];
                        var newStop = new GateStop {
                            Offset = curr.Offset,                            
                        };
                        newStop.Types = new string[curr.Types.Length];
                        for (int typeIndex = 0; typeIndex < curr.Types.Length; typeIndex++)
                        {
                            newStop.Types[typeIndex] = curr.Types[typeIndex];
                        }

                        newStops[stopIndex] = newStop;
                    }
                    // The source's EquipmentTypes value is handed to the new start location as is,
                    // along with an empty string argument.
                    var startLocationID = SceneryDataModel.AddStartLocation(newLat, newLong, name, String.Empty, gateObj.OperationType, gateObj.Orientation, gateObj.Size, gateObj.StartType, gateObj.EquipmentTypes, newStops);
                    newSelection.Add(startLocationID);
                }

                // Building data is invalidated once for every clipboard item processed, whatever
                // its type.
                InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
            }

            // Convert to selection items.
            SelectItems(new SelectionInfo { ObjectIDs = newSelection.ToArray(), Type = SelectionType.Object }, SelectionModifiers.Replace);
        }

        /// <summary>
        /// Remembers the IDs of the current selection. Paste looks these IDs up when it runs, so it
        /// copies the objects as they are at paste time; IDs whose objects are gone by then resolve
        /// to null and are skipped.
        /// </summary>
        private void Copy()
        {
            clipboardItem = CurrentSelectionInfo.ObjectIDs;
        }

        /// <summary>
        /// Shows the file manager as a half-size dialog centered on the page, adding it to the
        /// page's UI only once. ICAO and UpdateList are applied before the data model is handed
        /// over; RefreshList runs after.
        /// </summary>
        private void OpenFileManager()
        {
            fileManager.ICAO = CurrentAirport.ICAO;
            fileManager.UpdateList();

            if (!WindowContainer.Instance.CurrentPage.UIManager.Children.Contains(fileManager))
                WindowContainer.Instance.CurrentPage.UIManager.AddChild(fileManager);

            int width = WindowContainer.Instance.CurrentPage.Bounds.Width / 2;
            int height = WindowContainer.Instance.CurrentPage.Bounds.Height / 2;
            fileManager.Bounds = new Rectangle((WindowContainer.Instance.CurrentPage.Bounds.Width - width) / 2, (WindowContainer.Instance.CurrentPage.Bounds.Height - height) / 2, width, height);
            fileManager.Visibility = true;

            fileManager.SceneryDataModel = SceneryDataModel;

            fileManager.RefreshList();
        }

        /// <summary>
        /// Creates the statistics control on first use and keeps it for later calls. Each time it
        /// is shown at half this editor's width and height, centered horizontally and anchored to
        /// the bottom edge.
        /// </summary>
        private void OpenSceneryStatsControl()
        {
            if (statisticsControl == null)
            {
                statisticsControl = new SceneryStatisticsControl(this);
                statisticsControl.Visibility = false;
            }

            if (!WindowContainer.Instance.CurrentPage.UIManager.Children.Contains(statisticsControl))
                WindowContainer.Instance.CurrentPage.UIManager.AddChild(statisticsControl);

            int width = TransformedBounds.Width / 2;
            int height = TransformedBounds.Height / 2;
            statisticsControl.Bounds = new Rectangle((TransformedBounds.Width - width) / 2, TransformedBounds.Height - height, width, height);
            statisticsControl.Visibility = true;
        }

        /// <summary>
        /// Saves the airport under a lock on this control. An autosave (tempFile true) writes to a
        /// new timestamped file and clears only AutoSaveModified. A regular save writes to the
        /// database keyed by ICAO, clears Modified and records LastSaveTime.
        /// </summary>
        private void SaveFile(bool tempFile)
        {
            lock (this)
            {
                var saveMode = AirportPackageDataModel.AirportFileSource.Database;
                if (tempFile)
                {
                    var saveTime = DateTime.Now;

                    saveMode = AirportPackageDataModel.AirportFileSource.FileSystem;
                    // The ".geojson" extension is swapped for "_autosave_" plus a year-month-day -
                    // hour-minute-second stamp. The "#00" format pads each field to at least two
                    // digits, so every autosave gets its own file name.
                    var modifiedFile = FileSystem.FixPathForPlatform(Path.Combine(FileSystem.ContentRoot, $"Content/Airport Autosaves/{SceneryDataModel.AirportProperties.ICAO}.geojson"));
                    var suffix = $"{saveTime.Year:#00}-{saveTime.Month:#00}-{saveTime.Day:#00} - {saveTime.Hour:#00}-{saveTime.Minute:#00}-{saveTime.Second:#00}";
                    modifiedFile = modifiedFile.Replace(".geojson", "_autosave_" + suffix + ".geojson");
                    SceneryDataModel.AutoSaveModified = false;
                    SceneryDataModel.SaveJson(modifiedFile, null, saveMode);
                }
                else
                {
                    // This is not a temp save.
                    LastSaveTime = DateTime.Now;
                    SceneryDataModel.Modified = false;
                    SceneryDataModel.SaveJson(SceneryDataModel.AirportProperties.ICAO, null, saveMode);
                }

                // The button shows "Saved!" and then switches back to "Save" through a deferred
                // dispatcher call given the value 1000.
                if (saveFileButton != null)
                {
                    saveFileButton.Text = "Saved!";
                    Dispatcher.BeginInvoke(() =>
                    {
                        saveFileButton.Text = "Save";
                    }, 1000);
                }
            }
        }


        /// <summary>
        /// Passes the given object snapshots straight to the data model's RestoreObject.
        /// </summary>
        internal static void RestoreObjects(object[] objects)
        {
            SceneryDataModel.RestoreObject(objects);
        }

        /// <summary>
        /// Deletes what is selected. Whole objects are deleted after a Yes/No confirmation.
        /// Selected points of a path-based object are deleted at once and pushed onto the undo
        /// stack.
        /// </summary>
        private void Delete()
        {
            if (CurrentSelectionInfo == null)
                return;

            if (CurrentSelectionInfo.ObjectIDs == null || CurrentSelectionInfo.ObjectIDs.Length == 0)
                return;

            if (CurrentSelectionInfo.Type == SelectionType.Object)
            {
                var ids = CurrentSelectionInfo.ObjectIDs;
                if (SceneryDataModel == null)
                    return;

                if (ids.Length == 0)
                    return;

                // The dialog names the object and its ID when exactly one object is selected;
                // otherwise it shows only the count.
                string description = string.Format("Delete {0} items", ids.Length);
                if (ids.Length == 1)
                {
                    var firstObj = SceneryDataModel.GetObjectInfo(ids[0]);
                    if (firstObj != null)
                    {
                        description = string.Format("Delete {0} ({1})", firstObj.Name, ids[0]);
                    }
                }

                // The deletion runs in the callback, and only for Button1 ("Yes"). The ids array
                // was captured before the dialog opened, so later changes to the selection do not
                // affect it.
                ModalAlert.Show("RenleLix", description, "Yes", "No", (res) =>
                {
                    if (res == ModalAlert.ModalAlertResult.Button1)
                    {
                        var action = new DeleteObjectAction
                        {
                            IDs = ids
                        };
                        action.Execute();
                        InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                    }
                });

            }
            else if (CurrentSelectionInfo.Type == SelectionType.Point)
            {
                Analytics.TrackEvent("Delete point", null);

                // Point selections are resolved against only the first object ID.
                var buildingObj = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]);
                PathBasedSceneryItem pathBased = buildingObj as PathBasedSceneryItem;
                SceneryManagerProceduralBuildingItem buildingItem = buildingObj as SceneryManagerProceduralBuildingItem;

                if (CurrentSelectionInfo.PointIndices.Length > 0)
                {
                    if (buildingItem != null)
                    {
                        // Buildings must keep at least three outline points. For example, deleting
                        // 3 of 5 points would leave 2, so the deletion is refused with a message.
                        if (pathBased.Coordinates.Count - CurrentSelectionInfo.PointIndices.Length < 3)
                        {
                            ModalAlert.Show("RenleLix", "Cannot delete the selection. Buildings need at least 3 points. Update selection to leave at least 3 points in the shape.");
                            return;
                        }
                    }

                    // The building's facade assignments are passed along with the points, or null
                    // for other path-based items.
                    currentAction = new DeletePointAction(CurrentSelectionInfo.ObjectIDs, CurrentSelectionInfo.PointIndices, pathBased.Coordinates, buildingItem?.FacadeAssignmemts);
                    currentAction.Execute();
                    UndoRedoStack.Push(currentAction);

                    // The object's shape is rebuilt after the points are removed, and building
                    // data is invalidated.
                    SceneryUtils.UpdateObjectShape(pathBased);
               
                    InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
                }
            }
        }

        /// <summary>
        /// Deletes every listed ID that still has object info and skips the rest; building data is
        /// invalidated once for each ID.
        /// </summary>
        public static void DeleteObjects(int[] ids)
        {
            foreach (var objId in ids)
            {
                var objInfo = SceneryDataModel.GetObjectInfo(objId);
                if (objInfo != null)
                    SceneryDataModel.DeleteObject(objId);

                InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
            }
        }

        /// <summary>
        /// Adds a model with scale 1 and selects it in place of the current selection. On failure
        /// the data model returns -1; the method then shows an error and passes -1 on.
        /// currentlyEditedObjectID holds the result in both cases.
        /// </summary>
        public int AddObject(string modelPath, double latitude, double longitude, double altitude, double orientation, string name, RenleLixGeojsonProperties properties = null)
        {
            currentlyEditedObjectID = SceneryDataModel.AddObject(modelPath, latitude, longitude, (float)altitude, orientation, 1, name, properties);
            if (currentlyEditedObjectID == -1)
            {
                ModalAlert.Show("Error adding object.", HorizontalAlignment.Center);
            }
            else
            {
                var selectionInfo = new SelectionInfo();
                selectionInfo.ObjectIDs = new int[] { currentlyEditedObjectID };
                selectionInfo.Type = SelectionType.Object;
                SelectItems(selectionInfo, SelectionModifiers.Replace);
            }
            return currentlyEditedObjectID;

        }

        public override void Render(RenderingContext context)
        {
            // The data model is bound lazily, on the first frame in which the scenery editor has a
            // current airport.
            if (SceneryDataModel == null && SceneryEditor.CurrentAirport != null)
            {
                SceneryDataModel = SceneryEditor.CurrentAirport.sceneryDataModel;
            }

            int font = UIUtils.GetFont("Consolas", Theme.TextSizes.Normal);

            // The active gizmo is given the current cursor action before the 2D scene is drawn.
            if (SceneryEditor.CurrentGizmo != null)
            {
                SceneryEditor.CurrentGizmo.CursorAction = cursorAction;
            }

            SceneryEditor.Render2D(context);
            DrawRuler(context);

            // While a rectangle drag is pending, a rounded label is drawn above the rectangle,
            // centered on its left edge, and the rectangle itself is outlined with dashed lines.
            if (selectionRectanglePending)
            {
                // Draw a graphical outline of where we are mousing.

                int hintFont = UIUtils.GetFontForCurrentDpi("Consolas", Theme.TextSizes.Small);
                stringBuilder.Clear();
                stringBuilder.Append("Rectangle Selection");
                Vector2 stringSize = context.MeasureString(hintFont, stringBuilder);
                int margin = UIUtils.ScaleForCurrentDPI(10);

                Rectangle stringRec = new Rectangle((int)(SelectionRectangle.X - stringSize.X / 2f - margin), (int)((SelectionRectangle.Y - stringSize.Y) - margin * 2), (int)stringSize.X + margin * 2, (int)stringSize.Y + margin);
                context.DrawRectangle(stringRec, new Color(Color.Black, 0.5f), Color.White, 1, 5);
                context.DrawString(stringBuilder, stringRec.X, stringRec.Y, stringRec.Width, stringRec.Height, hintFont, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

                // The clip is widened by 2 scaled pixels on each side, so the outline strokes on
                // the edges are not cut off. The clip also contains any dash that runs past a
                // corner. Pop must follow PushClip to restore the clip.
                Rectangle SelectionRectangleInflated = SelectionRectangle;
                SelectionRectangleInflated.Inflate(UIUtils.ScaleForCurrentDPI(2), UIUtils.ScaleForCurrentDPI(2));

                context.PushClip(SelectionRectangleInflated);

                DrawDashedLine(context, new Vector2(SelectionRectangle.X, SelectionRectangle.Y), new Vector2(SelectionRectangle.Right, SelectionRectangle.Y), UIUtils.ScaleForCurrentDPI(4f), UIUtils.ScaleForCurrentDPI(4f));
                DrawDashedLine(context, new Vector2(SelectionRectangle.Right, SelectionRectangle.Y), new Vector2(SelectionRectangle.Right, SelectionRectangle.Bottom), UIUtils.ScaleForCurrentDPI(4f), UIUtils.ScaleForCurrentDPI(4f));
                DrawDashedLine(context, new Vector2(SelectionRectangle.Right, SelectionRectangle.Bottom), new Vector2(SelectionRectangle.X, SelectionRectangle.Bottom), UIUtils.ScaleForCurrentDPI(4f), UIUtils.ScaleForCurrentDPI(4f));
                DrawDashedLine(context, new Vector2(SelectionRectangle.X, SelectionRectangle.Bottom), new Vector2(SelectionRectangle.X, SelectionRectangle.Y), UIUtils.ScaleForCurrentDPI(4f), UIUtils.ScaleForCurrentDPI(4f));

                context.Pop();
            }
            base.Render(context);
        }

        /// <summary>
        /// Draws alternating dashes and gaps, each of one scaled length d. totalDist counts only
        /// the dashes, so stopping at half the length makes the dashes and gaps together span the
        /// whole segment. For example, with length 100 and d 10, dashes run over 0-10, 20-30,
        /// 40-50, 60-70 and 80-90.
        /// </summary>
        private void DrawDashedLine(RenderingContext rc, Vector2 start, Vector2 end, float v1, float v2)
        {
            Vector2 diff = end - start;
            float length = diff.Length();
            diff.Normalize();

            int dashCount = UIUtils.ScaleForCurrentDPI(10);

            rc.BeginPath();
            float totalDist = 0;
            Vector2 prev = start;
            while (totalDist < length / 2)
            {
                Vector2 next = prev + diff * dashCount;
                totalDist += dashCount;
                rc.MoveTo(prev.X, prev.Y);
                rc.LineTo(next.X, next.Y);
                prev = next + diff * dashCount;
            }
            // The same path is stroked twice, first wide in black and then narrower in white,
            // which leaves a white line with a dark outline.
            rc.Stroke(Color.Black, UIUtils.ScaleForCurrentDPI(3));
            rc.Stroke(Color.White, UIUtils.ScaleForCurrentDPI(2));
            rc.ClosePath(false);
        }

        /// <summary>
        /// Data-contract type holding a named camera pose: a translation and a rotation, kept both
        /// as four separate components and as a QuaternionD.
        /// </summary>
        [DataContract]
        class ScreenshotPreset
        {
            [DataMember]
            public double QuatX { get; internal set; }
            [DataMember]
            public double QuatY { get; internal set; }
            [DataMember]
            public double QuatZ { get; internal set; }
            [DataMember]
            public double QuatW { get; internal set; }
            [DataMember]
            public Vector3D Translation { get; internal set; }
            [DataMember]
            public QuaternionD Quaternion { get; internal set; }
            [DataMember]
            public string Name { get; internal set; }
        }

        /// <summary>
        /// Predicate that matches a preset whose Name equals the reference name of the current
        /// model.
        /// </summary>
        private bool MatchesCurrentModel(ScreenshotPreset x)
        {
            return x.Name == currentModelInfo.ModelRefName;
        }
    }
}
