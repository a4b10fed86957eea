using Microsoft.Xna.Framework.Input;
using Alvatec.Framework;
using Alvatec.Input;
using System;
using System.Collections.Generic;

namespace Alvatec.Inputs
{
    /// <summary>
    /// Holds at most one KeyboardController; Controllers is never filled.
    /// </summary>
    public class KeyboardDevice : IControllerDevice
    {
        KeyboardController _controller;

        public void CreateDevice(IntPtr handle)
        {
        }

        public void Destroy()
        {
        }

        public void Update(float dt)
        {
        }

        public event EventHandler ButtonPressed;

        public IEnumerable<IController> Controllers { get; }

        public void AddDevice(IController controller)
        {
            // A controller of any other type leaves _controller null rather than throwing.
            _controller = controller as KeyboardController;
        }
    }
}
