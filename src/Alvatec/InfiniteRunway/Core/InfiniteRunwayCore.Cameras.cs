/*
 * Holds the camera containers, tracks which container and camera are current, updates the current
 * camera each frame and announces switches. InitializeCameras must run first, since the step
 * methods read CurrentCameraContainer directly. UpdateCameras advances the camera, rebuilds
 * ShadingData from it with the near and far planes, and hands the resulting position and matrices
 * to Earth. Every switch records the outgoing camera, changes the container or its camera, then
 * calls SwitchCamera to deactivate the old camera, activate the new one and raise CameraChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// The cameras, in containers (inside the cabin, on the ground, ...), one of them current, and
    /// the shading data of what the current camera sees.
    /// </summary>
    public partial class InfiniteRunwayCore
    {
        public const double NearPlane = 0.1, FarPlane = 100000;

        public event EventHandler CameraChanged;

        public event EventHandler CameraListChanged;

        public List<CameraContainer> CameraContainers { get; } = new List<CameraContainer>();

        public CameraContainer CurrentCameraContainer { get; private set; }

        public CameraBase CurrentCamera => CurrentCameraContainer?.CurrentCamera;

        public ShadingData ShadingData { get; } = new ShadingData();

        partial void InitializeCameras()
        {
            CameraContainers.Add(new InsideCameras());
            CameraContainers.Add(new GroundCameras());
            CurrentCameraContainer = CameraContainers[0];
            CameraListChanged?.Invoke(this, EventArgs.Empty);
        }

        partial void UpdateCameras(float dt)
        {
            // With no current camera, the camera, the shading data and the planet's view all stay
            // as they were last frame.
            if (CurrentCamera == null)
                return;
            CurrentCamera.Update(dt);
            ShadingData.Update(CurrentCamera, NearPlane, FarPlane);
            // The planet picks and culls its tiles for what the camera sees.
            Earth.SetCameraPosition(ShadingData.cameraPositionD);
            Earth.SetViewProjection(ref ShadingData.viewD, ref ShadingData.RenderProj.projectionD, ref ShadingData.RenderProj.cameraSpaceViewProjectionD);
        }

        /// <summary>
        /// Makes the camera current, with the container that holds it.
        /// </summary>
        public void SetCurrentCamera(CameraBase camera)
        {
            CameraBase outgoing = CurrentCamera;
            // First throws InvalidOperationException when no container holds the camera; if
            // several hold it, the earliest in the list is chosen.
            CurrentCameraContainer = CameraContainers.First(c => c.Cameras.Contains(camera));
            CurrentCameraContainer.CurrentCamera = camera;
            SwitchCamera(outgoing);
        }

        public void SetCurrentCameraContainer(Type type)
        {
            CameraBase outgoing = CurrentCamera;
            // Only the container changes: it keeps whatever camera it last had current, so
            // returning to a container resumes that camera. First throws when no container has
            // exactly this type, and a subclass does not match.
            CurrentCameraContainer = CameraContainers.First(c => c.GetType() == type);
            SwitchCamera(outgoing);
        }

        public void NextCamera()
        {
            StepCamera(1);
        }

        public void PreviousCamera()
        {
            StepCamera(-1);
        }

        public void NextCameraContainer()
        {
            StepContainer(1);
        }

        public void PreviousCameraContainer()
        {
            StepContainer(-1);
        }

        private void StepCamera(int step)
        {
            var cameras = CurrentCameraContainer.Cameras;
            if (cameras.Count == 0)
                return;
            // Count is added before the modulo so a backward step from index 0 stays non-negative:
            // with 3 cameras, (0 - 1 + 3) % 3 = 2, the last camera.
            int index = (cameras.IndexOf(CurrentCameraContainer.CurrentCamera) + step + cameras.Count) % cameras.Count;
            SetCurrentCamera(cameras[index]);
        }

        private void StepContainer(int step)
        {
            CameraBase outgoing = CurrentCamera;
            int index = (CameraContainers.IndexOf(CurrentCameraContainer) + step + CameraContainers.Count) % CameraContainers.Count;
            CurrentCameraContainer = CameraContainers[index];
            SwitchCamera(outgoing);
        }

        /// <summary>
        /// The camera that was current stops and the one that is current now starts.
        /// </summary>
        private void SwitchCamera(CameraBase outgoing)
        {
            // When the camera is unchanged, for example after stepping in a container with one
            // camera, it is neither deactivated nor activated again, yet CameraChanged still
            // fires.
            if (outgoing != CurrentCamera)
            {
                outgoing?.Deactivate();
                CurrentCamera?.Activate();
            }
            CameraChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
