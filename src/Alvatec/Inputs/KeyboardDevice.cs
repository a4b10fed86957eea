/*
 * Keeps two keyboard snapshots so a key's edge can be classified. Update moves the current
 * snapshot to _previousState and reads a new one from InputManager.FrameKeyboard. GetKeyState then
 * compares the two snapshots, so Update must run once per frame before any queries.
 */
using Microsoft.Xna.Framework.Input;
using Alvatec.Framework;
using Alvatec.InfiniteRunway;
using Alvatec.Input;
using System;
using System.Collections.Generic;

namespace Alvatec.Inputs
{
    public class KeyboardDevice : IControllerDevice
    {
        KeyboardController _controller;
        KeyboardState _state, _previousState;

        public void CreateDevice(IntPtr handle)
        {
        }

        public void Destroy()
        {
        }

        public void Update(float dt)
        {
            // The copy must come before the new read; in the other order both snapshots would
            // match, and Pressed and Released would never be returned.
            _previousState = _state;
            _state = InputManager.FrameKeyboard;
        }

        /// <summary>
        /// Pressed and Released hold for the one update in which the key changed.
        /// </summary>
        public eButtonState GetKeyState(Key key)
        {
            bool down = _state.IsKeyDown(key), wasDown = _previousState.IsKeyDown(key);
            // Down now and up before gives Pressed; down in both gives Down; up now but down
            // before gives Released; up in both gives Up.
            return down ? (wasDown ? eButtonState.Down : eButtonState.Pressed) : (wasDown ? eButtonState.Released : eButtonState.Up);
        }

        public IControllerAxis FindControllerAxis(Guid controllerDeviceID, string controllerObjectName)
        {
            return null;
        }

        public IControllerButton FindControllerButton(Guid controllerDeviceID, string controllerObjectName)
        {
            return null;
        }

        public event EventHandler ButtonPressed;

        public IEnumerable<IController> Controllers { get; }

        public void AddDevice(IController controller)
        {
            // The as cast sets _controller to null, rather than throwing, when the argument is not
            // a KeyboardController.
            _controller = controller as KeyboardController;
        }
    }
}
