using System.Collections.Generic;

namespace Alvatec.InfiniteRunway.Core
{
    /// <summary>
    /// A group of cameras the player picks from (those in the cabin, those on the ground, ...),
    /// one of them current.
    /// </summary>
    public class CameraContainer
    {
        public List<CameraBase> Cameras { get; } = new List<CameraBase>();

        public CameraBase CurrentCamera { get; set; }

        public string Name { get; protected set; }

        /// <summary>
        /// Where the container stands in the lists of containers.
        /// </summary>
        public int Index { get; protected set; }

        public bool CanShowHUD
        {
            get { return CurrentCamera != null && CurrentCamera.CanShowHud; }
        }

        /// <summary>
        /// Creates the camera and adds it; the first one added becomes the current one.
        /// </summary>
        public void AddCamera(CameraBase camera)
        {
            camera.Create();
            Cameras.Add(camera);
            if (CurrentCamera == null)
            {
                CurrentCamera = camera;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
