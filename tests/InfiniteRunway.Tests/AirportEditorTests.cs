/*
 * Drives the airport editor through its own UI on the game's thread. A test opens an
 * AirportEditorControl on a freshly named airport and taps its buttons, some reached by reflection
 * on private fields. It then checks either the static AirportEditorControl.SceneryDataModel or the
 * package that File > Save left in the airport files cache. Work that finishes on another thread
 * is awaited by polling with short sleeps and then draining Dispatcher.ExecuteInvokes, so its
 * results reach the model before the asserts. The last test skips the editor and checks the shared
 * UndoRedoStack directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Xunit;

namespace InfiniteRunway.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, which these need
    /// because they share static state: InfiniteRunwayCore.Instance, the current camera, the
    /// scenery data model and the selection.
    /// </summary>
    [Collection("Game")]
    public class AirportEditorTests
    {
        readonly GameStart start;

        /// <summary>
        /// xUnit supplies the shared GameStart. Its AsUIThread runs each test body, and its Server
        /// answers the editor's OSM downloads.
        /// </summary>
        public AirportEditorTests(GameStart start)
        {
            this.start = start;
        }

        // The editor opens on the situation's start airport, as the scenery editor page shows it.
        static AirportEditorControl OpenEditor(string icao)
        {
            // Coordinate takes longitude first here: 8.55 is the longitude and 47.46 the latitude,
            // matching the LatLonToWorld call below, which takes latitude before longitude.
            var airport = new AirportDefinition { ICAO = icao, Name = icao, Location = new Coordinate(8.55, 47.46) };
            InfiniteRunwayCore.Instance.RunSituation.StartLocation = new SituationStartLocation { AirportDefinition = airport, Location = airport.Location };
            new JoystickPanningArea();
            // The page's camera looks at the airport.
            Alvatec.Framework.Geodesy.LatLonToWorld(Alvatec.Framework.Ellipsoid.Default, Alvatec.Framework.MathHelperD.ToRadians(47.46), Alvatec.Framework.MathHelperD.ToRadians(8.55), 430, out var target, out var up);
            var camera = new SceneryEditorCamera(false) { UseTargetPosition = true, TargetPosition = target, Location = new Coordinate(8.55, 47.46, 1000) };
            // First throws if no GroundCameras container exists. The camera is added to a
            // container before it is made current.
            InfiniteRunwayCore.Instance.CameraContainers.OfType<GroundCameras>().First().AddCamera(camera);
            InfiniteRunwayCore.Instance.SetCurrentCamera(camera);
            // The control is built only after the start location and the camera are in place, so
            // it opens on this airport.
            return new AirportEditorControl();
        }

        static void TapField(AirportEditorControl editor, string button)
        {
            // A renamed private field makes GetField return null, and GetValue then throws
            // NullReferenceException instead of tapping anything.
            PageNavigationTests.Tap((UIControl)typeof(AirportEditorControl).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor));
        }

        // A frame of the editor while its session plays: the toolbar follows the selection.
        static void EditorFrame(AirportEditorControl editor)
        {
            var state = InfiniteRunwayCore.Instance.GameState;
            // The toolbar only follows the selection while the game plays. The previous state is
            // put back right after the one update, so later tests see what they had.
            InfiniteRunwayCore.Instance.GameState = GameState.Playing;
            editor.Update(0.016f);
            InfiniteRunwayCore.Instance.GameState = state;
            // The item list the frame queued for half a second later is rebuilt while the editor is open.
            Thread.Sleep(500);
            // Runs whatever the dispatcher has due. That includes the item-list rebuild, because
            // the 500 ms sleep has passed the half-second it was queued for.
            Dispatcher.ExecuteInvokes();
        }

        static void TapText(ContainerControl container, string text)
        {
            var buttons = new List<Button>();
            container.FindControls(container.Children, buttons);
            // Only an exact text match counts, and First throws InvalidOperationException if no
            // button carries that text.
            PageNavigationTests.Tap(buttons.First(b => b.Text == text));
        }

        // The package as File > Save left it in the airport files cache.
        static AirportPackageDataModel Saved(string icao)
        {
            var saved = new AirportPackageDataModel();
            // Load fails the assert when no package for this ICAO was written under the current
            // airport, which is how a save that never happened shows up.
            Assert.True(saved.Load(icao, SceneryEditor.CurrentAirport));
            return saved;
        }

        [Fact]
        public void AStartLocationAddedFromTheLibraryAtTheCursorIsSavedWithThePackage()
        {
            start.AsUIThread(() =>
            {
                // The letter plus seven upper-case hex digits of a new GUID makes an
                // eight-character ICAO. No earlier run's package in the cache can answer for it.
                string icao = "A" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
                var editor = OpenEditor(icao);
                ((GroupFlowLayoutControl)editor.FindControl("modelsFlowLayoutControl")).SelectedItem = "Start Location";
                // Latitude comes first in this call. The asserts below read back 47.461 as
                // latitude and 8.552 as longitude.
                SceneryEditor.SetCursorPosition(47.461, 8.552);
                var library = (FlowLayoutControl)editor.FindControl("libraryFlowControl");
                PageNavigationTests.Tap(library.Controls.OfType<Button>().First(b => b.Text == "Add Object"));

                // Assert.Single also proves the Add Object tap placed exactly one start location.
                var placed = (SceneryManagerStartLocation)AirportEditorControl.SceneryDataModel.GetObjectInfo(Assert.Single(AirportEditorControl.SceneryDataModel.StartLocations));
                // The comparison rounds both values to six decimal places.
                Assert.Equal(47.461, placed.latitude, 6);
                // Save is only reachable through the File menu: the file button opens it, then its
                // save button writes the package.
                TapField(editor, "fileButton");
                TapField(editor, "saveFileButton");

                var saved = Saved(icao);
                var location = (SceneryManagerStartLocation)saved.GetObjectInfo(Assert.Single(saved.StartLocations));
                Assert.Equal(8.552, location.longitude, 6);
                Assert.Equal(icao, saved.AirportProperties.ICAO);
                editor.Dispose();
            });
        }

        [Fact]
        public void APointInsertedAfterATaxiwayNodeSplitsTheSegmentAtItsMiddle()
        {
            start.AsUIThread(() =>
            {
                string icao = "B" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
                var editor = OpenEditor(icao);
                var model = AirportEditorControl.SceneryDataModel;
                var nodes = new List<PathNode<Coordinate>>
                {
                    new PathNode<Coordinate> { Location = new Coordinate(8.550, 47.460), NodeType = NodeType.SimpleLine },
                    new PathNode<Coordinate> { Location = new Coordinate(8.552, 47.460), NodeType = NodeType.OpenLineEnd }
                };
                // The returned id is what the selection and later lookups use for the line.
                int line = model.AddTaxiwayLine(nodes, "A");
                // The line is picked, then its first node, as a tap on a node in shape editing does.
                editor.SelectItems(new SelectionInfo { ObjectIDs = new[] { line }, Type = SelectionType.Object });
                // First the object is picked, then point 0 within it, in the same order as a tap
                // in shape editing.
                editor.SelectItems(new SelectionInfo { ObjectIDs = new[] { line }, PointIndices = new[] { 0 }, Type = SelectionType.Point });
                // The selection type is set to Point again on the static selection so the editor's
                // frame treats it as a node selection.
                AirportEditorControl.CurrentSelectionInfo.Type = SelectionType.Point;
                // A frame of the editor offers Insert Point for the selected node.
                EditorFrame(editor);
                TapField(editor, "insertPointButton");
                TapField(editor, "fileButton");
                TapField(editor, "saveFileButton");

                var saved = Saved(icao);
                var savedLine = (PathBasedSceneryItem)saved.GetObjectInfo(Assert.Single(saved.TaxiwayLines));
                // The two nodes sit at longitudes 8.550 and 8.552, so splitting their segment at
                // the middle gives three coordinates, the new one at 8.551.
                Assert.Equal(3, savedLine.Coordinates.Count);
                Assert.Equal(8.551, savedLine.Coordinates[1].Location.Longitude, 6);
                editor.Dispose();
            });
        }

        [Fact]
        public void ANodeAddedToALinePickedFromTheListIsSelected()
        {
            start.AsUIThread(() =>
            {
                string icao = "C" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
                var editor = OpenEditor(icao);
                var nodes = new List<PathNode<Coordinate>>
                {
                    new PathNode<Coordinate> { Location = new Coordinate(8.550, 47.460), NodeType = NodeType.SimpleLine },
                    new PathNode<Coordinate> { Location = new Coordinate(8.552, 47.460), NodeType = NodeType.OpenLineEnd }
                };
                int line = AirportEditorControl.SceneryDataModel.AddTaxiwayLine(nodes, "A");
                // The line is picked in the item list, which selects no node, then a node is added with the Add modifier.
                editor.SelectItems(new SelectionInfo { ObjectIDs = new[] { line }, Type = SelectionType.Object });
                // The Add modifier extends the current selection. Because the list pick selected
                // no node, the assert below expects exactly node 1.
                editor.SelectItems(new SelectionInfo { ObjectIDs = new[] { line }, PointIndices = new[] { 1 }, Type = SelectionType.Point }, AirportEditorControl.SelectionModifiers.Add);

                Assert.Equal(new[] { 1 }, AirportEditorControl.CurrentSelectionInfo.PointIndices);
                editor.Dispose();
            });
        }
    
        [Fact]
        public void UploadInTheFileManagerSendsThePackageWithItsChangelogToTheCloud()
        {
            start.AsUIThread(() =>
            {
                // The prefix letter repeats an earlier test's, but the GUID suffix still keeps the
                // ICAO unique.
                string icao = "C" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
                var editor = OpenEditor(icao);
                TapField(editor, "fileButton");
                TapText((ContainerControl)typeof(AirportEditorControl).GetField("fileMenuPage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor), "File Manager");
                var page = WindowContainer.Instance.CurrentPage;
                var manager = page.UIManager.Children.OfType<AirportEditorFileManager>().Single();
                PageNavigationTests.Tap(manager.FindControl("uploadButton"));
                // The question shows on the next frame; Yes asks for the changelog (the stand-in keyboard
                // answers its default) and the upload runs on.
                Dispatcher.ExecuteInvokes();
                // mainActionButton answers Yes on the question the upload raised.
                PageNavigationTests.Tap(page.UIManager.FindControl("mainActionButton"));
                var manifest = AirportEditorControl.SceneryDataModel.Manifest;
                // Polls up to 200 times 50 ms, about ten seconds. A slower upload then fails the
                // assert below.
                for (int i = 0; i < 200 && manifest.Status != "Uploaded"; i++)
                    System.Threading.Thread.Sleep(50);

                Assert.Equal("Uploaded", manifest.Status);
                // The version query is blocked on synchronously. Single proves the fresh ICAO has
                // exactly one uploaded version.
                var version = Assert.Single(ApiCall.GetAirportPackageVersions(icao).GetAwaiter().GetResult());
                // "New Bundle" is the changelog's default answer, the one the keyboard gives.
                Assert.Equal("New Bundle", version.Changelog);
                Assert.Equal(AirportPackageStatus.Original, version.PackageStatus);
                // Closes the dialog and removes the file manager from the page, so a later lookup
                // with Single finds no leftover instance.
                PageNavigationTests.Tap(page.UIManager.FindControl("actionButton"));
                manager.Visibility = false;
                page.UIManager.RemoveChild(manager);
                editor.Dispose();
            });
        }
    
        [Fact]
        public void DeletingTheSelectionAfterYesTakesTheStartLocationOutOfThePackage()
        {
            start.AsUIThread(() =>
            {
                string icao = "D" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
                var editor = OpenEditor(icao);
                var model = AirportEditorControl.SceneryDataModel;
                // The returned id identifies the gate for selection and for the lookup after
                // deletion.
                int gate = model.AddStartLocation(47.461, 8.552, "A1", string.Empty, RampOperationType.Airline, 90, RampSize.HeavyAirliner, RampStartType.Gate, 0, null);
                editor.SelectItems(new SelectionInfo { ObjectIDs = new[] { gate }, Type = SelectionType.Object });
                // A frame is needed so the toolbar takes up the selection and the delete button
                // acts on the gate.
                EditorFrame(editor);

                TapField(editor, "deleteObjectButton");
                // The question shows on the next frame.
                Dispatcher.ExecuteInvokes();
                // mainActionButton is the Yes on the delete question; nothing is removed before it
                // is tapped.
                PageNavigationTests.Tap(WindowContainer.Instance.CurrentPage.UIManager.FindControl("mainActionButton"));

                Assert.Empty(model.StartLocations);
                // GetObjectInfo returns null once the id has left the model.
                Assert.Null(model.GetObjectInfo(gate));
                editor.Dispose();
            });
        }
    
        [Fact]
        public void CheckSceneryInTheStatisticsListsAPackageWithoutBoundaryAsAnError()
        {
            start.AsUIThread(() =>
            {
                // An airport with no boundary drawn, so the check must report the missing
                // boundary.
                var editor = OpenEditor("E" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant());
                TapField(editor, "fileButton");
                TapText((ContainerControl)typeof(AirportEditorControl).GetField("fileMenuPage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor), "Scenery Stats");
                var page = WindowContainer.Instance.CurrentPage;
                var statistics = page.UIManager.Children.OfType<SceneryStatisticsControl>().Single();
                var check = (Button)statistics.FindControl("checkSceneryButton");
                // While the check runs, the button shows other text; it reads "Check Scenery"
                // again once the check ends, which the loop below polls for up to about ten
                // seconds.
                PageNavigationTests.Tap(check);
                // The check runs aside; its findings come into the list on the game's thread.
                for (int i = 0; i < 200 && check.Text != "Check Scenery"; i++)
                    System.Threading.Thread.Sleep(50);
                Dispatcher.ExecuteInvokes();

                var errors = ((IEnumerable<SceneryCheckItem>)((DataGrid)statistics.FindControl("errorsDataGrid")).ItemsSource).ToList();
                // Other findings may be listed too; only the NoBoundaryFound error must appear
                // exactly once.
                var boundary = Assert.Single(errors, e => e.ErrorCode == SceneryCheckErrorCodes.NoBoundaryFound);
                Assert.Equal(SceneryCheckSeverity.Error, boundary.Severity);
                page.UIManager.RemoveChild(statistics);
                editor.Dispose();
            });
        }
    
        [Fact]
        public void DownloadOsmBringsTheBuildingsAroundTheAirportIntoThePackage()
        {
            start.AsUIThread(() =>
            {
                // Four nodes and a closed way whose last ref repeats the first, tagged as a hangar
                // 12 m high. The download should turn this into one building.
                start.Server.OsmMap = "<osm version=\"0.6\">" +
                    "<node id=\"1\" lat=\"47.4600\" lon=\"8.5500\"/><node id=\"2\" lat=\"47.4604\" lon=\"8.5500\"/><node id=\"3\" lat=\"47.4604\" lon=\"8.5506\"/><node id=\"4\" lat=\"47.4600\" lon=\"8.5506\"/>" +
                    "<way id=\"10\"><nd ref=\"1\"/><nd ref=\"2\"/><nd ref=\"3\"/><nd ref=\"4\"/><nd ref=\"1\"/><tag k=\"building\" v=\"hangar\"/><tag k=\"height\" v=\"12\"/></way></osm>";
                var editor = OpenEditor("F" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant());
                int before = AirportEditorControl.SceneryDataModel.ItemsCount;
                TapField(editor, "fileButton");
                TapText((ContainerControl)typeof(AirportEditorControl).GetField("fileMenuPage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor), "Download OSM");
                // The extract is fetched aside and loaded on the game's thread.
                for (int i = 0; i < 200 && editor.osmDownloadStringBuilder.ToString().StartsWith("Downloading"); i++)
                {
                    System.Threading.Thread.Sleep(50);
                    Dispatcher.ExecuteInvokes();
                }

                Assert.Equal("OSM: 1 objects added", editor.osmDownloadStringBuilder.ToString());
                // Exactly one item is added, matching the single way in the served map.
                Assert.Equal(before + 1, AirportEditorControl.SceneryDataModel.ItemsCount);
                // Puts an empty map back so later downloads get nothing from this one.
                start.Server.OsmMap = "<osm version=\"0.6\"/>";
                editor.Dispose();
            });
        }

        // A KML file of one placemark's line, in the temp folder.
        static string WriteKmlLine(string coordinates)
        {
            // A GUID file name keeps concurrent or leftover files from clashing.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".kml");
            // KML lists each point as longitude,latitude[,altitude], with points separated by
            // spaces.
            System.IO.File.WriteAllText(path, "<kml xmlns=\"http://www.opengis.net/kml/2.2\"><Placemark><LineString><coordinates>" +
                coordinates + "</coordinates></LineString></Placemark></kml>");
            return path;
        }

        [Fact]
        public void AKmlLineWithoutAltitudesIsAddedToThePackage()
        {
            start.AsUIThread(() =>
            {
                // Two points with no altitude value: the case under test.
                string path = WriteKmlLine("8.5500,47.4600 8.5506,47.4604");
                var editor = OpenEditor("K" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant());
                int before = AirportEditorControl.SceneryDataModel.ItemsCount;

                // AddKMLFromFile reports success with true, and the item count then grows by one.
                Assert.True(AirportEditorControl.SceneryDataModel.AddKMLFromFile(path, SceneryObjectType.Pavement));
                Assert.Equal(before + 1, AirportEditorControl.SceneryDataModel.ItemsCount);
                System.IO.File.Delete(path);
                editor.Dispose();
            });
        }

        [Fact]
        public void AFacadeSetOnTheAssignmentPanelGoesToTheSelectedBuilding()
        {
            start.AsUIThread(() =>
            {
                // Five points with altitude 0, the last repeating the first, close the ring a
                // polygon building needs.
                string path = WriteKmlLine("8.5500,47.4600,0 8.5500,47.4604,0 8.5506,47.4604,0 8.5506,47.4600,0 8.5500,47.4600,0");
                var editor = OpenEditor("B" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant());
                var model = AirportEditorControl.SceneryDataModel;
                Assert.True(model.AddKMLFromFile(path, SceneryObjectType.PolygonBasedBuilding));
                System.IO.File.Delete(path);
                // Single asserts that the KML produced exactly one procedural building among the
                // model's objects.
                int id = model.Objects.Single(o => model.GetObjectInfo(o) is SceneryManagerProceduralBuildingItem);
                // The selection is set directly on the static field, with only the object id. The
                // panel reads it when its Facade is set.
                AirportEditorControl.CurrentSelectionInfo = new SelectionInfo { ObjectIDs = new[] { id } };
                var facade = new BuildingBuilder.FacadesDefinition();

                var panel = new FacadeAssignmentControl();
                panel.Facade = facade;

                // Assert.Same shows the building holds the very instance the panel was given, not
                // a copy.
                Assert.Same(facade, ((SceneryManagerProceduralBuildingItem)model.GetObjectInfo(id)).FacadeDefinition);
                // The static selection is cleared so later tests do not start with this building
                // selected.
                AirportEditorControl.CurrentSelectionInfo = null;
                editor.Dispose();
            });
        }

        [Fact]
        public void DownloadOsmKeepsADecimalBuildingHeightUnderACommaDecimalCulture()
        {
            start.AsUIThread(() =>
            {
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                // de-DE uses a comma as its decimal mark and a dot for grouping. A
                // culture-sensitive parse of "12.5" there would yield 125.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    start.Server.OsmMap = "<osm version=\"0.6\">" +
                        "<node id=\"1\" lat=\"47.4600\" lon=\"8.5500\"/><node id=\"2\" lat=\"47.4604\" lon=\"8.5500\"/><node id=\"3\" lat=\"47.4604\" lon=\"8.5506\"/><node id=\"4\" lat=\"47.4600\" lon=\"8.5506\"/>" +
                        "<way id=\"10\"><nd ref=\"1\"/><nd ref=\"2\"/><nd ref=\"3\"/><nd ref=\"4\"/><nd ref=\"1\"/><tag k=\"building\" v=\"hangar\"/><tag k=\"height\" v=\"12.5\"/></way></osm>";
                    var editor = OpenEditor("G" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant());
                    TapField(editor, "fileButton");
                    TapText((ContainerControl)typeof(AirportEditorControl).GetField("fileMenuPage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor), "Download OSM");
                    for (int i = 0; i < 200 && editor.osmDownloadStringBuilder.ToString().StartsWith("Downloading"); i++)
                    {
                        System.Threading.Thread.Sleep(50);
                        Dispatcher.ExecuteInvokes();
                    }

                    var model = AirportEditorControl.SceneryDataModel;
                    // Single proves the download added exactly one procedural building.
                    var building = Assert.Single(model.Objects.Select(id => model.GetObjectInfo(id)).OfType<SceneryManagerProceduralBuildingItem>());
                    // The dot is the decimal point, not a thousands separator: 12.5 m, not 125.
                    Assert.Equal(12.5f, building.Height);
                    start.Server.OsmMap = "<osm version=\"0.6\"/>";
                    editor.Dispose();
                }
                finally
                {
                    // Restored in finally, so a failed assert cannot leave later tests running
                    // under de-DE.
                    System.Globalization.CultureInfo.CurrentCulture = culture;
                }
            });
        }

        /// <summary>
        /// Records each Execute and Undo into a shared list by the action's Name, so the test can
        /// see exactly what the stack ran.
        /// </summary>
        class RecordedAction : ActionBase
        {
            public List<string> Done;
            public override void Execute() { Done.Add(Name); }
            public override void Undo() { Done.Add("undo " + Name); }
        }

        // An edit made after an undo ends the redo history, so Redo does not bring the undone edit back.
        [Fact]
        public void RedoAfterANewEditLeavesTheUndoneEditUndone()
        {
            start.AsUIThread(() =>
            {
                var done = new List<string>();
                // The expected list holds only "undo first". That shows Push adds the action
                // without calling Execute, and that Redo below runs nothing.
                UndoRedoStack.Push(new RecordedAction { Name = "first", Done = done });
                UndoRedoStack.Undo();
                UndoRedoStack.Push(new RecordedAction { Name = "second", Done = done });
                UndoRedoStack.Redo();
                Assert.Equal(new[] { "undo first" }, done);
            });
        }
    }
}
