using System.Linq;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Game")]
    public class SceneryEditorPageTests
    {
        readonly GameStart start;

        public SceneryEditorPageTests(GameStart start)
        {
            this.start = start;
        }

        // The editor page looks at the start airport through its free editor camera; its camera
        // button lists every camera container with its cameras and starts on the current
        // container, and its menu button pauses and resumes the simulation.
        [Fact]
        public void OpensOnTheFreeEditorCameraListsTheCamerasAndItsMenuButtonPauses()
        {
            start.AsUIThread(() =>
            {
                var core = InfiniteRunwayCore.Instance;
                var previousCamera = core.CurrentCamera;
                var airport = new AirportDefinition { ICAO = "LSZH", Name = "Zurich", Location = new Coordinate(8.55, 47.46) };
                core.RunSituation.StartLocation = new SituationStartLocation { AirportDefinition = airport, Location = airport.Location };
                new JoystickPanningArea();

                var page = new SceneryEditorPage();
                try
                {
                    Assert.IsType<SceneryEditorCamera>(core.CurrentCamera);
                    var cameraJog = (JogControl)page.FindControl("cameraButton");
                    Assert.Equal(core.CameraContainers.Select(c => (object)c), cameraJog.Items.Select(i => i.Tag));
                    Assert.Same(core.CurrentCameraContainer, cameraJog.SelectedItem.Tag);
                    var ground = cameraJog.Items.Single(i => i.Tag is GroundCameras);
                    Assert.Equal(((GroundCameras)ground.Tag).Cameras.Select(c => (object)c), ground.Children.Select(i => i.Tag));

                    bool paused = core.IsPaused;
                    PageNavigationTests.Tap(page.FindControl("menuButton"));
                    Assert.Equal(!paused, core.IsPaused);
                    PageNavigationTests.Tap(page.FindControl("menuButton"));
                    Assert.Equal(paused, core.IsPaused);
                }
                finally
                {
                    // The page's editor cameras leave the shared game's ground cameras.
                    core.CameraContainers.OfType<GroundCameras>().First().Cameras.RemoveAll(c => c is SceneryEditorCamera);
                    core.SetCurrentCamera(previousCamera);
                }
            });
        }
    }
}
