using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class AirportEditorTests
    {
        readonly GameStart start;

        public AirportEditorTests(GameStart start)
        {
            this.start = start;
        }

        // The editor opens on the situation's start airport, as the scenery editor page shows it.
        static AirportEditorControl OpenEditor(string icao)
        {
            var airport = new AirportDefinition { ICAO = icao, Name = icao, Location = new Coordinate(8.55, 47.46) };
            InfiniteRunwayCore.Instance.RunSituation.StartLocation = new SituationStartLocation { AirportDefinition = airport, Location = airport.Location };
            new JoystickPanningArea();
            // The page's camera looks at the airport.
            Alvatec.Framework.Geodesy.LatLonToWorld(Alvatec.Framework.Ellipsoid.Default, Alvatec.Framework.MathHelperD.ToRadians(47.46), Alvatec.Framework.MathHelperD.ToRadians(8.55), 430, out var target, out var up);
            var camera = new SceneryEditorCamera(false) { UseTargetPosition = true, TargetPosition = target, Location = new Coordinate(8.55, 47.46, 1000) };
            InfiniteRunwayCore.Instance.CameraContainers.OfType<GroundCameras>().First().AddCamera(camera);
            InfiniteRunwayCore.Instance.SetCurrentCamera(camera);
            return new AirportEditorControl();
        }

        static void TapField(AirportEditorControl editor, string button)
        {
            PageNavigationTests.Tap((UIControl)typeof(AirportEditorControl).GetField(button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(editor));
        }

        // The package as File > Save left it in the airport files cache.
        static AirportPackageDataModel Saved(string icao)
        {
            var saved = new AirportPackageDataModel();
            Assert.True(saved.Load(icao, SceneryEditor.CurrentAirport));
            return saved;
        }

        [Fact]
        public void AStartLocationAddedFromTheLibraryAtTheCursorIsSavedWithThePackage()
        {
            start.AsUIThread(() =>
            {
                string icao = "A" + Guid.NewGuid().ToString("N").Substring(0, 7).ToUpperInvariant();
                var editor = OpenEditor(icao);
                ((GroupFlowLayoutControl)editor.FindControl("modelsFlowLayoutControl")).SelectedItem = "Start Location";
                SceneryEditor.SetCursorPosition(47.461, 8.552);
                var library = (FlowLayoutControl)editor.FindControl("libraryFlowControl");
                PageNavigationTests.Tap(library.Controls.OfType<Button>().First(b => b.Text == "Add Object"));

                var placed = (SceneryManagerStartLocation)AirportEditorControl.SceneryDataModel.GetObjectInfo(Assert.Single(AirportEditorControl.SceneryDataModel.StartLocations));
                Assert.Equal(47.461, placed.latitude, 6);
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
                int line = model.AddTaxiwayLine(nodes, "A");
                // The line is picked, then its first node, as a tap on a node in shape editing does.
                editor.SelectItems(new SelectionInfo { ObjectIDs = new[] { line }, Type = SelectionType.Object });
                editor.SelectItems(new SelectionInfo { ObjectIDs = new[] { line }, PointIndices = new[] { 0 }, Type = SelectionType.Point });
                AirportEditorControl.CurrentSelectionInfo.Type = SelectionType.Point;
                // A frame of the editor while the editor's session plays offers Insert Point for the selected node.
                var state = InfiniteRunwayCore.Instance.GameState;
                InfiniteRunwayCore.Instance.GameState = GameState.Playing;
                editor.Update(0.016f);
                InfiniteRunwayCore.Instance.GameState = state;
                TapField(editor, "insertPointButton");
                TapField(editor, "fileButton");
                TapField(editor, "saveFileButton");

                var saved = Saved(icao);
                var savedLine = (PathBasedSceneryItem)saved.GetObjectInfo(Assert.Single(saved.TaxiwayLines));
                Assert.Equal(3, savedLine.Coordinates.Count);
                Assert.Equal(8.551, savedLine.Coordinates[1].Location.Longitude, 6);
                editor.Dispose();
            });
        }
    }
}
