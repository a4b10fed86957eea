using System;
using Alvatec.Input;

namespace Alvatec.Inputs
{
    /// <summary>
    /// iOS Game Pad Button
    /// </summary>
    public class iOSGamePadButton : IControllerButton
    {
        #region Private Members

        /// <summary>
        /// Associated controller.
        /// </summary>
        private iOSGamePadController controller;

        /// <summary>
        /// The iOS GC button.
        /// </summary>
        private GameController.GCControllerButtonInput button;

        /// <summary>
        /// Name of the button
        /// </summary>
        private string name;

        /// <summary>
        /// Current button state.
        /// </summary>
        private eButtonState state;

        /// <summary>
        /// Last button state.
        /// </summary>
        private bool lastState;

        /// <summary>
        /// Pressed
        /// </summary>
        private bool pressed;

        #endregion
        #region Constructor

        /// <summary>
        /// Creates a new instance of the iOSGamePadButton class.
        /// </summary>
        /// <param name="controller">Parent controller</param>
        /// <param name="name">Name of the button.</param>
        /// <param name="button">The iOS GC button.</param>
        public iOSGamePadButton(iOSGamePadController controller, string name, GameController.GCControllerButtonInput button)
        {
            
        }

        #endregion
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
        #region Internals
        /// <summary>
        /// Set the current state.
        /// </summary>
        /// <param name="dt">Delta time</param>
        internal void SetState(float dt)
        {           
        }
        #endregion
    }
}
