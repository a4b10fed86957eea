using System;
using Alvatec.Input;

namespace Alvatec.Inputs
{
    /// <summary>
    /// Axis share
    /// </summary>
    public class AccelerometerAxis : IControllerAxis
    {
        #region Private Members

        #pragma warning disable
        /// <summary>
        /// These fields are declared but never written in this class, so every getter returns its
        /// default: 0, null or None.
        /// </summary>
        private int index;
        private IController controller;
        private string name;
        private JoystickAxisType axis;
        private int currentValue;
        #pragma warning restore

        #endregion
        #region Properties

        /// <summary>
        /// Index
        /// </summary>
        public int Index
        {
            // Index, Controller and Name come from IControllerAxis.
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
        /// Controller axis.
        /// </summary>
        public JoystickAxisType Axis
        {
            get
            {
                return axis;
            }

            set
            {
                // Disable backing field warning
                #pragma warning disable 209
            }
        }

        /// <summary>
        /// Value
        /// </summary>
        public int Value
        {
            // The value is held as an int, so any fractional tilt is lost before it reaches this
            // property.
            get
            {
                return currentValue;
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
        /// Creates a new instance of the AccelerometerAxis class.
        /// </summary>
        /// <param name="controller">Parent controller</param>
        public AccelerometerAxis(AccelerometerController controller)
        {
            
        }

        #endregion

    }
}
