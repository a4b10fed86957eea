/*
 * Builds the airport editor's whole user interface in one pass: it resets editor state, loads the
 * page layout from XAML, looks up the named panels in it, creates the toolbar buttons and wires
 * each click to an editing method, then hooks touch, command and pause events. Several flow panels
 * hold buttons that are always visible. The right-side category checkboxes open popup menu pages
 * that are built on their first click and toggled open or closed by TogglePage on every click.
 * Handlers share CurrentSelectionInfo for the selection, SceneryDataModel for object data,
 * SceneryEditor for view and editing modes, and UndoRedoStack for undoable actions. DPI-based
 * scaling is set at the start, while the page is loaded and sizes are computed, and
 * resolution-based scaling is set near the end.
 */
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Alvatec.InfiniteRunway.UI;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Alvatec.InfiniteRunway
{
	public partial class AirportEditorControl : Grid
	{	
		/// <summary>
		/// Sets up everything in a single call. Most subscriptions here use += alone, so each
		/// further call adds another copy of those handlers; only the two pinch handlers are
		/// detached before they are attached.
		/// </summary>
		void Initialize()
		{
			// Starts with no selection, so any handler that reads CurrentSelectionInfo can see
			// null and has to check for it, as the freeze and reorder buttons below do.
			CurrentSelectionInfo = null;

			// Shape editing and the editor mode go back to their neutral values before any button
			// exists that could change them.
			SceneryEditor.ShapeEditingMode = ShapeEditingMode.None;
			SceneryEditor.CurrentMode = EditorMode.Normal;

			// The multiplier of 1 and DPI scaling are in effect while the XAML page loads and
			// while the ScaleForCurrentDPI sizes below are taken; ScalingType is set to Resolution
			// near the end of this method.
			DisplayInformation.CustomMultiplier = 1;
			UIUtils.ScalingType = ScalingType.Dpi;

			// The direct cast throws an InvalidCastException if the loaded page root is not a
			// Canvas, so the XAML root must stay a Canvas.
			var page = (Canvas)XamlLoader.LoadPage("UI/Pages/AirportEditorControl.xaml", false);

			// Only the last child of the loaded Canvas is added to this grid, with the arguments 0
			// and 0; any other children of the page are not added here.
			AddChild(0, 0, page.Children.Last());

			// The glyph font is chosen for the current DPI at the large text size, while DPI
			// scaling is still the active ScalingType.
			glyphFont = UIUtils.GetFontForCurrentDpi("RenleLix", Theme.TextSizes.Large);

			// The airport to edit comes from the start location of the current situation and is
			// stored in CurrentAirport before OpenAirport is called.
			CurrentAirport = InfiniteRunwayCore.Instance.CurrentSituation.StartLocation.AirportDefinition;
			OpenAirport();

			rightSection = page.FindControl("rightSection") as Grid;

			// The model list uses the normal text size and reports selection changes to
			// ModelsFlowControl_SelectedIndexChanged; the Add Object button below reads its
			// SelectedItem.
			modelsFlowControl = page.FindControl("modelsFlowLayoutControl") as GroupFlowLayoutControl;
			modelsFlowControl.FontSize = Theme.TextSizes.Normal;
			// The handler is attached before RefreshModelList fills the list, so a selection
			// change made during the refresh already reaches it.
			modelsFlowControl.SelectedItemChanged += new EventHandler(ModelsFlowControl_SelectedIndexChanged);
			RefreshModelList();

			backgroundRect = page.FindControl("backgroundRect") as RectangleShape;

			// Touch input on the shared JoystickPanningArea singleton is routed to this editor
			// through these four handlers.
			JoystickPanningArea.Instance.FingerReleased += Instance_FingerReleased;
			JoystickPanningArea.Instance.FingerPressed += Instance_FingerPressed;
			JoystickPanningArea.Instance.JoystickPanningAreaFingerMoved += Instance_FingerMoved;
			JoystickPanningArea.Instance.LongPress += Instance_LongPress;

			// Every flow panel below uses cells of 85 by 75 before DPI scaling, and each button
			// made with buttonMargin gets a margin of 4 on every side, scaled the same way.
			controlsWidth = UIUtils.ScaleForCurrentDPI(85);
			controlsHeight = UIUtils.ScaleForCurrentDPI(75);
			
			var innerMargin = UIUtils.ScaleForCurrentDPI(4);
			buttonMargin = new Margin(innerMargin);

			// All five panels share the same cell size and differ only in flow direction and
			// scrolling; modifiersFlowControl is the only one of them with scrolling enabled.
			leftSideControls = page.FindControl("leftSideControls") as FlowLayoutControl;
			leftSideControls.ItemHeight = controlsHeight;
			leftSideControls.ItemWidth = controlsWidth;
			// Left-side items stack from the bottom upward.
			leftSideControls.VerticalFlowDirection = FlowLayoutVerticalDirection.Up;
			leftSideControls.DisableScrolling = true;

			libraryFlowControl = page.FindControl("libraryFlowControl") as FlowLayoutControl;
			libraryFlowControl.ItemHeight = controlsHeight;
			libraryFlowControl.ItemWidth = controlsWidth;
			// Library items run left to right; the Add Object and Delete Bundle buttons are added
			// to this panel below.
			libraryFlowControl.HorizontalFlowDirection = FlowLayoutHorizontalDirection.Right;
			libraryFlowControl.DisableScrolling = true;

			modifiersFlowControl = page.FindControl("modifiersFlowControl") as FlowLayoutControl;
			modifiersFlowControl.ItemHeight = controlsHeight;
			modifiersFlowControl.ItemWidth = controlsWidth;
			modifiersFlowControl.HorizontalFlowDirection = FlowLayoutHorizontalDirection.Right;
			// Modifier buttons run left to right and upward, in the order they are added after the
			// shape-editing buttons are created.
			modifiersFlowControl.VerticalFlowDirection = FlowLayoutVerticalDirection.Up;
			modifiersFlowControl.DisableScrolling = false;

			// The items list panel holds only the Filter button.
			itemsListFlowControl = page.FindControl("itemsListFlowControl") as FlowLayoutControl;
			itemsListFlowControl.ItemHeight = controlsHeight;
			itemsListFlowControl.ItemWidth = controlsWidth;
			itemsListFlowControl.HorizontalFlowDirection = FlowLayoutHorizontalDirection.Right;
			itemsListFlowControl.DisableScrolling = true;

			//Cursor Mode
			selectObjectButton = new Button { Text = "Select", Margin = buttonMargin };

			// Select and Move only set cursorAction; the EditorSelectMode and EditorTranslateMode
			// commands near the end of this method set the same two values.
			selectObjectButton.ButtonClicked += (a, b) =>
			{
				cursorAction = CursorAction.Select;
			};

			translateObjectButton = new Button { Text = "Move", Margin = buttonMargin };

			translateObjectButton.ButtonClicked += (a, b) =>
			{
				cursorAction = CursorAction.Manipulate;
			};
			
			addObjectButton = new Button { Text = "Add Object", Margin = buttonMargin };
			// Each click builds a fresh AddObjectAction from the model currently selected in
			// modelsFlowControl and the cursor location at click time, and keeps it in
			// currentAction.
			addObjectButton.ButtonClicked += (a, b) =>
			{
				currentAction = new AddObjectAction
				{
					Item = modelsFlowControl.SelectedItem,
					Location = SceneryEditor.CursorLocation,
					airportEditorControl = this
				};

				// The action is executed before it is pushed, so UndoRedoStack receives an action
				// that has already been applied.
				currentAction.Execute();
				UndoRedoStack.Push(currentAction);
				
			};
			libraryFlowControl.AddControl(addObjectButton);

			deleteBundleButton = new Button { Text = "Delete Bundle", Margin = buttonMargin };
			deleteBundleButton.ButtonClicked += (a, b) =>
			{
				DeleteBundle();
			};

			libraryFlowControl.AddControl(deleteBundleButton);

			// The filter menu is created once and reused; its item list is rebuilt on every click
			// of Filter.
			itemsListFilterMenu = new Alvatec.InfiniteRunway.UI.ContextMenuEx();
			itemsListFilterMenu.ItemClicked += ItemsListFilterMenu_ItemClicked;

			itemsListFilterButton = new Button { Text = "Filter", Margin = buttonMargin };
			itemsListFilterButton.ButtonClicked += (a, b) =>
			{
				// Eleven entries: the literal "Frozen" followed by ten SceneryObjectType names
				// turned into strings, so every menu item is a string, not an enum value.
				List<object> list = new List<object>();
				list.Add("Frozen");
				list.Add(SceneryObjectType.Model.ToString());
				list.Add(SceneryObjectType.PolygonBasedBuilding.ToString());
				list.Add(SceneryObjectType.Pavement.ToString());
				list.Add(SceneryObjectType.TaxiLine.ToString());
				list.Add(SceneryObjectType.AirportBoundary.ToString());
				list.Add(SceneryObjectType.Runway.ToString());
				list.Add(SceneryObjectType.StartLocation.ToString());
				list.Add(SceneryObjectType.Viewpoint.ToString());
				list.Add(SceneryObjectType.Beacon.ToString());
				list.Add(SceneryObjectType.LandingGuidanceLight.ToString());

				itemsListFilterMenu.ItemsSource = list;

				// The menu opens at the top-left corner of the Filter button's transformed bounds,
				// with each coordinate cast to float for the Vector2.
				itemsListFilterMenu.Open(new Vector2((float)itemsListFilterButton.TransformedBounds.X, (float)itemsListFilterButton.TransformedBounds.Y));
			};

			itemsListFlowControl.AddControl(itemsListFilterButton);

			// Delete, Copy and Paste are created here, outside the lazily built Edit menu:
			// deleteObjectButton also goes into modifiersFlowControl below, while copyButton and
			// pasteButton appear only once the Edit menu has been built.
			deleteObjectButton = new Button { Text = "Delete Selection", Margin = buttonMargin };
			deleteObjectButton.ButtonClicked += (a, b) =>
			{
				Delete();
			};


			copyButton = new Button { Text = "Copy", Margin = buttonMargin };
			pasteButton = new Button { Text = "Paste", Margin = buttonMargin };

			copyButton.ButtonClicked += (a, b) =>
			{
				Copy();
			};

			pasteButton.ButtonClicked += (a, b) =>
			{
				Paste();
			};

			rightSideControls = page.FindControl("rightSideControls") as FlowLayoutControl;
			rightSideControls.ItemHeight = controlsHeight;
			rightSideControls.ItemWidth = controlsWidth;
			rightSideControls.VerticalFlowDirection = FlowLayoutVerticalDirection.Up;
			rightSideControls.DisableScrolling = true;

			// Every category checkbox follows one pattern: on the first click CreatePopupPage
			// builds the page from a path, a title and the checkbox, the page is filled, ShowPath
			// displays the path and Tag stores the checkbox; every click, the first included, then
			// ends in TogglePage, so the first click both builds and toggles the menu.
			fileButton = new CheckBox { Text = "File", Margin = buttonMargin };
			fileButton.ButtonClicked += (a, b) =>
			{
				if (fileMenuPage == null)
				{
					fileMenuPage = CreatePopupPage("./file", "File", fileButton);

					var currentPath = "./file";

					var fileManagerButton = new Button { Text = "File Manager" };
					saveFileButton = new Button { Text = "Save" };
					saveBundleButton = new Button { Text = "Save Selected as Bundle" };
					var sceneryStatsButton = new Button { Text = "Scenery Stats" };
					var airportPropertiesButton = new Button { Text = "Airport Properties" };
					var checkSceneryButton = new Button { Text = "Check Scenery" };

					// Most file actions call TogglePage(fileMenuPage) again after running, which
					// toggles the menu's state a second time; Airport Properties and Check Scenery
					// do not.
					fileManagerButton.ButtonClicked += (c, d) =>
					{
						OpenFileManager();
						TogglePage(fileMenuPage);
					};

					saveFileButton.ButtonClicked += (c, d) =>
					{
						SaveFile(false);
						TogglePage(fileMenuPage);
					};

					saveBundleButton.ButtonClicked += (c, d) =>
					{
						SaveSelectedAsBundle();
						TogglePage(fileMenuPage);
					};

					sceneryStatsButton.ButtonClicked += (c, d) =>
					{
						OpenSceneryStatsControl();
						TogglePage(fileMenuPage);
					};

					airportPropertiesButton.ButtonClicked += (c, d) =>
					{
						// Shows the airport-wide properties in objectPropertyGrid in place of
						// whatever was there, then switches propertiesTabControl to the tab at
						// index 1.
						objectPropertyGrid.SelectedObjects = new object[] { SceneryDataModel.AirportProperties };
						propertiesTabControl.SetSelectedTab(1);
					};
					checkSceneryButton.ButtonClicked += (c, d) =>
					{
						CheckScenery();
					};

					shareSelectedBundleButton = new Button { Text = "Share Selected Bundle", Margin = buttonMargin };
					shareSelectedBundleButton.ButtonClicked += (c, d) =>
					{
						ShareSelectedBundle();
					};

					var loadOSMButton = new Button { Text = "Download OSM" };
					var loadOSMWayButton = new Button { Text = "Download OSM Taxiways" };
					var loadOSMButtonAtCursor = new Button { Text = "Download OSM at Cursor" };

					
					loadOSMButton.ButtonClicked += (c, d) =>
					{
						DownloadOSMFile();					
						TogglePage(fileMenuPage);
					};

					loadOSMButtonAtCursor.ButtonClicked += (c, d) =>
					{
						DownloadOSMFile(SceneryEditor.CursorLocation);					
						TogglePage(fileMenuPage);
					};

					var importGeoJsonButton = new Button { Text = "Import GeoJson [Buildings]" };

					importGeoJsonButton.ButtonClicked += (c, d) =>
					{
						ImportGeojsonFile(SceneryObjectType.PolygonBasedBuilding);
						TogglePage(fileMenuPage);
					};

					var importGeoJsonLineButton = new Button { Text = "Import GeoJson [Lines]" };

					importGeoJsonLineButton.ButtonClicked += (c, d) =>
					{
						ImportGeojsonFile(SceneryObjectType.TaxiLine);
						TogglePage(fileMenuPage);
					};


					// The order of AddControl calls sets the order of buttons on the page, and the
					// invisible buttons take up slots as spacers between groups, so inserting or
					// removing one moves every button after it.
					fileMenuPage.AddControl(saveBundleButton, currentPath);
					fileMenuPage.AddControl(shareSelectedBundleButton, currentPath);
					fileMenuPage.AddControl(new Button { Visibility = false }, currentPath);
					fileMenuPage.AddControl(loadOSMButton, currentPath);
					fileMenuPage.AddControl(loadOSMButtonAtCursor, currentPath);
					fileMenuPage.AddControl(new Button { Visibility = false }, currentPath);
					fileMenuPage.AddControl(sceneryStatsButton, currentPath);
					fileMenuPage.AddControl(new Button { Visibility = false }, currentPath);
					fileMenuPage.AddControl(new Button { Visibility = false }, currentPath);
					fileMenuPage.AddControl(saveFileButton, currentPath);
					fileMenuPage.AddControl(fileManagerButton, currentPath);
					fileMenuPage.AddControl(airportPropertiesButton, currentPath);

					fileMenuPage.ShowPath(currentPath);
					// Tag links the page back to the checkbox that opens it.
					fileMenuPage.Tag = fileButton;
				}
				
				TogglePage(fileMenuPage);
			};

			var editButton = new CheckBox { Text = "Edit", Margin = buttonMargin };
			editButton.ButtonClicked += (a, b) =>
			{
				if (editMenuPage == null)
				{
					var currentPath = "./edit";
					editMenuPage = CreatePopupPage(currentPath, "Edit", editButton);

					var undoButton = new Button { Text = "Undo" };
					var redoButton = new Button { Text = "Redo" };

					undoButton.ButtonClicked += (c, d) =>
					{
						// Undo and Redo go straight to UndoRedoStack, which holds actions such as
						// the AddObjectAction pushed by the Add Object button.
						UndoRedoStack.Undo();
					};

					redoButton.ButtonClicked += (i, j) =>
					{
						UndoRedoStack.Redo();
					};

					//EditMode
					addToSelectionButton = new Button { Text = "Selection (Add)" };
					removeToSelectionButton = new Button { Text = "Selection (Remove)" };

					addToSelectionButton.ButtonClicked += (k, m) =>
					{
						addToSelectionButton.Checked = !addToSelectionButton.Checked;

						if (addToSelectionButton.Checked)
							removeToSelectionButton.Checked = false;
					};

					removeToSelectionButton.ButtonClicked += (n, o) =>
					{
						removeToSelectionButton.Checked = !removeToSelectionButton.Checked;

						if (removeToSelectionButton.Checked)
							addToSelectionButton.Checked = false;
					};

					lockSelectedButton = new Button { Text = "Freeze Selected", Margin = buttonMargin };
					lockSelectedButton.ButtonClicked += (p, q) =>
					{
						// Freeze sets Frozen on each selected object, then replaces the ID array
						// with an empty one while keeping the same CurrentSelectionInfo object, so
						// nothing stays selected after freezing. With no selection, or an empty
						// one, nothing happens.
						if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length > 0)
						{
							foreach (var objectId in CurrentSelectionInfo.ObjectIDs)
							{
								SceneryDataModel.GetObjectInfo(objectId).Frozen = true;
							}

							CurrentSelectionInfo.ObjectIDs = new int[] { };
						}
					};

					unlockSelectedButton = new Button { Text = "Unfreeze Selected", Margin = buttonMargin };

					// Unfreeze clears Frozen on each selected object and, unlike Freeze, leaves
					// the selection as it is.
					unlockSelectedButton.ButtonClicked += (u, v) =>
					{
						if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length > 0)
						{
							foreach (var objectId in CurrentSelectionInfo.ObjectIDs)
							{
								SceneryDataModel.GetObjectInfo(objectId).Frozen = false;
							}
						}
					};

					var unlockAllButton = new Button { Text = "Unlock All", Margin = buttonMargin };

					// Clears Frozen on every entry of SceneryDataModel.Objects, passing each entry
					// to GetObjectInfo; the null check skips the loop when no data model is
					// loaded.
					unlockAllButton.ButtonClicked += (z, c) =>
					{
						if (SceneryDataModel != null)
						{
							foreach (var obj in SceneryDataModel.Objects)
							{
								SceneryDataModel.GetObjectInfo(obj).Frozen = false;
							}
						}
					};
									
					// Undo and redo come first, then copy and paste, delete, the two selection
					// toggles and the freeze buttons, with invisible spacers between groups.
					editMenuPage.AddControl(undoButton, currentPath);
					editMenuPage.AddControl(redoButton, currentPath);
					editMenuPage.AddControl(new Button { Visibility = false }, currentPath);

					editMenuPage.AddControl(copyButton, currentPath);
					editMenuPage.AddControl(pasteButton, currentPath);

					editMenuPage.AddControl(new Button { Visibility = false }, currentPath);
					editMenuPage.AddControl(deleteObjectButton, currentPath);
					editMenuPage.AddControl(new Button { Visibility = false }, currentPath);
					editMenuPage.AddControl(new Button { Visibility = false }, currentPath);
					editMenuPage.AddControl(addToSelectionButton, currentPath);
					editMenuPage.AddControl(removeToSelectionButton, currentPath);
					editMenuPage.AddControl(new Button { Visibility = false }, currentPath);
					editMenuPage.AddControl(lockSelectedButton, currentPath);
					editMenuPage.AddControl(unlockAllButton, currentPath);

					editMenuPage.ShowPath(currentPath);
					editMenuPage.Tag = editButton;
				}
				TogglePage(editMenuPage);
			};

			var developerButton = new CheckBox { Text = "Dev", Margin = buttonMargin };
			developerButton.ButtonClicked += (a, b) =>
			{
				if (developerMenuPage == null)
				{
					var currentPath = "./developer";
					developerMenuPage = CreatePopupPage(currentPath, "Developer", developerButton);

					// The Dev page collects import, selection and maintenance tools, each a single
					// call from its button.
					var loadApt = new Button { Text = "Load Apt" };
					loadApt.ButtonClicked += (c, o) =>
					{
						OpenAPTFile();
					};

					var loadGeojson = new Button { Text = "Load Geojson" };
					loadGeojson.ButtonClicked += (p, q) =>
					{
						LoadGeojson();
					};

					var importStartLocations = new Button { Text = "Import Start Locations" };
					importStartLocations.ButtonClicked += (r, s) =>
					{
						ImportStartLocations();
					};

					var orientTexture = new Button { Text = "Auto Roof Orientation" };
					orientTexture.ButtonClicked += (t, u) =>
					{
						AutoOrientTexture();
					};

					var selectAllTaxiLinesButton = new Button { Text = "Select all Taxi Lines" };
					selectAllTaxiLinesButton.ButtonClicked += (v, w) =>
					{
						SelectAllTaxiLines(false);
					};

					var selectAllThickLinesButton = new Button { Text = "Select Taxi/Pavements" };
					selectAllThickLinesButton.ButtonClicked += (x, y) =>
					{
						SelectAllTaxiLines(true);
					};

					var selectAllPavementsButton = new Button { Text = "Select All Pavements" };
					selectAllPavementsButton.ButtonClicked += (z, ac) =>
					{
						SelectAllPavements();
					};

					// The label of Fast Invalidate shows the inverse of DisableFastInvalidate.
					// Each click flips the flag and then sets Checked from it: flag false, click,
					// flag true and Checked false. The initial Checked = true is set without
					// reading the flag.
					var tmpButton = new Button { Text = "Fast Invalidate" };

					tmpButton.Checked = true;
					
					tmpButton.ButtonClicked += (ap, ar) =>
					{
						
						SceneryDataModel.DisableFastInvalidate = !SceneryDataModel.DisableFastInvalidate;
						tmpButton.Checked = !SceneryDataModel.DisableFastInvalidate;
					};

					var xmlSplit = new Button { Text = "Assign None to Small Lines" };
					// For each taxiway line whose Usage is Aircraft, a GetLength result below 2.75
					// sets Usage to None and any other length keeps Aircraft; lengths 2.0 and 3.0
					// end up as None and Aircraft. Lines with another Usage are left alone, so
					// running it twice gives the same result as once.
					xmlSplit.ButtonClicked += (@as, at) =>
					{
						for (int i = 0; i < SceneryDataModel.TaxiwayLines.Count; i++)
						{
							// The cast throws if GetObjectInfo returns anything other than a
							// SceneryManagerTaxiwayLine for an ID in TaxiwayLines.
							var line = (SceneryManagerTaxiwayLine)SceneryDataModel.GetObjectInfo(SceneryDataModel.TaxiwayLines[i]);

							if (line.Usage == Usage.Aircraft)
							{
								if(line.GetLength() < 2.75) 
								{
									line.Usage = Usage.None;
								}
								else
								{
									line.Usage = Usage.Aircraft;
								}
							}
						}
					};


					var screenshotButton = new Button { Text = "Build Screenshots" };
					screenshotButton.ButtonClicked += (bp, br) =>
					{
						TakeScreenshots();
					};

					
					developerMenuPage.AddControl(loadApt, currentPath);
					developerMenuPage.AddControl(loadGeojson, currentPath);
					developerMenuPage.AddControl(orientTexture, currentPath);
					developerMenuPage.AddControl(importStartLocations, currentPath);
					developerMenuPage.AddControl(selectAllTaxiLinesButton, currentPath);
					developerMenuPage.AddControl(selectAllThickLinesButton, currentPath);
					developerMenuPage.AddControl(selectAllPavementsButton, currentPath);
					developerMenuPage.AddControl(tmpButton, currentPath);
					developerMenuPage.AddControl(screenshotButton, currentPath);
					developerMenuPage.AddControl(xmlSplit, currentPath);
					developerMenuPage.ShowPath(currentPath);
					developerMenuPage.Tag = developerButton;
				}
				TogglePage(developerMenuPage);
			};

			var satelliteButton = new CheckBox { Text = "Satellite", Margin = buttonMargin };
			satelliteButton.ButtonClicked += (a, b) =>
			{
				if (satelliteMenuPage == null)
				{
					var currentPath = "./satellite";
					satelliteMenuPage = CreatePopupPage(currentPath, "Satellite", satelliteButton);

					var importImagery = new Button { Text = "Import Imagery" };
					importImagery.ButtonClicked += (c, d) =>
					{
						LoadImageryPackage();
						TogglePage(satelliteMenuPage);
					};

					// The brace block after each knob's construction is an ordinary scope, not an
					// object initializer; its statements run in order right after the knob is
					// created. Each knob ranges from -1000 to 1000 and starts at 0.
					ValueKnobControl moveImageryLat = new ValueKnobControl();
					{
						moveImageryLat.Text.Clear();
						moveImageryLat.Text.Append("Latitude Offset");

						moveImageryLat.PopoutAlignment = JogAlignment.Top;

						moveImageryLat.MaxValue = 1000;
						moveImageryLat.MinValue = -1000;
						moveImageryLat.Value = 0;
						moveImageryLat.InvertControl = true;

						moveImageryLat.StopValues = new float[] { 0.01f, 0.05f, 0.1f, 0.25f, 0.5f, 1, 2 };
					}

					ValueKnobControl moveImageryLon = new ValueKnobControl();
					{
						moveImageryLon.Text.Clear();
						moveImageryLon.Text.Append("Longitude Offset");
						moveImageryLon.PopoutAlignment = JogAlignment.Top;

						moveImageryLon.MaxValue = 1000;
						moveImageryLon.MinValue = -1000;
						moveImageryLon.Value = 0;
						moveImageryLon.InvertControl = true;

						moveImageryLon.StopValues = new float[] { 0.01f, 0.05f, 0.1f, 0.25f, 0.5f, 1, 2 };
					}

					// Both knobs pass the current values of both to UpdateImageryOffset, so moving
					// one axis sends the other axis's offset again unchanged.
					moveImageryLat.ValueChanged += new EventHandler((sender, e) =>
					{
						UpdateImageryOffset(moveImageryLat.Value, moveImageryLon.Value);
					});

					moveImageryLon.ValueChanged += new EventHandler((sender, e) =>
					{
						UpdateImageryOffset(moveImageryLat.Value, moveImageryLon.Value);
					});

					satelliteMenuPage.AddControl(importImagery, currentPath);
					satelliteMenuPage.AddControl(moveImageryLat, currentPath);
					satelliteMenuPage.AddControl(moveImageryLon, currentPath);

					satelliteMenuPage.ShowPath(currentPath);
					satelliteMenuPage.Tag = satelliteButton;
				}
				TogglePage(satelliteMenuPage);
			};

			var taxiwayButton = new CheckBox { Text = "Taxiways", Margin = buttonMargin };

			taxiwayButton.ButtonClicked += new EventHandler((a, b) =>
			{
				if (taxiwayMenuPage == null)
				{
					var currentPath = "./taxiroutes";
					taxiwayMenuPage = CreatePopupPage(currentPath, "Taxiways", taxiwayButton);
					// The three creation buttons enter the same creation mode with different
					// pairs: Taxiway with Aircraft, Roadway with Unknown, and
					// GraphConnectionTaxiway with Aircraft.
					createTaxiwayButton = new Button { Text = "Create Taxiway Line" };

					createTaxiwayButton.ButtonClicked += (h, i) =>
					{
						EnterTaxiCreationMode(LineType.Taxiway, Usage.Aircraft);
					};

					createRoadwayButton = new Button { Text = "Create Roadway Line" };

					createRoadwayButton.ButtonClicked += (j, k) =>
					{
						EnterTaxiCreationMode(LineType.Roadway, Usage.Unknown);
					};

					createTaxiwayGraphConnectionButton = new Button { Text = "Create Taxiway Connection" };

					createTaxiwayGraphConnectionButton.ButtonClicked += (m, n) =>
					{
						EnterTaxiCreationMode(LineType.GraphConnectionTaxiway, Usage.Aircraft);
					};

					var checkTaxiwayGraphButton = new Button { Text = "Check Taxiway Layout" };
					checkTaxiwayGraphButton.ButtonClicked += (o, p) =>
					{
						CheckTaxiwayGraphAsync();
					};

					var buildTaxiwayGraphButton = new Button { Text = "Build Taxiway Layout" };
					buildTaxiwayGraphButton.ButtonClicked += (q, r) =>
					{
						BuildTaxiwayGraphAsync();
					};

					var markAsApronButton = new Button { Text = "Set as Apron" };
					markAsApronButton.ButtonClicked += (s, t) =>
					{
						SetAsApron();
					};

					var selectLinesNear = new Button { Text = "Select Lines Near Start" };
					// Collects each taxiway line shorter than 12 (by GetLength) whose position
					// lies within a Coordinate.Distance of 5 of any start location, then replaces
					// the selection with them. With no matches the selection is replaced by an
					// empty one.
					selectLinesNear.ButtonClicked += (u, v) =>
					{
						var taxiwayLines = new List<int>();

						for (int i = 0; i < SceneryDataModel.TaxiwayLines.Count; i++)
						{
							var line = (SceneryManagerTaxiwayLine)SceneryDataModel.GetObjectInfo(SceneryDataModel.TaxiwayLines[i]);

							if (line.GetLength() < 12)
							{
								// Each short line is compared with every start location, so a line
								// close to two starts is added twice and the ID array can hold
								// duplicates.
								for (int j = 0; j < SceneryDataModel.StartLocations.Count; j++)
								{
									var start = (SceneryManagerStartLocation)SceneryDataModel.GetObjectInfo(SceneryDataModel.StartLocations[j]);

									// Coordinate is built longitude first, then latitude, for both
									// the line and the start location.
									if (Coordinate.Distance(new Coordinate(line.longitude, line.latitude), new Coordinate(start.longitude, start.latitude)) < 5)
									{
										taxiwayLines.Add(SceneryDataModel.TaxiwayLines[i]);
									}
								}
							}
						}

						// Replace drops the previous selection rather than adding to it.
						SelectItems(new SelectionInfo() { ObjectIDs = taxiwayLines.ToArray(), Type = SelectionType.Object }, SelectionModifiers.Replace);
					};

					taxiwayMenuPage.AddControl(createTaxiwayButton, currentPath);
					taxiwayMenuPage.AddControl(createRoadwayButton, currentPath);
					taxiwayMenuPage.AddControl(createTaxiwayGraphConnectionButton, currentPath);
					taxiwayMenuPage.AddControl(buildTaxiwayGraphButton, currentPath);
					taxiwayMenuPage.AddControl(checkTaxiwayGraphButton, currentPath);
					taxiwayMenuPage.AddControl(markAsApronButton, currentPath);
					taxiwayMenuPage.AddControl(selectLinesNear, currentPath);
					taxiwayMenuPage.AddControl(new Button { Visibility = false }, currentPath);

					taxiwayMenuPage.ShowPath(currentPath);
					taxiwayMenuPage.Tag = taxiwayButton;
				}

				TogglePage(taxiwayMenuPage);
			});

			var viewMenuButton = new CheckBox { Text = "View", Margin = buttonMargin };
			viewMenuButton.ButtonClicked += (a, b) =>
			{
				if (viewMenuPage == null)
				{
					var currentPath = "./view";
					viewMenuPage = CreatePopupPage(currentPath, "View", viewMenuButton);

					// Each view toggle flips a SceneryEditor flag and then copies it into Checked,
					// so after a click the button matches the flag.
					showBuildingsButton = new Button { Text = "Buildings" };
					showBuildingsButton.ButtonClicked += (d, o) =>
					{
						SceneryEditor.ShowBuildings = !SceneryEditor.ShowBuildings;
						showBuildingsButton.Checked = SceneryEditor.ShowBuildings;
					};

					showSatelliteButton = new Button { Text = "Satellite Background" };
					showSatelliteButton.ButtonClicked += (d, o) =>
					{
						// Satellite background, taxiway lines, runways and pavements also call
						// SceneryDataModel.Invalidate(false) after toggling; buildings, start
						// locations, models and the taxiway network do not.
						SceneryEditor.ShowSatelliteBackground = !SceneryEditor.ShowSatelliteBackground;
						showSatelliteButton.Checked = SceneryEditor.ShowSatelliteBackground;

						SceneryDataModel.Invalidate(false);
					};

					showStartLocationsButton = new Button { Text = "Start Locations" };
					showStartLocationsButton.ButtonClicked += (d, o) =>
					{
						SceneryEditor.ShowStartLocations = !SceneryEditor.ShowStartLocations;
						showStartLocationsButton.Checked = SceneryEditor.ShowStartLocations;
					};

					showModelsButton = new Button { Text = "Models" };
					showModelsButton.ButtonClicked += (d, o) =>
					{
						SceneryEditor.ShowModels = !SceneryEditor.ShowModels;
						showModelsButton.Checked = SceneryEditor.ShowModels;
					};

					showTaxiwaysButton = new Button { Text = "Taxiway Lines" };
					showTaxiwaysButton.ButtonClicked += (d, e) =>
					{
						SceneryEditor.ShowTaxiwayLines = !SceneryEditor.ShowTaxiwayLines;
						showTaxiwaysButton.Checked = SceneryEditor.ShowTaxiwayLines;

						SceneryDataModel.Invalidate(false);
					};
					
					showRunwaysButton = new Button { Text = "Runways" };
					showRunwaysButton.ButtonClicked += (d, e) =>
					{
						SceneryEditor.ShowRunways = !SceneryEditor.ShowRunways;
						showRunwaysButton.Checked = SceneryEditor.ShowRunways;

						SceneryDataModel.Invalidate(false);
					};

					showPavementsButton = new Button { Text = "Pavements" };
					showPavementsButton.ButtonClicked += (d, e) =>
					{
						// Cycles ShowPavements by adding 1 to its integer value and wrapping
						// modulo 3, so the cycle visits the integer values 0, 1 and 2 in turn: 2 +
						// 1 = 3, which wraps to 0.
						SceneryEditor.ShowPavements = (SceneryEditor.ShowMode)(((int)SceneryEditor.ShowPavements) + 1);
						SceneryEditor.ShowPavements = (SceneryEditor.ShowMode)((int)SceneryEditor.ShowPavements % 3);

						// Only OutlineOnly changes the label; On and Off both read "Pavements" and
						// are told apart by Checked, which is false only for Off.
						switch (SceneryEditor.ShowPavements)
						{
							case SceneryEditor.ShowMode.On:
								showPavementsButton.Text = "Pavements";
								break;
							case SceneryEditor.ShowMode.OutlineOnly:
								showPavementsButton.Text = "Pavements Outlines";
								break;
							case SceneryEditor.ShowMode.Off:
								showPavementsButton.Text = "Pavements";
								break;
						}

						showPavementsButton.Checked = SceneryEditor.ShowPavements != SceneryEditor.ShowMode.Off;

						SceneryDataModel.Invalidate(false);
					};

					showTaxiwayNetworkButton = new Button { Text = "Taxiway Network" };
					showTaxiwayNetworkButton.ButtonClicked += (d, e) =>
					{
						SceneryEditor.ShowTaxiwayGraph = !SceneryEditor.ShowTaxiwayGraph;
						showTaxiwayNetworkButton.Checked = SceneryEditor.ShowTaxiwayGraph;
					};

					var facadeEditorButton = new Button { Text = "Facade Editor" };
					facadeEditorButton.ButtonClicked += (d, e) =>
					{
						OpenFacadeEditor();
					};

					viewMenuPage.AddControl(showBuildingsButton, currentPath);
					viewMenuPage.AddControl(showModelsButton, currentPath);
					viewMenuPage.AddControl(showTaxiwaysButton, currentPath);
					viewMenuPage.AddControl(showPavementsButton, currentPath);
					viewMenuPage.AddControl(showRunwaysButton, currentPath);
					viewMenuPage.AddControl(showTaxiwayNetworkButton, currentPath);
					viewMenuPage.AddControl(showStartLocationsButton, currentPath);
					viewMenuPage.AddControl(showSatelliteButton, currentPath);
					// Facade Editor is added only for a user whose auth status has the Developer
					// role. The role is checked once, when the View page is first built, and not
					// on later clicks.
					if (InfiniteRunwayGame.Instance.AuthManager.Status.User.HasRole(global::RenleLix.Cloud.Models.DataTransfer.Role.Developer))
					{
						viewMenuPage.AddControl(facadeEditorButton, currentPath);
					}

					viewMenuPage.ShowPath(currentPath);
					viewMenuPage.Tag = viewMenuButton;
				}
				TogglePage(viewMenuPage);
			};

			// The shape-editing buttons are created outside any popup page and go into
			// modifiersFlowControl below.
			editorModeButton = new Button { Text = "Modify Shape" };
			editorModeButton.ButtonClicked += (a, b) =>
			{
				ToggleEditorMode();
			};

			shapeEditingModeButton = new Button { Text = "Add Points" };
			shapeEditingModeButton.ButtonClicked += (a, b) =>
			{
				// Toggles between Add and Selection; from any other ShapeModifierMode the first
				// click goes to Add.
				if (SceneryEditor.ShapeModifierMode == ShapeModifierMode.Add)
					SceneryEditor.ShapeModifierMode = ShapeModifierMode.Selection;
				else
					SceneryEditor.ShapeModifierMode = ShapeModifierMode.Add;
			};

			createPavementHoleButton = new Button { Text = "Create Hole" };
			createPavementHoleButton.ButtonClicked += (a, b) =>
			{
				EnterPavementHoleMode();
			};

			insertPointButton = new Button { Text = "Insert Point", Margin = buttonMargin };
			insertPointButton.ButtonClicked += InsertPointButton_ButtonClicked;
			// Insert Point starts disabled; nothing in this method enables it.
			insertPointButton.Enabled = false;

			snapPointsButton = new Button { Text = "Snap Points" };
			snapPointsButton.ButtonClicked += (a, b) =>
			{
				// Toggles between Snap and None; from any other SnappingMode the first click goes
				// to Snap.
				if (SceneryEditor.SnappingMode == SnappingMode.Snap)
					SceneryEditor.SnappingMode = SnappingMode.None;
				else
					SceneryEditor.SnappingMode = SnappingMode.Snap;
			};

			splitLineButton = new Button { Text = "Split Line" };
			splitLineButton.ButtonClicked += (a, b) =>
			{
				SplitSelectedLine();
			};

			reversePointsButton = new Button { Text = "Reverse Points" };
			reversePointsButton.ButtonClicked += (a, b) =>
			{
				ReversePointsOrder();
			};

			straightenLineButton = new Button { Text = "Straighten Line Points" };
			straightenLineButton.ButtonClicked += (a, b) =>
			{
				StraightenLine();
			};


			// These buttons were created without a margin in their initializers, so buttonMargin
			// is applied here before they are added.
			editorModeButton.Margin = buttonMargin;
			shapeEditingModeButton.Margin = buttonMargin;
			insertPointButton.Margin = buttonMargin;
			snapPointsButton.Margin = buttonMargin;
			splitLineButton.Margin = buttonMargin;
			reversePointsButton.Margin = buttonMargin;
			straightenLineButton.Margin = buttonMargin;
			createPavementHoleButton.Margin = buttonMargin;

			// Delete Selection comes first, followed by the shape tools in this order.
			modifiersFlowControl.AddControl(deleteObjectButton);
			modifiersFlowControl.AddControl(editorModeButton);
			modifiersFlowControl.AddControl(shapeEditingModeButton);
			modifiersFlowControl.AddControl(insertPointButton);
			modifiersFlowControl.AddControl(snapPointsButton);
			modifiersFlowControl.AddControl(splitLineButton);
			modifiersFlowControl.AddControl(reversePointsButton);
			modifiersFlowControl.AddControl(straightenLineButton);
			modifiersFlowControl.AddControl(createPavementHoleButton);

			var pavementsMenuButton = new CheckBox { Text = "Pavements", Margin = buttonMargin };
			pavementsMenuButton.ButtonClicked += (a, b) =>
			{
				if (pavementMenuPage == null)
				{
					var currentPath = "./pavement";
					pavementMenuPage = CreatePopupPage(currentPath, "Pavements", pavementsMenuButton);
					createPavementButton = new Button { Text = "Create Pavement" };
					createPavementButton.ButtonClicked += (d, e) =>
					{
						EnterPavementCreationMode();
					};

					pavementMenuPage.AddControl(createPavementButton, currentPath);
					pavementMenuPage.AddControl(new Button { Visibility = false }, currentPath);
					pavementMenuPage.AddControl(new Button { Visibility = false }, currentPath);

					moveTopButton = new Button { Text = "Move to Top" };
					moveTopButton.ButtonClicked += (f, g) =>
					{
						// Reordering acts only on the first ID in the selection; any other
						// selected objects are ignored, and with no selection nothing happens.
						if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length > 0)
						{
							SceneryDataModel.MoveItemToTop(CurrentSelectionInfo.ObjectIDs[0]);
						}
					};
					pavementMenuPage.AddControl(moveTopButton, currentPath);


					moveUpButton = new Button { Text = "Move Up" };
					moveUpButton.ButtonClicked += (h, i) =>
					{
						if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length > 0)
						{
							SceneryDataModel.MoveItemUp(CurrentSelectionInfo.ObjectIDs[0]);
						}
					};
					pavementMenuPage.AddControl(moveUpButton, currentPath);

					moveDownButton = new Button { Text = "Move Down" };
					moveDownButton.ButtonClicked += (j, k) =>
					{
						if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length > 0)
						{
							SceneryDataModel.MoveItemDown(CurrentSelectionInfo.ObjectIDs[0]);
						}
					};
					pavementMenuPage.AddControl(moveDownButton, currentPath);

					moveToBottomButton = new Button { Text = "Move Bottom" };
					moveToBottomButton.ButtonClicked += (m, n) =>
					{
						if (CurrentSelectionInfo != null && CurrentSelectionInfo.ObjectIDs.Length > 0)
						{
							SceneryDataModel.MoveItemToBottom(CurrentSelectionInfo.ObjectIDs[0]);
						}
					};
					pavementMenuPage.AddControl(moveToBottomButton, currentPath);
					pavementMenuPage.ShowPath(currentPath);
					pavementMenuPage.Tag = pavementsMenuButton;
				}

				TogglePage(pavementMenuPage);
			};

			var buildingMenuButton = new CheckBox { Text = "Building", Margin = buttonMargin };
			buildingMenuButton.ButtonClicked += (a, b) =>
			{
				if (buildingMenuPage == null)
				{
					var currentPath = "./building";
					buildingMenuPage = CreatePopupPage(currentPath, "Building", buildingMenuButton);
					createBuildingButton = new Button { Text = "Create Building" };
					createBuildingButton.ButtonClicked += (d, e) =>
					{
						EnterBuildingCreationMode();
					};

					texturingButton = new Button { Text = "Set Texture & Facades" };
					texturingButton.ButtonClicked += (f, g) =>
					{
						ToggleTexturingMode();
					};

					// This calls the same AutoOrientTexture method as the Dev page's Auto Roof
					// Orientation button.
					autoTextureOrientationButton = new Button { Text = "Auto Texture Orientation" };
					autoTextureOrientationButton.ButtonClicked += (h, i) =>
					{
						AutoOrientTexture();
					};

					buildingMenuPage.AddControl(createBuildingButton, currentPath);
					buildingMenuPage.AddControl(texturingButton, currentPath);

					buildingMenuPage.AddControl(autoTextureOrientationButton, currentPath);

					buildingMenuPage.ShowPath(currentPath);
					buildingMenuPage.Tag = buildingMenuButton;
				}

				TogglePage(buildingMenuPage);
			};

			var objectMenuButton = new CheckBox { Text = "Object", Margin = buttonMargin };
			objectMenuButton.ButtonClicked += (a, b) =>
			{
				if (objectMenuPage == null)
				{
					var currentPath = "./object";
					objectMenuPage = CreatePopupPage(currentPath, "Object", objectMenuButton);

					// This uses the unqualified Button type, unlike the fully qualified Alvatec
					// UI buttons elsewhere in this method.
					resetAltitudeButton = new Button { Text = "Auto Altitude" };
					resetAltitudeButton.ButtonClicked += (d, e) =>
					{
						ResetAltitude();
					};

					objectMenuPage.AddControl(resetAltitudeButton, currentPath);

					objectMenuPage.ShowPath(currentPath);
					objectMenuPage.Tag = objectMenuButton;
				}

				TogglePage(objectMenuPage);
			};

			// The category checkboxes appear in the right-side panel in the order they are added
			// here.
			rightSideControls.AddControl(fileButton);
			rightSideControls.AddControl(editButton);
			rightSideControls.AddControl(viewMenuButton);
			rightSideControls.AddControl(objectMenuButton);
			rightSideControls.AddControl(pavementsMenuButton);
			rightSideControls.AddControl(buildingMenuButton);
			rightSideControls.AddControl(taxiwayButton);
			rightSideControls.AddControl(satelliteButton);

			// The list of current items uses the small text size, and its drawing and selection
			// changes go to the two handlers attached below.
			currentItemsListbox = page.FindControl("currentItemsListbox") as ListBox;
			currentItemsListbox.FontSize = Theme.TextSizes.Small;
			currentItemsListbox.RenderingItem += CurrentItemsListbox_RenderingItem;
			currentItemsListbox.SelectedIndexChanged += new EventHandler(CurrentItemsListbox_SelectedIndexChanged);

			// facadeSelectionMenu is not created in this method, so it must already be assigned
			// before Initialize runs, or this line throws a NullReferenceException.
			facadeSelectionMenu.ItemClicked += new EventHandler(FacadeSelectionMenu_ItemClicked);

			objectPropertyGrid = page.FindControl("objectPropertyGrid") as PropertyGrid2;
			objectPropertyGrid.ItemClicked += new EventHandler<ItemClickedEventArgs>(ObjectPropertyGrid_ItemClicked);
			objectPropertyGrid.PropertyValueChanging += ObjectPropertyGrid_PropertyValueChanging;
			objectPropertyGrid.PropertyValueChanged += new EventHandler<PropertyGrid2ValueChangedEventArgs>(ObjectPropertyGrid_PropertyValueChanged);
			objectPropertyGrid.EnumContextMenuRenderingItem += ObjectPropertyGrid_EnumContextMenuRenderingItem;
			// Row height is scaled from 45 by DPI, while the tab header size below is a fixed 50.
			objectPropertyGrid.ItemHeight = UIUtils.ScaleForCurrentDPI(45);

			propertiesTabControl = page.FindControl("propertiesTabControl") as TabControl;
			propertiesTabControl.TabHeaderSize = 50;
			propertiesTabControl.TabStripPlacement = Dock.Top;


			// From here on ScalingType is Resolution, so the ScaleForCurrentDPI calls below run
			// under that setting, unlike the ones above.
			UIUtils.ScalingType = ScalingType.Resolution;


			// Finds the first container whose runtime type is exactly GroundCameras (a subclass
			// does not match), then the first OrbitCamera among its cameras; the as cast gives
			// null when there is none, which the check below handles.
			OrbitCamera groundCam = InfiniteRunwayCore.Instance.CameraContainers
			.Where(x => x.GetType() == typeof(GroundCameras))
			.FirstOrDefault().Cameras
			.Where(x => x is OrbitCamera)
			.FirstOrDefault() as OrbitCamera;

			if (groundCam != null)
			{
				// The ground orbit camera stays at least 10 above ground level and goes no higher
				// than an altitude of 10000.
				groundCam.MinimumAGL = 10;
				groundCam.MaxAltitude = 10000;
			}

			// A press is counted as a long press after a timeout of 250, provided the finger moves
			// less than a distance scaled from 5.
			JoystickPanningArea.Instance.LongPressTimeout = 250;
			JoystickPanningArea.Instance.LongPressDistance = UIUtils.ScaleForCurrentDPI(5);

			// Each Executing delegate is assigned, not added, so it replaces any earlier one and
			// sends the select, translate and delete commands to the same actions as the Select,
			// Move and Delete Selection buttons.
			InfiniteRunwayGame.Instance.CommandManager.EditorSelectMode.Executing = new Action<CommandParameter[]>((a) =>
			{
				cursorAction = CursorAction.Select;
			});

			InfiniteRunwayGame.Instance.CommandManager.EditorTranslateMode.Executing = new Action<CommandParameter[]>((a) =>
			{
				cursorAction = CursorAction.Manipulate;
			});

			InfiniteRunwayGame.Instance.CommandManager.EditorDeleteSelection.Executing = new Action<CommandParameter[]>((a) =>
			{
				Delete();
			});

			// Both gizmo handles get a touch size scaled from 45.
			GizmoInfo.TranslationTouchSize = UIUtils.ScaleForCurrentDPI(45);
			GizmoInfo.RotationTouchSize = UIUtils.ScaleForCurrentDPI(45);

			// Removing before adding keeps each pinch handler subscribed once even if it was
			// already attached, since -= on a handler that is not subscribed does nothing.
			JoystickPanningArea.Instance.Pinched -= PanningAreaPinched;
			JoystickPanningArea.Instance.Pinched += PanningAreaPinched;

			JoystickPanningArea.Instance.PinchedCompleted -= PanningAreaPinchedCompleted;
			JoystickPanningArea.Instance.PinchedCompleted += PanningAreaPinchedCompleted;

			// Pausing the core is reported to Instance_Paused.
			InfiniteRunwayCore.Instance.Paused += Instance_Paused;

			// Weather and time conditions are reset as the last step, after the UI, cameras and
			// handlers are in place.
			InfiniteRunwayCore.Instance.ResetWeatherAndTimeConditions();
		}
	}
}
