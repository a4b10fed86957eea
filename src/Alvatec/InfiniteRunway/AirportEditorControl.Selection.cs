/*
 * Keeps the airport editor's selection and its per-frame tool state in step with the scenery
 * model. SelectItems merges each request into CurrentSelectionInfo, which holds object IDs plus
 * point or segment indices. It then passes the result to SceneryEditor, the items list box and the
 * property grid. The list box handler feeds list clicks back into SelectItems, with
 * ignoreSelectedItemChange stopping the two from re-entering each other. Each frame, Update reads
 * CurrentSelectionInfo and the editor mode to enable and check the toolbar buttons, refresh the
 * item list, zoom the camera and run autosave. Point insertion, bundle placement and property
 * edits change the model and then mark the document dirty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Color = Microsoft.Xna.Framework.Color;
using Newtonsoft.Json;
using JsonConverter = System.Text.Json.Serialization.JsonConverter;
using System.IO.Compression;
using System.Net.Http;

namespace Alvatec.InfiniteRunway
{
	public partial class AirportEditorControl : Grid
	{
		/// <summary>
		/// Applies a selection request to CurrentSelectionInfo. Object requests rebuild the ID
		/// list, while Point and Segment requests edit the indices of the current selection in
		/// place. Point and Segment requests do nothing when nothing is selected yet.
		/// </summary>
		public void SelectItems(SelectionInfo newSelectionInfo, SelectionModifiers modifier = SelectionModifiers.Replace)
		{
			// An empty or null request clears the selection under Replace, but is ignored under
			// Add and Remove, so a click on empty space while a modifier is held keeps the current
			// selection.
			if (newSelectionInfo == null || newSelectionInfo.ObjectIDs == null || newSelectionInfo.ObjectIDs.Length == 0)
			{
				if (modifier != SelectionModifiers.Add && modifier != SelectionModifiers.Remove)
				{
					ClearSelection();
				}
			}
			else
			{
				if (newSelectionInfo.Type == SelectionType.Object)
				{
					if (modifier == SelectionModifiers.Replace)
					{
						ClearSelection();
					}

					// Starts from the IDs that are still current. Replace overwrites this list
					// below, so only Add and Remove use it.
					List<int> selectedIDs = new List<int>();
					if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null)
					{
						selectedIDs = CurrentSelectionInfo.ObjectIDs.ToList();
					}

					if (newSelectionInfo.ObjectIDs.Length != 0)
					{
						if (modifier == SelectionModifiers.Replace)
						{
							selectedIDs = newSelectionInfo.ObjectIDs.ToList();
						}
						else if (modifier == SelectionModifiers.Add)
						{
							// A single-ID Add of an already selected object works as a toggle. For
							// example, with [3, 5] selected, adding [5] first gives [3, 5, 5],
							// then removes every 5 to leave [3]. A multi-ID Add never toggles and
							// can leave duplicate IDs.
							bool isSpecificCase = false;
							if (newSelectionInfo.ObjectIDs.Length == 1 && selectedIDs.Contains(newSelectionInfo.ObjectIDs[0]))
							{
								isSpecificCase = true;
							}

							selectedIDs.AddRange(newSelectionInfo.ObjectIDs);

							if (isSpecificCase)
							{
								// Stepping i back after RemoveAt re-checks the element that
								// shifted into slot i, so adjacent duplicates are all removed.
								for (int i = 0; i < selectedIDs.Count; i++)
								{
									if (newSelectionInfo.ObjectIDs[0] == selectedIDs[i])
									{
										selectedIDs.RemoveAt(i);
										i--;
									}
								}
							}
						}
						else
						{
							// Remove keeps only the current IDs that are not in the request, for
							// example [3, 5, 7] minus [5] gives [3, 7].
							for (int i = 0; i < selectedIDs.Count; i++)
							{
								if (newSelectionInfo.ObjectIDs.Contains(selectedIDs[i]))
								{
									selectedIDs.RemoveAt(i);
									i--;
								}
							}
						}

						// A new SelectionInfo is built, so the point and segment indices come from
						// the request, not from the previous selection.
						CurrentSelectionInfo = new SelectionInfo()
						{
							ObjectIDs = selectedIDs.ToArray(),
							PointIndices = newSelectionInfo.PointIndices,
							Type = newSelectionInfo.Type,
							SegmentIndices = newSelectionInfo.SegmentIndices?.ToArray()
						};

						// When the result is empty, CurrentSelectionInfo is still replaced, but
						// the editor, list box and property grid are left as they were.
						if (selectedIDs.Count == 0)
						{
							return;
						}

						SceneryEditor.AddObjectSelection(CurrentSelectionInfo);
						// The flag makes CurrentItemsListbox_SelectedIndexChanged return at once,
						// so setting the list box selection here does not call SelectItems again.
						ignoreSelectedItemChange = true;
						// Only the first selected ID is highlighted in the list box.
						currentItemsListbox.SelectedItem = CurrentSelectionInfo.ObjectIDs[0];
						ignoreSelectedItemChange = false;
						if (newSelectionInfo.Type == SelectionType.Point)
						{
							PathBasedSceneryItem itemInfo = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) as PathBasedSceneryItem;
							if (newSelectionInfo.PointIndices.Length != 0)
							{
								PathNode<Coordinate> pathNode = itemInfo.Coordinates[newSelectionInfo.PointIndices[0]];
								objectPropertyGrid.SelectedObjects = new object[1] { pathNode };
								return;
							}
						}
						else
						{
							// The property grid gets one info object per selected ID, in selection
							// order, so a multi-selection can be edited together.
							object[] infos = new object[CurrentSelectionInfo.ObjectIDs.Length];
							for (int i = 0; i < CurrentSelectionInfo.ObjectIDs.Length; i++)
							{
								infos[i] = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[i]);
							}

							objectPropertyGrid.SelectedObjects = infos;
						}
					}
				}
				else if (newSelectionInfo.Type == SelectionType.Point && CurrentSelectionInfo != null)
				{
					// Point indices refer to the path of the first selected object. Add appends
					// without removing duplicates, and Remove keeps the current indices that are
					// not in the request.
					List<int> selectedIndices = new List<int>();
					if (modifier == SelectionModifiers.Replace)
					{
						selectedIndices = newSelectionInfo.PointIndices.ToList();
					}
					else if (modifier == SelectionModifiers.Add)
					{
						selectedIndices = CurrentSelectionInfo.PointIndices?.ToList() ?? new List<int>();
						selectedIndices.AddRange(newSelectionInfo.PointIndices);
					}
					else
					{
						for (int i = 0; i < CurrentSelectionInfo.PointIndices.Length; i++)
						{
							if (!newSelectionInfo.PointIndices.Contains(CurrentSelectionInfo.PointIndices[i]))
							{
								selectedIndices.Add(CurrentSelectionInfo.PointIndices[i]);
							}
						}
					}

					// Moves the gizmo onto the first resulting point, for example onto
					// Coordinates[4] when the indices become [4, 9]. With no points left the gizmo
					// stays where it is.
					PathBasedSceneryItem itemInfo1 = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) as PathBasedSceneryItem;
					if (itemInfo1 != null && selectedIndices.Count != 0)
					{
						PathNode<Coordinate> node = itemInfo1.Coordinates[selectedIndices[0]];
						SceneryEditor.CurrentGizmo.Latitude = node.Location.Latitude;
						SceneryEditor.CurrentGizmo.Longitude = node.Location.Longitude;
					}

					// Updates the existing SelectionInfo in place, so holders of that instance see
					// the new indices.
					CurrentSelectionInfo.PointIndices = selectedIndices.ToArray();
				}
				else if (newSelectionInfo.Type == SelectionType.Segment && CurrentSelectionInfo != null)
				{
					// Same merge rules as for points. Remove with no current segments gives an
					// empty list.
					List<int> selectedSegments = new List<int>();
					if (modifier == SelectionModifiers.Replace)
					{
						selectedSegments = newSelectionInfo.SegmentIndices.ToList();
					}
					else if (modifier == SelectionModifiers.Add)
					{
						selectedSegments = CurrentSelectionInfo.SegmentIndices?.ToList() ?? new List<int>();
						selectedSegments.AddRange(newSelectionInfo.SegmentIndices);
					}
					else if (CurrentSelectionInfo.SegmentIndices != null)
					{
						for (int i = 0; i < CurrentSelectionInfo.SegmentIndices.Length; i++)
						{
							if (!newSelectionInfo.SegmentIndices.Contains(CurrentSelectionInfo.SegmentIndices[i]))
							{
								selectedSegments.Add(CurrentSelectionInfo.SegmentIndices[i]);
							}
						}
					}

					CurrentSelectionInfo.SegmentIndices = selectedSegments.ToArray();
				}
			}
		}

		/// <summary>
		/// Runs once per frame. cursorAction is reset to Manipulate first, so selectObjectButton is
		/// only checked if something later in this frame changes it.
		/// </summary>
		public override void Update(float p)
		{
			cursorAction = CursorAction.Manipulate;
			// Autosave is paused while the file manager is open, and the same condition disables
			// the editor panels further down.
			EnableAutoSave = !fileManager.Visibility;

			// Are we in the correct state and have a loaded model for updates?
			if (Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.GameState == GameState.Playing && SceneryEditor.CurrentAirport != null && SceneryDataModel != null)
			{
				// Everything in this block needs an airport and a data model, and it is skipped
				// outside the Playing state.
				CheckElevationQuery();
				SceneryEditor.Update(p);

				if (lockSelectedButton != null)
				{
					if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length != 0)
					{
						lockSelectedButton.Enabled = true;
						unlockSelectedButton.Enabled = true;
					}
					else
					{
						lockSelectedButton.Enabled = false;
						unlockSelectedButton.Enabled = false;
					}
				}

				// Update the items list when the object count changes
				if (SceneryDataModel != null && SceneryDataModel.Objects != null && lastItemsCount != SceneryDataModel.Objects.Count)
				{
					// The list is rebuilt through the dispatcher rather than inline.
					// lastItemsCount only changes inside UpdateItemsList, so each frame before
					// that call runs queues another one.
					Dispatcher.BeginInvoke(() =>
					{
						UpdateItemsList();
					}, 500);
				}

				if (shareSelectedBundleButton != null)
				{
					if (modelsFlowControl.SelectedItem != null && modelsFlowControl.SelectedItem is ModelBundle)
					{
						shareSelectedBundleButton.Enabled = true;
					}
					else
					{
						shareSelectedBundleButton.Enabled = false;
					}
				}

				if (saveBundleButton != null)
				{
					saveBundleButton.Enabled = false;
					if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length > 1)
					{
						saveBundleButton.Enabled = true;
					}
				}

				if (deleteBundleButton != null)
				{
					if (modelsFlowControl.SelectedItem is ModelBundle)
					{
						deleteBundleButton.Enabled = true;
					}
					else
					{
						deleteBundleButton.Enabled = false;
					}
				}

				if (shapeEditingModeButton != null)
				{
					shapeEditingModeButton.Enabled = SceneryEditor.CurrentMode == EditorMode.ShapeEditing;

					if (SceneryEditor.ShapeModifierMode == ShapeModifierMode.Add)
					{
						shapeEditingModeButton.Text = "Addding Point";
					}
					else
					{
						shapeEditingModeButton.Text = "Selecting Points";
					}
				}

				// The four z-order buttons are only available for a single path-based item, and
				// moveToBottomButton's existence stands in for all four.
				if (moveToBottomButton != null)
				{
					moveTopButton.Enabled = false;
					moveUpButton.Enabled = false;
					moveDownButton.Enabled = false;
					moveToBottomButton.Enabled = false;
					if (CurrentSelectionInfo != null &&
						CurrentSelectionInfo.ObjectIDs.Length == 1 &&
							SceneryEditor.CurrentAirport.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) is PathBasedSceneryItem)
					{
						moveTopButton.Enabled = true;
						moveUpButton.Enabled = true;
						moveDownButton.Enabled = true;
						moveToBottomButton.Enabled = true;
					}
				}

				if (autoTextureOrientationButton != null)
				{
					autoTextureOrientationButton.Enabled = false;
					if (CurrentSelectionInfo != null)
					{
						autoTextureOrientationButton.Enabled = true;
					}
				}

				// This block can enable splitLineButton for a taxi line, but the splitLineButton
				// block below runs later and sets its final state.
				if (createPavementHoleButton != null)
				{
					createPavementHoleButton.Enabled = false;
					splitLineButton.Enabled = false;
					if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length == 1 &&
						SceneryEditor.CurrentMode == EditorMode.ShapeEditing)
					{
						SceneryManagerItemBase info = SceneryEditor.CurrentAirport.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]);
						if (info != null)
						{
							if (info.ObjectType == SceneryObjectType.Pavement)
							{
								createPavementHoleButton.Enabled = true;
							}
							else if (info.ObjectType == SceneryObjectType.TaxiLine)
							{
								splitLineButton.Enabled = true;
							}
						}
					}
				}

				if (editorModeButton != null)
				{
					editorModeButton.Enabled = false;
					if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null &&
						CurrentSelectionInfo.ObjectIDs.Length == 1 &&
						SceneryEditor.CurrentAirport.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) is PathBasedSceneryItem)
					{
						editorModeButton.Enabled = true;
					}
				}

				if (splitLineButton != null)
				{
					splitLineButton.Enabled = false;
					// Splitting needs exactly one object with exactly one point selected in point
					// mode.
					if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null &&
						CurrentSelectionInfo.ObjectIDs.Length == 1 &&
						CurrentSelectionInfo.PointIndices != null &&
						CurrentSelectionInfo.PointIndices.Length == 1 &&
						CurrentSelectionInfo.Type == SelectionType.Point)
					{
						splitLineButton.Enabled = true;
					}
				}

				if (straightenLineButton != null)
				{
					straightenLineButton.Enabled = false;
					// Straightening needs at least two selected points on one object, for example
					// indices [2, 5].
					if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null &&
						CurrentSelectionInfo.ObjectIDs.Length == 1 &&
						CurrentSelectionInfo.PointIndices != null && CurrentSelectionInfo.PointIndices.Length >= 2 &&
						CurrentSelectionInfo.Type == SelectionType.Point)
					{
						straightenLineButton.Enabled = true;
					}
				}

				if (resetAltitudeButton != null)
				{
					resetAltitudeButton.Enabled = CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null;
				}

				if (snapPointsButton != null)
				{
					snapPointsButton.Enabled = SceneryEditor.CurrentMode == EditorMode.ShapeEditing;
					snapPointsButton.Checked = SceneryEditor.SnappingMode == SnappingMode.Snap;
				}



				if (reversePointsButton != null)
				{
					reversePointsButton.Enabled = false;
					if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length == 1
						&& SceneryEditor.CurrentMode == EditorMode.ShapeEditing &&
						SceneryEditor.CurrentAirport.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) != null)
					{
						reversePointsButton.Enabled = true;
					}
				}


				if (texturingButton != null)
				{
					if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length == 1)
					{
						var info = SceneryEditor.CurrentAirport.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]);
						// Texturing is only offered for procedural buildings and pavements, and
						// its checked state follows the BuildingTexturing mode whatever is
						// selected.
						if (info is SceneryManagerProceduralBuildingItem || info is SceneryManagerPavementItem)
						{
							texturingButton.Enabled = true;
						}
						else
						{
							texturingButton.Enabled = false;
						}
					}
					else
					{
						texturingButton.Enabled = false;
					}

					texturingButton.Checked = SceneryEditor.CurrentMode == EditorMode.BuildingTexturing;
				}

				if (editorModeButton != null)
				{
					editorModeButton.Checked = SceneryEditor.CurrentMode == EditorMode.ShapeEditing;
				}

				propertiesTabControl.Enabled = !fileManager.Visibility;
				rightSideControls.Enabled = !fileManager.Visibility;
				leftSideControls.Enabled = !fileManager.Visibility;
				JoystickPanningArea.Instance.Enabled = !fileManager.Visibility;

				stringBuilder.Clear();
				stringBuilder.AppendFormat("Scenery Package State: {0}\n", ModelBankManager.State);

				if (pasteButton != null)
				{
					// Paste depends only on whether the internal clipboard string holds anything.
					pasteButton.Enabled = clipboardItem.Length > 0;
				}

				if (copyButton != null)
				{
					copyButton.Enabled = CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs != null && CurrentSelectionInfo.ObjectIDs.Length > 0;
				}

				addObjectButton.Enabled = modelsFlowControl.SelectedItem != null;
				deleteObjectButton.Enabled = false;

				// deleteObjectButton is enabled here, so its state is only updated when
				// insertPointButton exists. Point and Object selections allow deletion, and only
				// Point selections allow insertion.
				if (CurrentSelectionInfo != null)
				{
					if (insertPointButton != null)
					{
						if (CurrentSelectionInfo.Type == SelectionType.Point)
						{
							insertPointButton.Enabled = true;

							deleteObjectButton.Enabled = true;
						}
						else if (CurrentSelectionInfo.Type == SelectionType.Object)
						{
							deleteObjectButton.Enabled = true;
						}
					}
				}

				ProcessMouseWheel(p);

				selectObjectButton.Checked = cursorAction == CursorAction.Select;
				translateObjectButton.Checked = cursorAction == CursorAction.Manipulate;

				// Saves at most once every 60 seconds. The stopwatch restarts only after a save,
				// so if nothing changed at the 60 s mark, the save happens on the first frame
				// after the model is next modified.
				const int autoSaveSeconds = 60;
				if (EnableAutoSave && stopwatch != null)
				{
					if (stopwatch.Elapsed.TotalSeconds > autoSaveSeconds)
					{
						if (SceneryDataModel != null && SceneryDataModel.AutoSaveModified)
						{
							SaveFile(true);
							stopwatch.Restart();
						}
					}
				}


				if (showBuildingsButton != null)
				{
					showBuildingsButton.Checked = SceneryEditor.ShowBuildings;
					showModelsButton.Checked = SceneryEditor.ShowModels;
					showTaxiwaysButton.Checked = SceneryEditor.ShowTaxiwayLines;
					showRunwaysButton.Checked = SceneryEditor.ShowRunways;
					showTaxiwayNetworkButton.Checked = SceneryEditor.ShowTaxiwayGraph;
					showStartLocationsButton.Checked = SceneryEditor.ShowStartLocations;
					// Pavements count as shown in any ShowMode other than Off.
					showPavementsButton.Checked = SceneryEditor.ShowPavements != SceneryEditor.ShowMode.Off;
					showSatelliteButton.Checked = SceneryEditor.ShowSatelliteBackground;
				}


				base.Update(p);
			}

			// Screenshot mode is updated even when the editor state checks above fail.
			UpdateScreenshotMode(p);
		}


		/// <summary>
		/// Rebuilds the list box contents from a snapshot of the model's object IDs, leaving out
		/// missing items and items marked SkipSaving.
		/// </summary>
		void UpdateItemsList()
		{
			List<int> objects = new List<int>();
			foreach (int ID in SceneryDataModel.Objects.ToList())
			{
				SceneryManagerItemBase item = SceneryDataModel.GetObjectInfo(ID);
				if (item != null && !item.SkipSaving)
				{
					objects.Add(ID);
				}
			}

			// Filter tags are matched against ObjectType names. Adding the "Frozen" tag further
			// limits the type matches to frozen items, so the tags {"Pavement", "Frozen"} list
			// only frozen pavements.
			List<object> selectedTags = itemsListFilterMenu.SelectedItems;
			if (selectedTags.Count != 0)
			{
				List<int> selectedObjects = objects.ToList();
				objects.Clear();
				bool hasFrozen = selectedTags.Contains("Frozen");
				foreach (int objectID in selectedObjects)
				{
					SceneryManagerItemBase info = SceneryDataModel.GetObjectInfo(objectID);
					if (selectedTags.Contains(info.ObjectType.ToString()))
					{
						bool include = false;
						if (hasFrozen)
						{
							if (info.Frozen)
							{
								include = true;
							}
						}
						else
						{
							include = true;
						}

						if (include)
						{
							objects.Add(objectID);
						}
					}
				}
			}

			currentItemsListbox.ItemsSource = objects;
			// Storing the count stops Update from queuing more rebuilds until the object count
			// changes again.
			lastItemsCount = SceneryDataModel.Objects.Count;

			// Shows the number of active filters, for example "Filter (2)", or just "Filter" when
			// none are active.
			itemsListFilterButton.Text = "Filter" + (itemsListFilterMenu.SelectedItems.Count != 0 ? $" ({itemsListFilterMenu.SelectedItems.Count})" : string.Empty);
		}

		private void ProcessMouseWheel(float p)
		{
			if (Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.CurrentCamera == null)
			{
				return;
			}

			// A SceneryEditorCamera handles the wheel itself, and the orbit logic below applies to
			// other cameras only.
			if (Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.CurrentCamera is SceneryEditorCamera)
			{
				(Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.CurrentCamera as SceneryEditorCamera).ProcessMouseWheel();
				return;
			}

			int offset = Alvatec.InfiniteRunway.Core.InputService.Instance.MouseDevice.ScrollWheelOffset;
			Vector2 mousePosition = Alvatec.InfiniteRunway.Core.InputService.Instance.MouseDevice.Position;

			Framework.Vector3D projectedPosition;
			// The cursor's projected world point is the target that the zoom drifts toward.
			SceneryEditor.GetProjectedPosition(mousePosition.X, mousePosition.Y, out projectedPosition);

			if (offset != 0)
			{
				OrbitCamera orbitCamera = (Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.CurrentCamera as OrbitCamera);
				if (orbitCamera != null)
				{
					// Zooming in uses a factor taken from a table keyed by altitude: 0.995 at 0,
					// 0.9 at 1000 and 0.8 at MaxAltitude. Larger values zoom in more gently.
					if (offset > 0)
					{
						double heightRamp = orbitCamera.Altitude;
						Framework.TableInterpolator ceilingCalculator = new Framework.TableInterpolator(new[] { 0, 1000, (float)orbitCamera.MaxAltitude }, new float[] { 0.995f, 0.9f, 0.8f });

						// Make sure we keep zooming in
						offset = 1;
						float zoomFactor = (float)ceilingCalculator.GetValue(orbitCamera.Altitude);
						orbitCamera.ZoomIn(zoomFactor);
					}
					else
					{
						offset = -1;
						orbitCamera.ZoomOut(1.1f);
					}

					Framework.Vector3D cartesian;
					double latitude;

					Framework.Geodesy.WorldToNormal(Framework.Ellipsoid.Default, ref projectedPosition, out cartesian, out latitude);
					// Sets the drift to three times the vector from the camera centre to the
					// cursor point. The sign of offset makes zooming in move toward the cursor and
					// zooming out move away from it.
					orbitCamera.PlanetAngularVelocity = (cartesian - orbitCamera.CenterLocation) * offset * 3.0;
				}
			}
		}

		/// <summary>
		/// By default selects only taxi lines used by aircraft. With includePavements it selects
		/// every taxi line plus every pavement, replacing the current selection.
		/// </summary>
		void SelectAllTaxiLines(bool includePavements = false)
		{
			List<int> selectedIDs = new List<int>();
			foreach (var ID in SceneryDataModel.TaxiwayLines)
			{
				var object1 = SceneryDataModel.GetObjectInfo(ID);
				if ((object1 as SceneryManagerTaxiwayLine).Usage == Usage.Aircraft || includePavements)
				{
					selectedIDs.Add(ID);
				}
			}
			if (includePavements)
			{
				foreach (var ID in SceneryDataModel.Pavements)
				{
					selectedIDs.Add(ID);
				}
			}

			SelectItems(new SelectionInfo() { ObjectIDs = selectedIDs.ToArray(), Type = SelectionType.Object });
		}

		void SelectAllPavements()
		{
			List<int> selectedIDs = new List<int>();
			foreach (var ID in SceneryDataModel.Pavements)
			{
				selectedIDs.Add(ID);
			}

			SelectItems(new SelectionInfo() { ObjectIDs = selectedIDs.ToArray(), Type = SelectionType.Object });
		}

		/// <summary>
		/// Places each bundle item relative to an anchor position and heading, selects the new
		/// objects and returns their IDs. A null bundle returns null and leaves the selection
		/// unchanged.
		/// </summary>
		public int[] AddBundle(ModelBundle modelBundle, double latitude, double longitude, double altitude, double orientation)
		{
			if (modelBundle != null)
			{
				List<int> newIDs = new List<int>();
				foreach (var item in modelBundle.Items)
				{
					// A model matches if its ref name, display name or path equals the item's
					// path. Items with no match are skipped, so the result can have fewer IDs than
					// the bundle has items.
					var matchingModel = ModelBankManager.Models.Where(x => x.ModelRefName == item.ModelPath || x.Name == item.ModelPath || x.ModelPath == item.ModelPath).FirstOrDefault();
					if (matchingModel != null)
					{
						Framework.MatrixD transformMatrix;
						Framework.Geodesy.LatLonToTagentFrame(Framework.Ellipsoid.Default, Framework.MathHelperD.ToRadians(latitude), Framework.MathHelperD.ToRadians(longitude), altitude + 0, Framework.MathHelperD.ToRadians(orientation), 0, 0, out transformMatrix);
						// The item offset is in the anchor's tangent frame, with X to the right, Y
						// up and Z forward. For example, an offset of (0, 0, 10) is 10 units ahead
						// along the heading.
						Framework.Vector3D newPosition_world = transformMatrix.Translation + (transformMatrix.Right * item.Offset.X) + (transformMatrix.Up * item.Offset.Y) + (transformMatrix.Forward * item.Offset.Z);

						double newLatitude;
						double newLongitude;
						double newAltitude;
						Framework.Geodesy.WorldToLatLon(Framework.Ellipsoid.Default, ref newPosition_world, out newLatitude, out newLongitude, out newAltitude);
						
						// WorldToLatLon gives radians, which are converted back to degrees for
						// AddObject. The item's own orientation is added to the bundle heading.
						int ID = AddObject(matchingModel.ModelRefName, Framework.MathHelperD.ToDegrees(newLatitude), Framework.MathHelperD.ToDegrees(newLongitude), newAltitude, orientation + item.Orientation, "New " + matchingModel.Name, new RenleLixGeojsonProperties() { AnimationStates = item.Animations});
						newIDs.Add(ID);
					}
				}

				// An empty bundle replaces the selection with an empty request, which clears it.
				SelectItems(new SelectionInfo() { ObjectIDs = newIDs.ToArray(), Type = SelectionType.Object });
				SetDirty();
				return newIDs.ToArray();
			}

			return null;
		}

		/// <summary>
		/// A long press begins a selection rectangle at the touch point and sends that touch's
		/// input to the panning area from then on.
		/// </summary>
		private void Instance_LongPress(object sender, TouchActionEventArgs e)
		{
			selectionRectanglePending = true;
			SelectionStart = e.Position;

			UIManager.CaptureInput(e.ID, JoystickPanningArea.Instance);
		}

		/// <summary>
		/// True when every character is a digit or an uppercase letter. "A1" and "" return true,
		/// while "a1" and "A-1" return false.
		/// </summary>
		static bool IsAllUpper(string input)
		{
			for (int i = 0; i < input.Length; i++)
			{
				if (!char.IsNumber(input[i]) && !char.IsUpper(input[i]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Buildings are invalidated before the change as well as after it.
		/// </summary>
		private void ObjectPropertyGrid_PropertyValueChanging(object sender, PropertyGrid2ValueChangedEventArgs e)
		{
			Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
		}

		private void ObjectPropertyGrid_PropertyValueChanged(object sender, PropertyGrid2ValueChangedEventArgs e)
		{
			if (e == null || e.Data == null || e.Data.Length == 0 || e.Data[0] == null)
				return;

			if (e.Data[0].Instance is ModelInfo)
			{
				ModelInfo model = e.Data[0].Instance as ModelInfo;
				// Shadow values are refreshed only when the first edited property's name contains
				// "Shadow".
				if (e.Data[0].Name.Contains("Shadow"))
				{
						SceneryModelManager.UpdateShadowValues(model);
				}
			}

			foreach (PropertyItemDataModel2 data in e.Data)
			{
				if (data.Instance != null)
				{
					if (data.Instance is SceneryManagerTaxiwayLine)
					{
						SceneryManagerTaxiwayLine line = (data.Instance as SceneryManagerTaxiwayLine);
						// Aircraft taxi line names are cut to four characters, except "APRON" in
						// any case, and then uppercased. "taxiway" becomes "TAXI", and "apron"
						// becomes "APRON".
						if (line.Usage == Usage.Aircraft)
						{
							if (line.Name.Length > 4)
							{
								if (String.Compare(line.Name, "APRON", true) != 0)
								{
									line.Name = line.Name.Substring(0, 4);
								}
							}

							if (!IsAllUpper(line.Name))
							{
								line.Name = line.Name.ToUpper();
							}
						}
					}
				}
			}

			for (int i = 0; i < e.Data.Length; i++)
			{
				if (e.Data[i].Instance is SceneryManagerModelItem)
				{
					var model = (e.Data[i].Instance as SceneryManagerModelItem);
					// Model items need their transforms rebuilt so that position and orientation
					// edits appear.
					SceneryEditor.CurrentAirport.sceneryDataModel.UpdateTransform(model.ID);
				}
			}


			Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
			SetDirty();
		}

		/// <summary>
		/// Inserts a point after the single selected point. Nothing happens when the index equals
		/// the point count, or when zero or several points are selected.
		/// </summary>
		private void InsertPointButton_ButtonClicked(object sender, EventArgs e)
		{
			if (CurrentSelectionInfo.Type == SelectionType.Point)
			{
				if (CurrentSelectionInfo.PointIndices.Length == 1)
				{
					PathBasedSceneryItem info = SceneryDataModel.GetObjectInfo(CurrentSelectionInfo.ObjectIDs[0]) as PathBasedSceneryItem;
					int index = CurrentSelectionInfo.PointIndices[0];
					if (index == info.Coordinates.Count)
					{
						return;
					}

					AddPoint(default(Coordinate), info, index);

					SetDirty();
				}
			}
		}

		void FindClosestPoint(Coordinate coordinate)
		{

		}

		/// <summary>
		/// Adds a point to a path through an undoable action. With snapping on, the point moves
		/// onto the closest taxi line point, leaving out the object's own points.
		/// </summary>
		void AddPoint(Coordinate coordinate, PathBasedSceneryItem objectInfo, int afterIndex)
		{
			Coordinate snappedCoordinate;
			int closestID;
			if (SceneryEditor.SnappingMode == SnappingMode.Snap && SceneryDataModel.FindClosestPoint(objectInfo, coordinate, SceneryObjectType.TaxiLine, out snappedCoordinate, out closestID, objectInfo.ID))
			{
				var closest = SceneryDataModel.GetObjectInfo(closestID);
				// The first point of an item still named "APRON" takes on the name of the object
				// it snapped to.
				if (closest != null && objectInfo.Name == "APRON" && objectInfo.Coordinates.Count == 0)
				{
					objectInfo.Name = closest.Name;
				}

				coordinate = snappedCoordinate;
			}

			// holeStart is used by exactly one point: it marks this point as the start of an inner
			// shape and is then cleared.
			currentAction = new AddPointAction(objectInfo.ID, coordinate, afterIndex, (objectInfo as SceneryManagerProceduralBuildingItem)?.FacadeAssignmemts)
			{
				NewInnerShape = holeStart
			};
			holeStart = false;
			currentAction.Execute();
			// The action runs before it is pushed, so the undo stack only holds actions that have
			// already been applied.
			UndoRedoStack.Push(currentAction);
			SceneryUtils.UpdateObjectShape(objectInfo);

			SetDirty();
		}

		/// <summary>
		/// Creates the facade editor on first use and reuses it afterwards. Each open sizes it to
		/// half the width and 66% of the height of this control, at the bottom.
		/// </summary>
		void OpenFacadeEditor()
		{
			if (facadeEditor == null)
			{
				facadeEditor = new FacadeEditorControl(this);
				WindowContainer.Instance.CurrentPage.UIManager.AddChild(facadeEditor);
			}

			int height = (int)(TransformedBounds.Height * 0.66f);
			facadeEditor.Bounds = new Rectangle(TransformedBounds.X, TransformedBounds.Height - height, TransformedBounds.Width / 2, height);
			facadeEditor.InvalidateLayout();
			facadeEditor.Visibility = true;
		}

		/// <summary>
		/// Created once and reused, but Reset runs on every open. The control is 500 DPI-scaled
		/// pixels wide, 90% of the height and 5 scaled pixels in from the left.
		/// </summary>
		void OpenFacadeAssignmentControl()
		{
			if (facadeAssignmentControl == null)
			{
				facadeAssignmentControl = new FacadeAssignmentControl();
				WindowContainer.Instance.CurrentPage.UIManager.AddChild(facadeAssignmentControl);
			}

			facadeAssignmentControl.Reset();

			int offsetX = UIUtils.ScaleForCurrentDPI(5);
			int height = (int)(TransformedBounds.Height * 0.9f);
			facadeAssignmentControl.Bounds = new Rectangle(TransformedBounds.X + offsetX, TransformedBounds.Height - height, UIUtils.ScaleForCurrentDPI(500), height);
			facadeAssignmentControl.InvalidateLayout();
			facadeAssignmentControl.Visibility = true;
		}

		/// <summary>
		/// The menu's Tag holds the property rows stored by ObjectPropertyGrid_ItemClicked. The
		/// chosen facade definition is written to every instance in them.
		/// </summary>
		private void FacadeSelectionMenu_ItemClicked(object sender, EventArgs e)
		{
			var dataModeArray = (facadeSelectionMenu.Tag as PropertyItemDataModel2[]);
			foreach (PropertyItemDataModel2 data in dataModeArray)
			{
				data.Property.SetValue(data.Instance, facadeSelectionMenu.SelectedItem as BuildingBuilder.FacadesDefinition);
			}
			Alvatec.InfiniteRunway.Core.InfiniteRunwayCore.Instance.AirportManager.InvalidateBuildings();
		}

		private void ObjectPropertyGrid_ItemClicked(object sender, ItemClickedEventArgs e)
		{
			// Only FacadesDefinition properties open the menu. The rows are stashed so the choice
			// can be applied to every selected object.
			if (e.Data != null &&
				e.Data[0]?.Property != null &&
				e.Data[0]?.Property.PropertyType == typeof(BuildingBuilder.FacadesDefinition))
			{
				facadeSelectionMenu.Tag = e.Data;
				facadeSelectionMenu.ItemsSource = ProceduralBuildingManager.ObjectDefinitions;
				facadeSelectionMenu.Open(new Vector2(e.Position.X, e.Position.Y));
			}
		}

		void OpenAPTFile()
		{
			// The returned task is not awaited here, so this returns before the user picks a file.
			Framework.Platform.OpenFilePickerAsync(new string[] { "application/*" }, "Select a .APT file");
		}

		void LoadGeojson()
		{

		}

		private void CurrentItemsListbox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skips changes made by SelectItems itself and cases where no row is selected.
			if (ignoreSelectedItemChange || currentItemsListbox.SelectedItem == null)
			{
				return;
			}

			ignoreSelectedItemChange = true;
			// Tracking is off while SelectItems runs and then turned back on. A list click always
			// replaces the selection with that single object.
			currentItemsListbox.TrackSelectedItem = false;
			SelectionInfo info = new SelectionInfo();
			info.ObjectIDs = new int[] { (int)currentItemsListbox.SelectedItem };
			info.Type = SelectionType.Object;
			SelectItems(info);
			ignoreSelectedItemChange = false;
			currentItemsListbox.TrackSelectedItem = true;
		}

		/// <summary>
		/// Opens one popup exclusively. All popups are hidden and their toggle controls unchecked
		/// first, and then the page is set to the opposite of its earlier state, so clicking an
		/// open page closes it.
		/// </summary>
		void TogglePage(ContainerPopupControl page)
		{
			var currentState = page.Visibility;

			for (int i = 0; i < popupControls.Count; i++)
			{
				popupControls[i].Visibility = false;
				if (popupControls[i].Tag is CheckBox)
				{
					var checkbox1 = popupControls[i].Tag as CheckBox;
					checkbox1.Checked = false;
				}
				else if (popupControls[i].Tag is JogControl)
				{
					var checkbox1 = popupControls[i].Tag as JogControl;
					checkbox1.Checked = false;
				}
			}

			page.Visibility = !currentState;
			// The page's Tag holds the CheckBox or JogControl that opens it, and that control is
			// kept matching the page's visibility.
			if (page.Tag is CheckBox)
			{
				var checkbox2 = page.Tag as CheckBox;
				checkbox2.Checked = page.Visibility;
			}
			else if (page.Tag is JogControl)
			{
				var checkbox1 = page.Tag as JogControl;
				checkbox1.Checked = page.Visibility;
			}
		}

		/// <summary>
		/// Hides every popup and unchecks their toggle controls, like TogglePage without reopening
		/// a page.
		/// </summary>
		public void ClosePages()
		{
			for (int i = 0; i < popupControls.Count; i++)
			{
				popupControls[i].Visibility = false;
				if (popupControls[i].Tag is CheckBox)
				{
					var checkbox1 = popupControls[i].Tag as CheckBox;
					checkbox1.Checked = false;
				}
				else if (popupControls[i].Tag is JogControl)
				{
					var checkbox1 = popupControls[i].Tag as JogControl;
					checkbox1.Checked = false;
				}
			}
		}
	}
}
