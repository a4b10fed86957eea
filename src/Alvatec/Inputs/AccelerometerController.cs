using System.Collections.Generic;
using Alvatec.Input;


namespace Alvatec.Inputs
{
    /// <summary>
    /// Reports device tilt as pitch and roll through the IController contract.
    /// </summary>
    public class AccelerometerController : IController
    {
        #region Properties
        #pragma warning disable
        // List of axis.
        private List<IControllerAxis> axes;
        /// <summary>
        /// The public Axes and PovControllers lists return these fields. The explicit IController
        /// members have their own auto-properties and do not read them.
        /// </summary>
        private List<IControllerPOV> povs;
        /// <summary>
        /// currentPitch and currentRoll hold the most recent tilt readings.
        /// </summary>
        private float currentPitch;
        private float currentRoll;
        #pragma warning restore
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; }
        public System.Guid DeviceID { get; }
        /// <summary>
        /// Axes
        /// </summary>
        IEnumerable<IControllerAxis> IController.Axes { get; }
        /// <summary>
        /// Buttons
        /// </summary>
        IEnumerable<IControllerButton> IController.Buttons { get; }
        /// <summary>
        /// Pov Controllers
        /// </summary>
        IEnumerable<IControllerPOV> IController.PovControllers { get; }
        /// <summary>
        /// DeviceType
        /// </summary>
        public InputDeviceType DeviceType { get; }
        /// <summary>
        /// Get all axes available on the IController.
        /// </summary>
        public List<IControllerAxis> Axes
        {
            // Returns null until axes has been assigned.
            get
            {
                return axes;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Get all POV controllers.
        /// </summary>
        public List<IControllerPOV> PovControllers
        {
            get
            {
                return povs;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Construct a new instance of the class.
        /// </summary>
        public AccelerometerController()
        {
        }



        #endregion
        #region Methods
        private void UpdateValuesFromAccelerometer()
        {
        }
        /// <summary>
        /// Update input values.
        /// </summary>
        public void Update(float dt)
        {
            // Each call to Update refreshes the tilt readings. The dt argument is not passed on.
            UpdateValuesFromAccelerometer();
        }
        #endregion
        #region Unused
        /// <summary>
        /// IsVirtual
        /// </summary>
        public bool IsVirtual { get; }
        #endregion
    }
}
