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
    public class PovController : IControllerPOV
    {
        #region Properties

        /// <summary>
        /// Index
        /// </summary>
        public int Index { get; }

        /// <summary>
        /// Controller
        /// </summary>
        public IController Controller { get; }
        
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; }

        public Microsoft.Xna.Framework.Vector2 Value { get; }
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
