using System;
using Alvatec.Input;
using Microsoft.Xna.Framework;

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
    public partial class ScreenPovController : IControllerPOV
    {
        #region Properties

        /// <summary>
        /// Index
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Controller
        /// </summary>
        public IController Controller
        {
            get
            {
                return controller;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Returns the two-dimensional hat position held in _Value.
        /// </summary>
        public Vector2 Value
        {
            get
            {
                return _Value;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        #endregion
        #region Private Members
        #pragma warning disable
		/// <summary>
		/// These fields are never written inside this file, so the getters above return defaults
		/// unless another part of this partial class assigns them.
		/// </summary>
		private int index;
		private IController controller;
		private string name;
		private Vector2 _Value;
        #pragma warning restore
        #endregion
        #region Constructor
        /// <summary>
        /// New instance of the ScreenPov class.
        /// </summary>
        /// <param name="controller"></param>
        public ScreenPovController(AccelerometerController controller)
        {
			
        }

        #endregion
        #region Methods

        /// <summary>
        /// Update input values.
        /// </summary>
        public void Update()
        {
        }
        /// <summary>
        /// Public entry point for resetting the hat value. The method body is empty in this file.
        /// </summary>
        public void ResetValue()
        {
        }
        #endregion
    }
}
