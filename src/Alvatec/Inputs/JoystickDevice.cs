/*
 * Declares the joystick input device as an IControllerDevice. It keeps a list of IController
 * instances and a Stopwatch for timing controller refreshes, and has an InitializeCommands step
 * that takes an iOSGamePadController from the GameController-backed inputs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Alvatec.Framework;
using Alvatec.Input;
using Microsoft.Xna.Framework;

namespace Alvatec.Inputs
{
    using GameController;


    public class JoystickDevice : IControllerDevice
    {
        private List<IController> controllers;
        Stopwatch controllerRefreshTimer;

        public event EventHandler ButtonPressed
        {
            add
            { }
            remove
            { }
        }

        public IEnumerable<IController> Controllers { get; }

        public void CreateDevice(IntPtr handle)
        {
        }

        private void AddDevices()
        {
        }

        private void InitializeCommands(iOSGamePadController gamePadController)
        {
        }

        public void Update(float dt)
        {
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// The parameter accepts any IController, whereas KeyboardDevice.AddDevice keeps only a
        /// KeyboardController.
        /// </summary>
        public void AddDevice(IController controller)
        {
        }

        public JoystickDevice()
        {
        }
    }
}
