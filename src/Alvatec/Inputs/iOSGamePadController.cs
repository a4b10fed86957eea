/*
 * Wraps a GameController GCController as an IController. It has private lists of iOSGamePadAxis,
 * iOSGamePadButton and iOSGamePadPovController elements and public get-only sequences for axes,
 * buttons and POV controllers.
 */
using System.Collections.Generic;
using Alvatec.Input;

namespace Alvatec.Inputs
{
    using GameController;

    public class iOSGamePadController : IController
    {
        private GCController controller;
        private List<iOSGamePadAxis> axes;
        private List<iOSGamePadButton> buttons;
        private List<iOSGamePadPovController> povControllers;
        /// <summary>
        /// Set-only, so the wrapped GCController can be replaced but not read back through this
        /// property.
        /// </summary>
        public GCController Controller
        {
            set
            {
            }
        }

        public iOSGamePadController(GCController controller)
        {
        }

        public string Name { get; }

        public void Update(float dt)
        {
        }

        public IEnumerable<IControllerAxis> Axes { get; }

        public IEnumerable<IControllerButton> Buttons { get; }

        public IEnumerable<IControllerPOV> PovControllers { get; }

        public bool IsVirtual { get; }

        public InputDeviceType DeviceType { get; }
    }

}
