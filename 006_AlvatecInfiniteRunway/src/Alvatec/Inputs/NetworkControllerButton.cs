using System;
using Alvatec.Input;

namespace Alvatec.Inputs
{
    /// <summary>
    /// Button fed from the network; all three events start with an empty delegate so raising them
    /// needs no null check.
    /// </summary>
    public class NetworkControllerButton : IControllerButton
    {
        private eButtonState state;

        public event EventHandler ButtonReleased = delegate { };
        public event EventHandler ButtonRepeat = delegate { };
        public event EventHandler ButtonPressed = delegate { };

        public IController Controller { private get; set; }
        public int Index { private get; set; }
        public string Name { private get; set; }
        public bool Pressed { private get; set; }

        /// <summary>
        /// Write-only; the stored state is not read anywhere in this class.
        /// </summary>
        public eButtonState State
        {
            set => state = value;
        }

        public NetworkControllerButton()
        {
        }
    }
}
