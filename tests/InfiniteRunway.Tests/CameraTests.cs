using System;
using System.Threading;
using Alvatec.Framework;
using Alvatec.InfiniteRunway.Core;
using Xunit;

namespace InfiniteRunway.Tests
{
    public class CameraTests
    {
        static void AssertNear(Vector3D expected, Vector3D actual)
        {
            Assert.True(Vector3D.Distance(expected, actual) < 1e-6, $"expected {expected}, got {actual}");
        }

        // The aircraft flies level at 1000 m over 47N 8E heading east; a camera set down 30 m behind
        // it (+Z of its frame) looks at it: in view space the aircraft lies on the view axis (-Z)
        // 30 m away. Flying 20 m on, it is 50 m down the axis of the camera that stayed put.
        [Fact]
        public void CameraBehindTheAircraftLooksAtIt()
        {
            Geodesy.LatLonToTagentFrame(Ellipsoid.Default, 47 * Math.PI / 180, 8 * Math.PI / 180, 1000, -Math.PI / 2, 0, 0, out MatrixD frame);
            AircraftBase aircraft = new AircraftBase { TransformationD = frame };
            FixedCamera1 camera = new FixedCamera1("Chase", new Vector3D(0, 0, 30));
            camera.Create();
            camera.TargetAircraft = aircraft;
            camera.Activate();

            camera.Update(0.1);
            AssertNear(new Vector3D(0, 0, -30), Vector3D.Transform(frame.Translation, camera.View));

            aircraft.TransformationD = MatrixD.CreateTranslation(0, 0, -20) * frame;
            camera.Update(0.1);
            AssertNear(new Vector3D(0, 0, -50), Vector3D.Transform(aircraft.TransformationD.Translation, camera.View));
        }
    }

    // The core's ground cameras are the chase camera, then the flyby camera: the next-camera command
    // steps from one to the other and from the last back to the first. The core makes its cameras
    // while it loads, before the parts that need a graphics device.
    [Collection("Instruments")]
    public class CameraSwitchTests
    {
        [Fact]
        public void NextCameraCommandCyclesThroughTheCameras()
        {
            InfiniteRunwayCore core = new InfiniteRunwayCore(null);
            Assert.True(SpinWait.SpinUntil(() => core.CurrentCameraContainer != null, TimeSpan.FromSeconds(30)));
            CommandsManager commands = new CommandsManager();
            commands.Initialize();
            core.SetCurrentCameraContainer(typeof(GroundCameras));
            Assert.Equal("Chase", core.CurrentCamera.ToString());

            commands.NextCameraCommand.Execute();
            Assert.Equal("Flyby", core.CurrentCamera.ToString());

            commands.NextCameraCommand.Execute();
            Assert.Equal("Chase", core.CurrentCamera.ToString());
        }
    }
}
