/*
 * Turns keyboard and mouse input into simulator commands. The constructor creates both devices
 * from the window handle and publishes itself as the static Instance. Commands are kept in
 * registration order and bound at registration to their default key. Each frame, Update reads the
 * devices first and then lets every command read its bindings, so commands always see this frame's
 * device state. Axis assignment keeps any axis bound to at most one command. MousePosition reads
 * the mouse device directly, so it needs a non-null MouseDevice.
 */
using System;
using System.Collections.Generic;
using Alvatec;
using System.Runtime.Serialization.Json;

using Alvatec.Framework;
using Alvatec.Input;
using Alvatec.Inputs;
using Alvatec.InfiniteRunway.Inputs;


namespace Alvatec.InfiniteRunway.Core
{
    public class InputService : IInputService
    {
        static InputService()
        {
        }

        /// <summary>
        /// Registered commands, in registration order; Update, axis removal and the Commands
        /// property all work on this same list.
        /// </summary>
        List<SimulatorCommand> _commands = new List<SimulatorCommand>();
        FlightCommands iex;
        KeyboardDevice keyboard;
        IControllerDevice _joystickDevice;
        MouseDevice iey;
        /// <summary>
        /// Backs DisableCommands; while true, Update still reads the devices but skips every
        /// command.
        /// </summary>
        bool iez;
        static InputService ifa;

        const string InputSettingsFilename = "InputSettings.pbf";

        InputSettings inputSettings;

        public static event EventHandler ButtonPressed = delegate { };
        public static event EventHandler DeviceListUpdated = delegate { };

        public List<SimulatorCommand> Commands { get { return _commands; } }

        public FlightCommands FlightCommands
        {
            get { return iex; }
            set
            {
                iex = value;
            }
        }

        public KeyboardDevice Keyboard
        {
            get { return keyboard; }
            set
            {
                keyboard = value;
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
            get { return iey; }
            set
            {
                iey = value;
            }
        }

        public bool DisableCommands
        {
            get { return iez; }
            set
            {
                iez = value;
            }
        }

        public MouseHelper MouseHelper { get; } = new MouseHelper();

        public TouchHelper TouchHelper { get; } = new TouchHelper();

        public MotionHelper MotionHelper { get; } = new MotionHelper();

        public Microsoft.Xna.Framework.Vector2 MousePosition => iey.Position;


        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed service and stays
        /// null until one is built.
        /// </summary>
        public static InputService Instance { get; private set; }

        public void SaveSettings()
        {
        }

        public void LoadSettings()
        {
        }

        /// <summary>
        /// The keyboard needs the window handle before it can be used, so CreateDevice runs here,
        /// ahead of any Update.
        /// </summary>
        public InputService(IntPtr handle)
        {
            Instance = this;
            iex = new FlightCommands();
            keyboard = new KeyboardDevice();
            keyboard.CreateDevice(handle);
            iey = new MouseDevice();
        }

		void RegisterStates()
        {
        }
		

		void ApplySettings()
		{
		}
		

		/// <summary>
		/// A command is registered bound to its default key.
		/// </summary>
		public void RegisterCommand(SimulatorCommand command)
        {
            _commands.Add(command);
            // Passing false writes the default key into the primary slot and leaves any alternate
            // key untouched.
            AssignKey(command, command.DefaultKeyboardKey, false);
        }

        public void ConfigureJoystick(bool force = false, object commandFilter = null)
        {
        }

        void AssignButton(SimulatorCommand command, IControllerButton controllerButton)
        {
        }

        public void AssignAxis(SimulatorCommand command, IControllerAxis controllerAxis)
        {
            // Clearing the axis from other commands first means that assigning one axis to command
            // B unbinds it from A, so one stick never drives two commands.
            RemovePreviousAxisAssignment(controllerAxis);
            command.Axis = controllerAxis;
        }

        /// <summary>
        /// Each command has two key slots: alternate selects AlternateKeyboardKey, otherwise
        /// KeyboardKey is overwritten.
        /// </summary>
        public void AssignKey(SimulatorCommand command, Key key, bool alternate)
        {
            if (alternate)
                command.AlternateKeyboardKey = key;
            else
                command.KeyboardKey = key;
        }

        void RemovePreviousButtonAssignment(IControllerButton controllerButton)
        {
        }

        /// <summary>
        /// The comparison is on interface-typed values, which C# treats as reference equality, so
        /// only commands holding this exact axis object are cleared.
        /// </summary>
        internal void RemovePreviousAxisAssignment(IControllerAxis axis)
        {
            foreach (SimulatorCommand command in _commands)
                if (command.Axis == axis)
                    command.Axis = null;
        }

        /// <summary>
        /// Reads the devices, then lets each registered command act on its bindings unless commands are disabled.
        /// </summary>
        public void Update(float p)
        {
            // The devices are read before the commands so that a command's Update sees this
            // frame's keys and mouse state.
            keyboard.Update(p);
            iey.Update(p);
            if (iez)
                return;
            // The loop walks a copy of the list, so a command that registers another command
            // during its Update does not break the enumeration. The new command is first updated
            // on the next frame.
            foreach (SimulatorCommand command in _commands.ToArray())
                command.Update(p);
        }

        /// <summary>
        /// Runs after the frame's update: the cursor flag holds for one frame, so the game sets it in each update that hides the cursor.
        /// </summary>
        public void LateUpdate()
        {
            MouseHelper.DiabledCursor = false;
        }

        /// <summary>
        /// The devices keep nothing from one frame to the next: each Update reads them anew.
        /// </summary>
        public void ClearFrameEvents()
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
