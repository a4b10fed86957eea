using System;
using System.Collections.Generic;
using Alvatec;
using System.Runtime.Serialization.Json;

using Alvatec.Framework;
using Alvatec.Input;
using Alvatec.Inputs;

using Alvatec.IO;
using Alvatec.Logging;

namespace Alvatec.InfiniteRunway.Core
{
    public class InputService : IInputService
    {
        static InputService()
        {
        }

        List<SimulatorCommand> _commands = new List<SimulatorCommand>();
        FlightCommands iex;
        KeyboardDevice keyboard;
        IControllerDevice _joystickDevice;
        MouseDevice iey;
        bool iez;
        static InputService ifa;

        const string InputSettingsFilename = "InputSettings.pbf";

        InputSettings inputSettings;

        public static event EventHandler ButtonPressed = delegate { };
        public static event EventHandler DeviceListUpdated = delegate { };

        public List<SimulatorCommand> Commands { get; }

        public FlightCommands FlightCommands
        {
            set
            {
            }
        }

        public KeyboardDevice Keyboard
        {
            set
            {
            }
        }

        public IControllerDevice JoystickDevice
        {
            set
            {
            }
        }

        public MouseDevice MouseDevice
        {
            set
            {
            }
        }

        public bool DisableCommands
        {
            set
            {
            }
        }


        public static InputService Instance { get; private set; }

        public void SaveSettings()
        {
        }

        public void LoadSettings()
        {
        }

        public InputService(IntPtr handle)
        {
        }

		void RegisterStates()
        {
        }
		

		void ApplySettings()
		{
		}
		

		public void RegisterCommand(SimulatorCommand command)
        {
        }

        public void ConfigureJoystick(bool force = false, object commandFilter = null)
        {
        }

        void AssignButton(SimulatorCommand command, IControllerButton controllerButton)
        {
        }

        public void AssignAxis(SimulatorCommand command, IControllerAxis controllerAxis)
        {
        }

        public void AssignKey(SimulatorCommand command, Key key, bool alternate)
        {
        }

        void RemovePreviousButtonAssignment(IControllerButton controllerButton)
        {
        }

        internal void RemovePreviousAxisAssignment(IControllerAxis axis)
        {
        }

        public void Update(float p)
        {
        }

        public void UpdateCompleted()
        {
        }

        internal void Destroy()
        {
        }

        internal void OnDeviceUpdate()
        {
        }

        internal void RestoreDefaults()
        {
        }
    }

}
