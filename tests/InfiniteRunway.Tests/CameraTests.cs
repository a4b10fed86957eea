using System;
using System.Threading;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.InfiniteRunway.Core;
using Microsoft.Xna.Framework;
using Xunit;

namespace InfiniteRunway.Tests
{
    [Collection("Instruments")]
    public class CameraTests
    {
        // Cameras tell the running core when they show or hide the aircraft model.
        public CameraTests()
        {
            new InfiniteRunwayCore(null);
        }

        // The aircraft flies level at 1000 m over 47N 8E heading east.
        static MatrixD AircraftFrame()
        {
            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, 47 * Math.PI / 180, 8 * Math.PI / 180, 1000, -Math.PI / 2, 0, 0, out MatrixD frame);
            return frame;
        }

        static void AssertNear(Vector3D expected, Vector3D actual)
        {
            Assert.True(Vector3D.Distance(expected, actual) < 1e-6, $"expected {expected}, got {actual}");
        }

        // A camera riding 30 m behind (+Z of the aircraft's frame) and 5 m above the aircraft,
        // pitched down by atan(5/30), has it on its view axis (-Z) sqrt(30^2 + 5^2) m away, also
        // after the aircraft has flown 100 m on and turned a quarter.
        [Fact]
        public void FollowCameraBehindTheAircraftLooksAtIt()
        {
            MatrixD frame = AircraftFrame();
            AircraftBase aircraft = new AircraftBase { TransformationD = frame };
            OnboardSubCamera camera = new OnboardSubCamera(new AircraftCameraDefinition { CameraName = "Follow", Position = new Vector3(0, 5, 30), AngleX = -(float)Math.Atan2(5, 30) });
            camera.Create();
            camera.TargetAircraft = aircraft;
            camera.Activate();
            Vector3D seen = new Vector3D(0, 0, -Math.Sqrt(925));

            camera.Update(0.1);
            AssertNear(seen, Vector3D.Transform(frame.Translation, camera.View));

            aircraft.TransformationD = MatrixD.CreateRotationY(Math.PI / 2) * MatrixD.CreateTranslation(0, 0, -100) * frame;
            camera.Update(0.1);
            AssertNear(seen, Vector3D.Transform(aircraft.TransformationD.Translation, camera.View));
        }

        // A camera set down 30 m behind the aircraft looks at it from there: 30 m down its view
        // axis, and 50 m once the aircraft has flown 20 m on.
        [Fact]
        public void FlybyCameraStaysWhereItWasSetDownAndLooksAtTheAircraft()
        {
            MatrixD frame = AircraftFrame();
            AircraftBase aircraft = new AircraftBase { TransformationD = frame };
            FixedCamera1 camera = new FixedCamera1("Flyby", new Vector3D(0, 0, 30));
            camera.Create();
            camera.TargetAircraft = aircraft;
            camera.Activate();

            camera.Update(0.1);
            AssertNear(new Vector3D(0, 0, -30), Vector3D.Transform(frame.Translation, camera.View));

            aircraft.TransformationD = MatrixD.CreateTranslation(0, 0, -20) * frame;
            camera.Update(0.1);
            AssertNear(new Vector3D(0, 0, -50), Vector3D.Transform(aircraft.TransformationD.Translation, camera.View));
        }

        // The formation camera keeps its field of view through an update: the view follows the aircraft and
        // nothing zooms.
        [Fact]
        public void FormationCameraKeepsItsFieldOfViewThroughAnUpdate()
        {
            new JoystickPanningArea();
            FormationCam camera = new FormationCam();
            camera.Create();
            camera.TargetAircraft = new AircraftBase { TransformationD = AircraftFrame() };
            camera.Activate();
            double fov = camera.Fov;

            camera.Update(0.1);
            Assert.Equal(fov, camera.Fov);
        }

        // The renderer draws relative to the camera: the aircraft the camera looks at, less the
        // camera's position, lands in the middle of the screen, 30 m in front, through the
        // camera-space view-projection of the shading data.
        [Fact]
        public void ShadingDataProjectsCameraRelativePositions()
        {
            MatrixD frame = AircraftFrame();
            FixedCamera1 camera = new FixedCamera1("Flyby", new Vector3D(0, 0, 30));
            camera.Create();
            camera.TargetAircraft = new AircraftBase { TransformationD = frame };
            camera.Activate();
            camera.Update(0.1);

            var shading = InfiniteRunwayCore.Instance.ShadingData;
            shading.Update(camera, 0.1, 100000, 1.5f);
            Vector4 clip = Vector4.Transform((frame.Translation - shading.cameraPositionD).ToVector3(), shading.RenderProj.cameraSpaceViewProjectionF);

            Assert.InRange(clip.X / clip.W, -1e-3f, 1e-3f);
            Assert.InRange(clip.Y / clip.W, -1e-3f, 1e-3f);
            Assert.InRange(clip.W, 29.9f, 30.1f);
        }
    }

    // The core's ground cameras are the follow camera, then the flyby camera: the next-camera
    // command steps from one to the other and from the last back to the first. The core makes its
    // cameras while it loads, before the parts that need a graphics device.
    [Collection("Instruments")]
    public class CameraSwitchTests
    {
        [Fact]
        public void NextCameraCommandCyclesThroughTheCameras()
        {
            // The game reads its settings before it makes the core; the core keeps its situation in them.
            ApplicationSettings.Instance ??= new ApplicationSettings();
            InfiniteRunwayCore core = new InfiniteRunwayCore(null);
            Assert.True(SpinWait.SpinUntil(() => core.CurrentCameraContainer != null, TimeSpan.FromSeconds(30)));
            CommandsManager commands = new CommandsManager();
            commands.Initialize();
            // The spotting camera takes its fingers from the HUD's panning area.
            new JoystickPanningArea();
            core.SetCurrentCameraContainer(typeof(GroundCameras));
            Assert.Equal("Follow", core.CurrentCamera.ToString());

            commands.NextCameraCommand.Execute();
            Assert.Equal("Flyby", core.CurrentCamera.ToString());
            Assert.True(core.CurrentCamera.IsActive);

            foreach (string camera in new[] { "Spotting Camera", "Top", "Top", "Follow" })
            {
                commands.NextCameraCommand.Execute();
                Assert.Equal(camera, core.CurrentCamera.ToString());
                Assert.True(core.CurrentCamera.IsActive);
            }
        }
    }
}
