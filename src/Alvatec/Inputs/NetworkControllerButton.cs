/*
 * Holds a controller button's data as public settable members: owning controller, index, name,
 * pressed flag, and a State backed by a private field.
 */
using System;
using Alvatec.Input;

namespace Alvatec.Inputs
{
    public class NetworkControllerButton : IControllerButton
    {
        private eButtonState state;

        /// <summary>
        /// Each event starts with an empty delegate, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event EventHandler ButtonReleased = delegate { };
        public event EventHandler ButtonRepeat = delegate { };
        public event EventHandler ButtonPressed = delegate { };

        public IController Controller { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        public bool Pressed { get; set; }

        public eButtonState State
        {
            get => state;
            set => state = value;
        }

        public NetworkControllerButton()
        {
        }
    }
}
