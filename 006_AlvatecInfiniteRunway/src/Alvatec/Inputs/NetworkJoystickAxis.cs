using System;
using Alvatec.Input;
using Microsoft.Xna.Framework;

namespace Alvatec.Inputs
{
	/// <summary>
	/// Axis whose values are pushed in from the network; readers only see it through the setters.
	/// </summary>
	public class NetworkJoystickAxis : IControllerAxis
	{
		public int Index { private get; set; }
        public IController Controller { private get; set; }
        public string Name { private get; set; }

        private int _value;
        public JoystickAxisType Axis { private get; set; }
        /// <summary>
        /// Incoming values are dropped, so _value never changes from zero.
        /// </summary>
        public int Value
        {
            set
            {
            }
        }

        /// <summary>
        /// Only the owning controller is set; Index, Name and Axis keep their defaults until
        /// assigned.
        /// </summary>
        public NetworkJoystickAxis(NetworkJoystickController controller)
        {
            Controller = controller;
        }
    }
}
