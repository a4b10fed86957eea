using System;
using Alvatec.Input;

namespace Alvatec.Inputs
{
    /// <summary>
    /// Controller button.
    /// </summary>
    public class ControllerButton : IControllerButton
    {
        #region Events
        #pragma warning disable
        /// <summary>
        /// These events are declared but never raised within this class.
        /// </summary>
        public event EventHandler ButtonReleased;
        public event EventHandler ButtonPressed;
        public event EventHandler ButtonRepeat;
        #pragma warning restore
        #endregion
        #region Properties

        /// <summary>
        /// Associated controller.
        /// </summary>
        public IController Controller { get; }

        /// <summary>
        /// Button index or id.
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Is the button currently pressed.
        /// </summary>
        public bool Pressed { get; }

        /// <summary>
        /// Button current state.
        /// </summary>
        public eButtonState State { get; }
        #endregion
    }
}
