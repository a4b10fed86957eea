/*
 * Holds an axis's data: index, name, owning controller, which JoystickAxisType it reports, and an
 * int Value stored with no range check.
 */
using System;
using Alvatec.Input;
using Microsoft.Xna.Framework;

namespace Alvatec.Inputs
{
	public class NetworkJoystickAxis : IControllerAxis
	{
		public int Index { get; set; }
        public IController Controller { get; set; }
        public string Name { get; set; }

        private int _value;
        public JoystickAxisType Axis { get; set; }
        public int Value
        {
            get => _value;
            set
            {
                _value = value;
            }
        }

        /// <summary>
        /// The constructor requires a NetworkJoystickController, but the Controller setter later
        /// accepts any IController.
        /// </summary>
        public NetworkJoystickAxis(NetworkJoystickController controller)
        {
            Controller = controller;
        }
    }
}
