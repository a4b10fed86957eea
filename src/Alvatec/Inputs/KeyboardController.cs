/*
 * Describes a keyboard as an IController: its name, device id, axes, buttons, POV controllers,
 * virtual flag and device type are get-only properties, and Update(dt) is the per-frame hook.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Alvatec.Framework;
using Alvatec.Input;

namespace Alvatec.Inputs
{
    public class KeyboardController : IController
    {
        public KeyboardController()
        {
        }

        public string Name { get; }

        public Guid DeviceID { get; }

        public IEnumerable<IControllerAxis> Axes { get; }

        public IEnumerable<IControllerButton> Buttons { get; }

        public IEnumerable<IControllerPOV> PovControllers { get; }

        public void Update(float dt)
        {
        }

        public bool IsVirtual { get; }

        public InputDeviceType DeviceType { get; }
    }

}
