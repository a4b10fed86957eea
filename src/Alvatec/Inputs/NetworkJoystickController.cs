/*
 * Lets outside code supply the controller's axes, buttons and POV lists. The public properties are
 * set-only and store each list by reference, and readers get the lists back only through the
 * explicit IController members.
 */
using Alvatec.Framework;
using Alvatec.Input;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Alvatec.Inputs
{
    public class NetworkJoystickController : IController
    {
        private List<IControllerAxis> _axes;
        private List<IControllerPOV> _povControllers;
        private List<IControllerButton> _buttons;
        /// <summary>
        /// Stores the caller's list itself, so later changes the caller makes to it show through
        /// IController.Axes.
        /// </summary>
        public List<IControllerAxis> Axes { set => _axes = value; }
        public List<IControllerPOV> PovControllers { set => _povControllers = value; }
        public List<IControllerButton> Buttons { set => _buttons = value; }

        public InputDeviceType DeviceType { get; }
        public string Name { get; }
        public System.Guid DeviceID { get; }
        /// <summary>
        /// Returns null until the matching setter has been called.
        /// </summary>
        IEnumerable<IControllerAxis> IController.Axes => _axes;
        IEnumerable<IControllerButton> IController.Buttons => _buttons;
        IEnumerable<IControllerPOV> IController.PovControllers => _povControllers;

        public bool IsVirtual => false;

        public NetworkJoystickController()
        {
            
        }

        public void Update(float dt)
        {
        }
    }
}
