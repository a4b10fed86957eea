/*
 * Defines an IControllerAxis for a GameController pad. It is constructed from its
 * iOSGamePadController, a name and two GCControllerButtonInput elements, and keeps them in private
 * fields. Its identity properties are get-only.
 */
using Alvatec.Input;
using System;

namespace Alvatec.Inputs
{
    using GameController;

    public class iOSGamePadAxis : IControllerAxis
    {
        private iOSGamePadController _controller;
        private GCControllerButtonInput axis1, axis2;
        private string _name;
        private JoystickAxisType _axisType;
        public event EventHandler ButtonReleased
        {
            add { }
            remove { }
        }

        public event EventHandler ButtonPressed
        {
            add { }
            remove { }
        }

        public IController Controller { get; }

        public int Index { get; }

        public string Name { get; }

        /// <summary>
        /// Axis and Value have setters only, so this type lets callers write them but not read them
        /// back.
        /// </summary>
        public JoystickAxisType Axis
        {
            set
            {
            }
        }

        public int Value
        {
            set
            {
            }
        }

        public iOSGamePadAxis(iOSGamePadController controller, string name, GCControllerButtonInput axis1, GCControllerButtonInput axis2)
        {

        }
        
    }
}
