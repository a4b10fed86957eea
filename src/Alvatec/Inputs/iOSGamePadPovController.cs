using System;
using Alvatec.Input;

namespace Alvatec.Inputs
{
    /// <summary>
    /// Virtual POV Controller.
    /// Buttons:
    ///         0   = North
    ///         2   = East
    ///         4   = South
    ///         6   = West
    ///         8   = Origin
    /// </summary>
    public class iOSGamePadPovController : IControllerPOV
    {
        #region Private Members
        #pragma warning disable
        // Associated controller.
        private iOSGamePadController controller;
#pragma warning restore
        #endregion

        #region Constructor

        /// <summary>
        /// New instance of the iOSGamePadPov class.
        /// </summary>
        public iOSGamePadPovController()
        {
        }

        #endregion

        #region Events
        #pragma warning disable
        /// <summary>
        /// This class declares ButtonReleased and ButtonPressed, but has no ButtonRepeat event like
        /// the button classes.
        /// </summary>
        public event EventHandler ButtonReleased;
        public event EventHandler ButtonPressed;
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
        /// Current state.
        /// </summary>
        public eButtonState State { get; }
        #endregion
        #region Methods

        /// <summary>
        /// Update input values.
        /// </summary>
        public void Update()
        {
        }
        #endregion
    }
}
